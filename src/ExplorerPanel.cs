/*
 * Builds and keeps a scrollable tree of ExplorerRow entries for the current solution's recordings
 * folder, listing folders and .srec files. All rows are flat children of content, so display order
 * is the order rows are re-parented: each folder, then its files, then its subfolders, depth
 * first. Recording start adds a temporary file row that recording end keeps or removes. Search
 * text either filters rows or, once cleared, re-sorts them and scrolls to the selection. Update
 * slides the panel in and out with iTween, and LateUpdate pins its top and resizes its height
 * above the playback panels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using Jalvorix;
using Jalvorix.Studio;
using Jalvorix.Smartsuit.Studio;
using System.Linq;

public class ExplorerPanel : StudioBehavior
{
    /// <summary>
    /// Set in Awake to the instance that woke last.
    /// </summary>
    public static ExplorerPanel I;

    public GameObject rowPrefab;

    [Header("Write variables")]
    public BoolVariable fileSearching;

    public Transform content;
    /// <summary>
    /// Row created by OnStartRecording; OnEndRecording either destroys it or clears its temp flag.
    /// </summary>
    ExplorerRow tempRecRow;


    [Header("Read variables")]
    public RecInfoReference activeRecording;

    public StringVariable selectedFile;

    public StringVariable selectedDirectory;

    [Header("Rest")]
    public RectTransform scrollerRect;
    public ScrollRect scroller;

    public SolutionReference currentSolution;

    public ProjectFileReference currentProjectFile;

    public InputField searchField;

    /// <summary>
    /// Distance from the screen's top to the panel, measured once in Start. LateUpdate sets y to
    /// Screen.height minus it, keeping the panel pinned to the top: a 1080-high screen with y at
    /// 1000 gives 80, and a 720 screen then puts y at 640.
    /// </summary>
    float posY;






    public ToggleButton browserLockBtn;

    private bool showing = true;
    public float hideSpeed = 1.0f;
    public iTween.EaseType hideEaseType = iTween.EaseType.linear;

    /// <summary>
    /// True when the panel is locked open; Update then always tries to show it and hides it only
    /// for an active project panel.
    /// </summary>
    bool lockSetting = true;
    public bool Showing
    {
        get
        {
            return showing;
        }
    }
    private void Awake()
    {
        I = this;
    }
    private void Start()
    {
        base.Start();
        this.lockSetting = this.GetSetting<bool>(SolutionSettingsManager.Setting.browser_lock);

        // Unlocked panels start hidden; Update slides them in when the mouse reaches the left
        // edge.
        if (lockSetting == false)
            Hide();

        posY = Screen.height - transform.position.y;

        // Toggle state 0 means locked and 1 unlocked, matching ToggleLock.
        browserLockBtn.SilentState = lockSetting ? 0 : 1;

        this.selectedFile.OnChange.AddListener(OnFileSelected);
        this.selectedDirectory.OnChange.AddListener(OnDirectorySelected);

    }

    private void OnDestroy()
    {
        base.OnDestroy();
        this.selectedFile.OnChange.RemoveListener(OnFileSelected);
        this.selectedDirectory.OnChange.RemoveListener(OnDirectorySelected);
    }
    protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
    {

        if (setting == SolutionSettingsManager.Setting.browser_lock)
            lockSetting = this.GetSetting<bool>(SolutionSettingsManager.Setting.browser_lock);
    }

    /// <summary>
    /// Set when the selection changes while search text is present, so that clearing the search
    /// afterwards scrolls to the selected row.
    /// </summary>
    bool selectedRowChanged = false;
    protected void OnFileSelected(string info)
    {
        if (Searching)
            selectedRowChanged = true;
    }

    protected void OnDirectorySelected(string info)
    {

        if (Searching)
            selectedRowChanged = true;


    }

    public void OnEndRecording()
    {
        // Keeps the temporary row only when a file now exists at its path.
        if (tempRecRow && !File.Exists(tempRecRow.fullpath))
        {
            Destroy(tempRecRow.gameObject);
        }
        else
        {
            tempRecRow.isTemp = false;
        }



    }

    public void ClearSearch()
    {
        // Only non-empty text triggers work; resetting to empty runs DoSearch's restore branch.
        if (!string.IsNullOrEmpty(searchField.text))
        {
            searchField.text = string.Empty;
            DoSearch(this.searchField.text);
        }

    }

    public void DoSearch(string value)
    {

        // The variable is true when the query is empty, so the first branch restores the full tree
        // and the second filters it.
        fileSearching.Value = string.IsNullOrEmpty(value);

        if (fileSearching.Value)
        {

            ExplorerRow toFocus = null;

            // A selected file wins over a selected directory.
            if (!string.IsNullOrEmpty(selectedFile.Value))
                toFocus = ExplorerRow.GetRow(selectedFile.Value);

            else if (!string.IsNullOrEmpty(selectedDirectory.Value))
                toFocus = ExplorerRow.GetRow(selectedDirectory.Value);

            bool wasSearching = false;
            int visibleIndex = 0;

            // Only when the selection changed during the search is the row's index taken and every
            // ancestor opened, so the row is visible after sorting.
            if (toFocus && selectedRowChanged)
            {
                visibleIndex = ExplorerRow.VisibleIndexOf(toFocus);

                wasSearching = true;

                while (toFocus.parent != null)
                {
                    toFocus.parent.IsOpen = true;
                    toFocus = toFocus.parent;
                }

            }


            SortRows();


            if (wasSearching)
            {
                int total = Mathf.Max(1, ExplorerRow.TotalVisible());
                // Vertical normalized position 1 is the top, so index 25 of 100 visible rows
                // scrolls to 0.75; Max(1, …) keeps the divisor above zero.
                StartCoroutine(FixScrollPosition(1 - visibleIndex * 1.0f / total, 0));
            }

        }
        else
        {
            // Each row applies the query itself, then the list scrolls to the top.
            foreach (var r in ExplorerRow.rows)
            {
                r.ApplySearch(value);
            }

            StartCoroutine(FixScrollPosition(1, 0));
        }


        Debug.Log("Searching : " + value);
    }

    public bool Searching
    {
        get
        {
            return !string.IsNullOrEmpty(searchField.text);
        }
    }


    public void OnStartRecording()
    {

        // Needs a selected directory that has a row; the new row takes the recording's file name
        // and sits one level below that row.
        tempRecRow = CreateTempFile(
            ExplorerRow.GetRow(this.selectedDirectory.Value),
            CrossPlatform.Filename(this.activeRecording.Value.fullpath)
        );

        ExplorerRow r = tempRecRow;
        while (r.parent != null)
        {
            r.parent.IsOpen = true;
            r = r.parent;
        }

        // Sorting places the detached temp row into content under its folder.
        SortRows();


        ExplorerRow.lastRecorded = tempRecRow;

        Debug.Log("Creating temp file...");
    }

    public void OnSolutionSelected(Solution solution)
    {
        // Every existing row is destroyed before the tree is rebuilt from disk for the new
        // solution.
        foreach (var r in ExplorerRow.rows)
        {
            Destroy(r.gameObject);
        }

        // Folder paths relative to the recordings folder; ConstructDirectories opens the folders
        // listed here.
        List<string> memory = currentProjectFile.Value.openHierarchy;

        DirectoryInfo folder = new DirectoryInfo(solution.recordingsPath);

        this.ConstructDirectories(null, folder, memory);

        StartCoroutine(FixScrollPosition(1, 1));

    }

    /// <summary>
    /// Waits two frames before setting the normalized positions, so the rebuilt or reordered rows
    /// get frames to lay out first.
    /// </summary>
    private IEnumerator FixScrollPosition(float posV, float posH)
    {
        yield return null;
        yield return null;

        scroller.verticalNormalizedPosition = posV;
        scroller.horizontalNormalizedPosition = posH;

    }

    /// <summary>
    /// Recursively creates a row for a folder, rows for its .srec files, then descends into
    /// subfolders, appending each to content in that order; the root gets level 0 and each child
    /// its parent's level plus one.
    /// </summary>
    private void ConstructDirectories(ExplorerRow parent, DirectoryInfo info, List<string> memory)
    {

        // The export folder and .telridex folders are left out of the tree.
        if (info.FullName == SolutionUtils.FullExportFolder(currentSolution.Value, currentProjectFile.Value))
            return;

        if (info.Name == ".telridex")
            return;

        ExplorerRow row = Instantiate(rowPrefab).GetComponent<ExplorerRow>();
        row.gameObject.SetActive(true);

        row.isFolder = true;

        // The key is the full path with the recordings path cut off the front: with recordings at
        // C:/rec and this folder at C:/rec/scene-1, the lookup is for /scene-1.
        row.IsOpen = memory.Contains(info.FullName.Substring(currentSolution.Value.recordingsPath.Length));

        row.Init(parent, info.Name, parent != null ? (parent.level + 1) : 0, info.FullName);
        row.transform.SetParent(content);


        foreach (FileInfo f in new FileSystemEnumerator<FileInfo>(info.GetFiles()))
        {
            // The extension is matched by exact string comparison; other files get no row.
            if (f.Extension == ".srec")
            {

                ExplorerRow fileRow = Instantiate(rowPrefab).GetComponent<ExplorerRow>();
                fileRow.gameObject.SetActive(true);
                fileRow.isFolder = false;
                fileRow.Init(row, f.Name, row != null ? (row.level + 1) : 0, f.FullName);
                fileRow.transform.SetParent(content);
            }
        }

        //children


        foreach (DirectoryInfo folder in new FileSystemEnumerator<DirectoryInfo>(info.GetDirectories()))
        {
            ConstructDirectories(row, folder, memory);
        }
    }


    /// <summary>
    /// Creates a temporary file row under parent without adding it to content; a later SortRows
    /// places it. parent must not be null.
    /// </summary>
    public ExplorerRow CreateTempFile(ExplorerRow parent, string uniqueName)
    {
        ExplorerRow row = Instantiate(rowPrefab).GetComponent<ExplorerRow>();
        row.gameObject.SetActive(true);

        Debug.Log(parent.fullpath);

        row.Init(parent, uniqueName, parent.level + 1, CrossPlatform.Path(parent.fullpath, uniqueName));
        row.isFolder = false;
        row.isTemp = true;



        return row;

    }

    public ExplorerRow CreateTempFolder(ExplorerRow parent)
    {
        ExplorerRow row = Instantiate(rowPrefab).GetComponent<ExplorerRow>(); ;
        row.gameObject.SetActive(true);

        // Children of a top-level row start from the name scene-1, deeper folders from group-1,
        // passed with the parent's path to MakeUniqueName.
        string uniqueName = parent.parent == null ? CrossPlatform.MakeUniqueName("scene-1", parent.fullpath) : CrossPlatform.MakeUniqueName("group-1", parent.fullpath);

        row.Init(parent, uniqueName, parent.level + 1, CrossPlatform.Path(parent.fullpath, uniqueName));

        row.isFolder = true;
        row.isTemp = true;

        return row;

        
    }

   
    /// <summary>
    /// Detaches every row, then re-appends rows to content depth first from the row for the
    /// recordings path, so sibling order becomes display order; an active search is reapplied
    /// afterwards so filtering survives the reorder.
    /// </summary>
    public void SortRows()
    {

        foreach (var r in ExplorerRow.rows)
        {
            r.transform.SetParent(null);
        }

        ExplorerRow root = ExplorerRow.GetRow(currentSolution.Value.recordingsPath);
        SortRows(root);

        if (Searching)
            DoSearch(searchField.text);


    }

   

    /// <summary>
    /// A folder first, then all its file children, then each child folder with its own contents,
    /// recursively.
    /// </summary>
    void SortRows(ExplorerRow row)
    {

        row.Reset(false);

        row.transform.SetParent(content);

        foreach (ExplorerRow child in row.children)
        {
            if (child.IsFile)
            {
                child.Reset(false);
                child.transform.SetParent(content);
            }
        }

        foreach (ExplorerRow child in row.children)
        {
            if (child.isFolder)
                SortRows(child);
        }
    }



    /// <summary>
    /// Like SortRows, but order comes from the current disk listing; rows with no matching disk
    /// entry, and anything beneath a missing folder, stay detached from content.
    /// </summary>
    public void SortExplorer()
    {


        foreach (var r in ExplorerRow.rows)
        {
            r.transform.SetParent(null);
        }

        DirectoryInfo folder = new DirectoryInfo(currentSolution.Value.recordingsPath);
        SortDirectories(null, folder);

        foreach (var r in ExplorerRow.rows)
        {
            r.Reset(false);
        }

        if (Searching)
            DoSearch(searchField.text);

    }

    private void SortDirectories(ExplorerRow parent, DirectoryInfo info)
    {
        // Only rows that already exist are reordered; none are created here.
        ExplorerRow row = ExplorerRow.GetRow(info.FullName);

        if (!row)
            return;


        row.isFolder = true;
        row.Init(parent, info.Name, parent != null ? (parent.level + 1) : 0, info.FullName);
        row.Reset(false);
        row.transform.SetParent(content);


        foreach (FileInfo f in new FileSystemEnumerator<FileInfo>(info.GetFiles()))
        {
            if (f.Extension == ".srec")
            {

                ExplorerRow fileRow = ExplorerRow.GetRow(f.FullName);
                if (!fileRow)
                    continue;
                fileRow.isFolder = false;
                fileRow.Init(row, f.Name, row != null ? (row.level + 1) : 0, f.FullName);
                fileRow.Reset(false);
                fileRow.transform.SetParent(content);
            }
        }

        //children


        foreach (DirectoryInfo folder in new FileSystemEnumerator<DirectoryInfo>(info.GetDirectories()))
        {
            SortDirectories(row, folder);
        }
    }

    void Hide()
    {
        float realWidth = this.GetComponent<RectTransform>().rect.width;

        // Moving x to minus the width minus one puts the panel fully past the left edge: a
        // 300-wide panel goes to x -301.
        iTween.MoveTo(gameObject, iTween.Hash("x", -realWidth- 1f, "time", hideSpeed, "easetype", hideEaseType));

        showing = false;
    }

    void Show()
    {
        float realWidth = this.GetComponent<RectTransform>().rect.width;

        iTween.MoveTo(gameObject, iTween.Hash("x", 0, "time", hideSpeed, "easetype", hideEaseType));

        showing = true;
    }

    void Update()
    {

        // && binds tighter than ||, so a locked panel qualifies regardless of the mouse; unlocked,
        // the mouse must be within 100 pixels of the left edge and between 76 and Screen.height -
        // 60 vertically.
        if (Input.mousePosition.x < 100 && Input.mousePosition.y < Screen.height - 60 && Input.mousePosition.y > 76 || (lockSetting))
        {
            if (!showing && !ProjectView.I.ActivePanel && !DropDownCommandsHeader.I.gameObject.activeSelf)
            {
                Show();
            }
        }

        // Hides when the mouse passes x 300 or a project panel is active, and only if unlocked or
        // a panel is active, while ExportPanel and RightClickExplorerOptions exist, the export
        // panel is inactive or its placement is not 3, and the right-click menu is closed.
        if (showing && Input.mousePosition.x > 300 || ProjectView.I.ActivePanel)
        {
            if (!lockSetting || ProjectView.I.ActivePanel)
            {
                if (ExportPanel.I)
                {
                    if (!ExportPanel.I.gameObject.activeSelf || ExportPanel.I.CurrPlacement != 3)
                    {
                        if (RightClickExplorerOptions.I && !RightClickExplorerOptions.I.isOpen)
                        {
                            Hide();
                        }
                    }
                }
            }
        }
    }

    private void LateUpdate()
    {
        // Layout reads the playback panels, so it waits until the UI has fully loaded.
        if (!UI_Loader.FullyLoaded)
            return;


        RectTransform rt = GetComponent<RectTransform>();
        transform.position = new Vector3(transform.position.x, Screen.height - posY, transform.position.z);

        var panel0 = Panel_AdvancedPlaybackControls.gameObject;
        var panel1 = Panel_RecorderTimeLine.gameObject;

        // Lower limit for the panel: the advanced playback panel's y plus its height when shown,
        // otherwise the timeline's y plus the header height, never below 0.
        float setZoomY = 0f;

        if (panel0.activeSelf)
            setZoomY += panel0.transform.position.y + panel0.GetComponent<RectTransform>().rect.height;
        else
            setZoomY = Panel_RecorderTimeLine.transform.position.y - 0 + DropDownCommandsHeader.I.headerHeight;

        if (setZoomY < 0)
            setZoomY = 0;

        // On a 1080-high screen with a limit of 200, the height is 1080 - 60 - 200 = 820; the
        // width copies the scroller's.
        float resizeH = Screen.height - 60 - setZoomY;

        rt.sizeDelta = new Vector2(scrollerRect.rect.width, resizeH);

    }



    public void ToggleLock(int lockState)
    {
        // State 0 means locked, and that bool is stored as the browser_lock setting.
        lockSetting = lockState == 0;
        SetSetting(SolutionSettingsManager.Setting.browser_lock, lockState == 0);
    }

    public void OpenExportFolder()
    {
        CrossPlatform.OpenInExplorer(SolutionUtils.FullExportFolder(currentSolution.Value, currentProjectFile.Value));
    }
}
