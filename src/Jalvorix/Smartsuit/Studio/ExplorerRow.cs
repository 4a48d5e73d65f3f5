/*
 * Each ExplorerRow is one row of a tree view that mirrors a recordings directory on disk, standing
 * for a single folder or file. All rows share static state: rows holds every initialized row,
 * possessed holds the multi-selection, dragged holds the row a drag started from, and lastRecorded
 * marks one row. Init must run before Start so that Start registers the row instead of treating it
 * as a template. Reset and UpdateVisibility lay the row out and hide it under closed folders, and
 * Update and LateUpdate refresh highlights and a shared width every frame. Pointer and drag
 * handlers drive selection, the context menu and moves, while Rename, Delete and OnDrop change
 * files on disk and then rewrite the stored paths down the subtree.
 */
using Jalvorix.Studio;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.IO;

namespace Jalvorix.Smartsuit.Studio
{
    public partial class ExplorerRow : MonoBehaviour,IPointerClickHandler,IPointerUpHandler,  IDragHandler, IEndDragHandler, IBeginDragHandler, IDropHandler, IPointerEnterHandler, IPointerExitHandler
    {
        ///
        /// Event invoked AFTER rows have been deleted
        /// 

        public delegate void ExplorerRowEvent(ExplorerRow row);
        /// <summary>
        /// Raised once per Delete call with the row Delete was called on, after the files are
        /// deleted. Because Unity defers Destroy to the end of the frame, the row objects still
        /// exist while handlers run.
        /// </summary>
        public static event ExplorerRowEvent OnDelete;

        /// <summary>
        /// Filled in Start and emptied in OnDestroy, in the order rows started. Shift-click treats
        /// rows[0] as the root of the tree, and VisibleIndexOf counts positions in this order.
        /// </summary>
        public static List<ExplorerRow> rows = new List<ExplorerRow>();

        /// <summary>
        /// Holds a full path, or an empty string when no file is selected. Selecting a file also
        /// sets selectedDirectory to its parent's fullpath, and selecting a folder clears this
        /// value.
        /// </summary>
        public StringReference selectedFile;
        public StringReference selectedDirectory;

        /// <summary>
        /// Its recordingsPath is the project root that RelativePath, IsProject and IsScene compare
        /// against.
        /// </summary>
        public SolutionReference currentSolution;
        /// <summary>
        /// Its openHierarchy stores the relative paths of open folders, and ToggleOpenFolder saves
        /// it.
        /// </summary>
        public ProjectFileReference currentProjectFile;

        public Font normalFont;
        public Font boldFont;

        /// <summary>
        /// // HIERARCHY DATA
        /// </summary>
        public ExplorerRow parent;
        /// <summary>
        /// Init adds this row to its parent's children and OnDestroy removes it, so the list tracks
        /// live rows. The recursive walks, such as FindFilesDown, UpdatePathDown and
        /// DestroyPathDown, all follow it.
        /// </summary>
        public List<ExplorerRow> children = new List<ExplorerRow>();
        /// <summary>
        /// Holds only this row's own name segment. fullpath holds the whole location on disk, and
        /// UpdatePathDown rebuilds it from the parent's fullpath plus path.
        /// </summary>
        public string path;
        public string fullpath;
        /// <summary>
        /// Set by OnPointerEnter and OnPointerExit. It is only read for the droppable highlight
        /// while a drag is in progress.
        /// </summary>
        private bool hovering;
        /// <summary>
        /// Sets the indent depth: Reset uses (level - 1) * inStep as the spacer width.
        /// </summary>
        public int level;
        public bool isFolder;
        /// <summary>
        /// Marks a row that is not final yet. Escape destroys it, temp files show recIndicator, and
        /// FinishRename creates the directory for a temp folder.
        /// </summary>
        public bool isTemp;

        /// <summary>
        /// Defaults to true, so an object that never had Init called deactivates itself in Start
        /// and never joins rows.
        /// </summary>
        private bool isPrefab = true;
        /// <summary>
        /// // HIERARCHY DATA
        /// </summary>
        public RectTransform spacer;
        /// <summary>
        /// Gives pixels of indent per level. For example, level 3 gives (3 - 1) * 5 = 10 of spacer
        /// width.
        /// </summary>
        public int inStep =5;
        public Text pathTxt;
        public Text infoTxt;
        public Image highlighter;
        /// <summary>
        /// Update picks exactly one of these each frame, in a fixed priority order.
        /// colorLastRecorded colors the text, not the highlighter.
        /// </summary>
        public Color colorNormal = Colors.Transparent, colorSelected = Colors.LightGreyTrans, colorRightClick = Colors.StudioGrey, colorDroppable = Colors.Green, colorLastRecorded = Colors.Red;
      
        public Image openFolderButton;
        /// <summary>
        /// Read only through IsOpen, which also forces the project row open.
        /// </summary>
        private bool _isOpen;

        public GameObject recIndicator;
        public Sprite onFolderSprite;
        public Sprite offFolderSprite;
        public InputField renameField;
        public Image playbackIndicator;


        public RectTransform expandContainer;
        /// <summary>
        /// Cached in Start and used by LateUpdate. A row that never ran Start has no value here.
        /// </summary>
        RectTransform myRectTrans;

        /// <summary>
        /// /// FILE INDICATORS
        /// </summary>
        public GameObject folderIndicator;
        public GameObject fileIndicator;
        public GameObject exportIndicator;
        public GameObject fbxIndicator;
        public GameObject sceneIndicator;
        public GameObject projectIndicator;



        public GameObject sameNameErrorPanel;
        public Text sameNameErrorMessage;
        public Outline sameNameErrorOutline;

        public GameObject folderIndicatorsContainer;
        public GameObject fileIndicatorsContainer;
        


        public GameObject openFolderIndicatorContainer;
        /// <summary>
        /// Drag visuals owned by this row. OnBeginDrag creates them and OnEndDrag destroys them.
        /// </summary>
        private List<GameObject> clones = new List<GameObject>();

        /// <summary>
        /// ///////   COMPUTED PROPERTIES 
        /// </summary>

        public string RelativePath => fullpath.Substring(currentSolution.Value.recordingsPath.Length);
        /// <summary>
        /// Always the inverse of isFolder. Setting IsFile writes the negated value into isFolder.
        /// </summary>
        public bool IsFile { get => !isFolder; set => isFolder = !value; }
        public bool IsExport => isFolder && fullpath== SolutionUtils.FullExportFolder(currentSolution.Value, currentProjectFile.Value);
        /// <summary>
        /// Takes everything from the last '.' to the end, dot included. For example, "Take1.srec"
        /// gives ".srec".
        /// </summary>
        public string Extension => path.Substring(path.LastIndexOf("."), path.Length - path.LastIndexOf("."));
        /// <summary>
        /// To prevent needing to always query the rect transform, we cache it for 1 frame
        /// </summary>
        
        private TimeCachedFloat expandedWidthCached = new TimeCachedFloat() { time = -1, value = -1 };
        private struct TimeCachedFloat {public float time; public float value;}
        /// <summary>
        /// True for a folder that sits directly inside the project root, that is, one whose parent
        /// folder equals recordingsPath.
        /// </summary>
        public bool IsScene => isFolder && currentSolution.Value.recordingsPath == CrossPlatform.ParentFolder(fullpath);
        /// <summary>
        /// True only for the row whose fullpath equals the project root.
        /// </summary>
        public bool IsProject => fullpath == currentSolution.Value.recordingsPath;
        public bool IsCurrentlyPlaying => RawPlayback.currentRecording != null && RawPlayback.currentRecording.fullpath == fullpath;
        /// <summary>
        /// The project row always reports open, so setting it to false never hides its children.
        /// </summary>
        public bool IsOpen { get =>  _isOpen || IsProject; set => _isOpen =value; }


        /// <summary>
        /// /// ///// SELECT ITEM
        /// </summary>
        public static ExplorerRow lastRecorded = null;
        public float startMoveThresshold = 5f;
        /// <summary>
        /// Given in seconds of unscaled time. A click on the same row within this gap of its
        /// previous recorded click counts as a double click.
        /// </summary>
        public float doubleClickThresshold = 0.3f;
        /// <summary>
        /// Starts far in the past so the first click can never count as a double click.
        /// </summary>
        private float lastTimeClicked = -100f;
        /// <summary>
        /// The multi-selection shared by all rows. Ctrl and Shift clicks fill it and a plain click
        /// clears it. Delete, Export, drag and drop act on it instead of the single row whenever it
        /// is not empty.
        /// </summary>
        public static List<ExplorerRow> possessed = new List<ExplorerRow>();
        /// <summary>
        /// Set in OnBeginDrag and cleared in OnEndDrag. OnDrop falls back to it when possessed is
        /// empty, and Update uses it for the droppable highlight.
        /// </summary>
        public static ExplorerRow dragged = null;
        /// <summary>
        /// LateUpdate on every row reads this value for every active row, so without the cache each
        /// frame would query rects rows-squared times. Caching by Time.time cuts that to one query
        /// per row per frame.
        /// </summary>
        public float ExpandedWidth
        {
            get
            {
                
                if (Time.time != expandedWidthCached.time)
                {
                    expandedWidthCached = new TimeCachedFloat(){time = Time.time, value = expandContainer.rect.width};
                }

                return expandedWidthCached.value;
            }
        }
        /// <summary>
        /// Used as the spacer width for the project row; the negative value pulls that row left.
        /// </summary>
        public float projectExtraOffset = -17f;
        /// <summary>
        /// //METHODS
        /// </summary>
        public static int VisibleIndexOf(ExplorerRow row)
        {
            var ctr = 0;
            foreach(var r in rows)
            {
                if(r==row)
                {
                    return ctr;
                }
                else if(r.gameObject.activeSelf)
                {
                    ctr++;
                }
            }

            return ctr;
        }

        /// <summary>
        /// Counts activeSelf rows, so rows hidden by search or by closed folders are left out.
        /// </summary>
        public static int TotalVisible()
        {
            int ctr =0;
            foreach(var r in rows)
            {
                if(r.gameObject.activeSelf)
                {
                    ctr++;
                }
            }

            return ctr;
        }

        /// <summary>
        /// Does a linear scan for an exact fullpath match and returns the first hit, or null when
        /// nothing matches.
        /// </summary>
        public static ExplorerRow GetRow(string fullName)
        {
            foreach(var r in rows)
            {
                if(r.fullpath==fullName)
                {
                    return r;
                }
            }

            return null;
        }

      
        /// <summary>
        /// Clears isPrefab so that Start registers this row, and empties any children list the
        /// object carried over. The row is appended to the parent's children without a duplicate
        /// check.
        /// </summary>
        public void Init (ExplorerRow parent, string path, int lvl, string fullPath)
        {
            isPrefab = false;
            children.Clear();
            this.parent = parent;
            this.path = path;
            this.level = lvl;
            this.fullpath = fullPath;

            if(parent)
            {
                parent.children.Add(this);
            }
        }

        /// <summary>
        /// Matches against the row's own name only, ignoring case. An empty value matches every
        /// row. Matches run Reset(true), which removes the indent and activates the row even under
        /// closed folders; non-matches are hidden.
        /// </summary>
        public void ApplySearch(string value)
        {   
            
                if(path.ToLowerInvariant().Contains(value.ToLowerInvariant()))
                {
                    Reset(true);
                }
                else
                {
                    gameObject.SetActive(false);
                }

            
          
        }

        /// <summary>
        /// Reset runs before the row joins rows and before myRectTrans is cached.
        /// </summary>
        void Start()
        {
            if(isPrefab)
            {
                gameObject.SetActive(false);
                return;
            }

            Reset();
            rows.Add(this);

            myRectTrans = GetComponent<RectTransform>();
            

        }


        
        public void Reset(bool searchMode=false)
        {
            // The indent is 0 in search mode, projectExtraOffset for the project row, and
            // otherwise (level - 1) * inStep; for example, level 2 gives 5.
            float xSpace = searchMode? 0 : IsProject? projectExtraOffset : (level - 1) * inStep;
            spacer.sizeDelta = new Vector2(searchMode? 0: xSpace, spacer.sizeDelta.y);
            // Removes every ".srec" in the name, not only a trailing one.
            pathTxt.text = path.Replace(".srec", string.Empty);

            if(searchMode)
            {
                gameObject.SetActive(true);
            }
            else
            {
                UpdateVisibility();
            }


            // A row with no parent is labelled as the project.
            infoTxt.text = parent != null ? (IsFile ? "imagine" : "folder") : "project";

            

            // The expand button appears only for a non-project folder that has children, and never
            // during search.
            openFolderButton.gameObject.SetActive(!searchMode && isFolder && children.Count >0 && !IsProject);
            openFolderButton.sprite = IsOpen ? onFolderSprite : offFolderSprite;
            // IsExport separates these two, so a plain folder shows exactly one of the folder and
            // export icons.
            folderIndicator.SetActive(isFolder && !IsScene && !IsProject && !IsExport);
            exportIndicator.SetActive(isFolder && !IsScene && !IsProject && IsExport);
            fileIndicator.SetActive(false);
            fbxIndicator.SetActive(IsFile && Extension==".fbx");
            sceneIndicator.SetActive(IsScene);
            projectIndicator.SetActive(false);

            // Folder-only and file-only indicator groups follow isFolder.
            folderIndicatorsContainer.SetActive(isFolder);
            fileIndicatorsContainer.SetActive(IsFile);
            openFolderIndicatorContainer.SetActive(isFolder);

            pathTxt.font = !IsProject ? normalFont : boldFont;
        }

        /// <summary>
        /// /// REMOVAL OF REFERENCES
        /// </summary>
        private void OnDestroy()
        {
            
            rows.Remove(this);

            
            if(parent)
            {
                parent.children.Remove(this);
            }

        }

        /// <summary>
        /// Walks up through the ancestors and hides the row as soon as one of them is closed. For
        /// example, with A open, B closed and C inside B, C is hidden. The project row counts as
        /// always open.
        /// </summary>
        public void UpdateVisibility()
        {
            bool visible = true;
            var p = parent;
            while(p != null)
            {
                if (!p.IsOpen)
                {
                    visible = false;
                    break;
                }
                p = p.parent;
            }

            gameObject.SetActive(visible);
        }
        
        /// <summary>
        /// Clears any search first, because search mode had forced rows active. It then flips the
        /// state, recomputes visibility for every row, records or removes RelativePath in
        /// openHierarchy, and saves the project file.
        /// </summary>
        public void ToggleOpenFolder()
        {

            ExplorerPanel.I.ClearSearch();
            IsOpen = !IsOpen;
            openFolderButton.sprite = IsOpen ? onFolderSprite : offFolderSprite;
            foreach (var row in rows )
            {
                row.UpdateVisibility();
            }


            if (IsOpen)
            {
                currentProjectFile.Value.openHierarchy.Add(RelativePath);
            }
            else
            {
                currentProjectFile.Value.openHierarchy.Remove(RelativePath);
            }

            StoreWarehouse.Get<StoreSolutionProject>().Store(currentSolution.Value, currentProjectFile.Value);
        }

        public void SelectFolder()
        {
            if (isFolder)
            {

            }
        }

      
        /// <summary>
        /// Escape destroys any temp row, whichever row or field has focus.
        /// </summary>
        void Update()
        {
            if(isTemp && Input.GetKeyDown(KeyCode.Escape))
            {
                
                Debug.Log("Escaped!");
                Destroy(gameObject);
                return;
            }



            recIndicator.gameObject.SetActive(isTemp && IsFile);

            playbackIndicator.gameObject.SetActive(RawPlayback.currentRecording != null && RawPlayback.currentRecording.fullpath == fullpath);

            pathTxt.text = isFolder ? path : path.Replace(".srec", string.Empty);
            // The highlight is chosen in priority order: right-click target, or a multi-selected
            // row while the menu is open; then the selected path, where a selected directory is
            // ignored while a multi-selection exists; then membership in possessed; then a
            // droppable hover during a drag outside search; otherwise the normal color.
            if (RightClickExplorerOptions.I.row == this || (RightClickExplorerOptions.I.isOpen && possessed.Contains(this)))
            {
                highlighter.color = colorRightClick;
                
            }
            else if((selectedDirectory.Value==fullpath && possessed.Count==0) || selectedFile.Value == fullpath)
            {
                
                highlighter.color = colorSelected;
            }
           
            else if(possessed.Contains(this))
            {
                highlighter.color = colorSelected;
                
            }
            else if (dragged && dragged != this && hovering && !ExplorerPanel.I.Searching)
            {
               
                highlighter.color = colorDroppable;
            }
            else
            {
                
                highlighter.color = colorNormal;
            }

            if (lastRecorded==this)
            {
                pathTxt.color = colorLastRecorded;
            }
            else
            {
                pathTxt.color = Color.white;
            }

            if(RightClickExplorerOptions.I.isOpen)
            {
                return;
            }
        }

        /// <summary>
        /// Must be called after this row's fullpath changes. It rebuilds every descendant's
        /// fullpath from it and then re-sorts the explorer.
        /// </summary>
        public void UpdatePath()
        {
            foreach (var child in children)
            {
                child.UpdatePathDown(fullpath);
            }
            ExplorerPanel.I.SortExplorer();
        }

        /// <summary>
        /// Prefills the field with the name minus ".srec" and focuses it. FinishRename then applies
        /// or cancels the rename.
        /// </summary>
        public void Rename()
        {
            sameNameErrorOutline.enabled = false;
            sameNameErrorPanel.SetActive(false);
            renameField.gameObject.SetActive(true);
            renameField.text = path.Replace(".srec", string.Empty);

            pathTxt.gameObject.SetActive(false);

            EventSystem.current.SetSelectedGameObject(renameField.gameObject, null);
        }

        /// <summary>
        /// Cancels the rename, restores the old name in the field and shows the label again.
        /// </summary>
        public void CloseSameNameError()
        {
            sameNameErrorPanel.SetActive(false);
            sameNameErrorOutline.enabled = false;
            renameField.text = path.Replace(".srec", string.Empty);
            renameField.gameObject.SetActive(false);
            pathTxt.gameObject.SetActive(true);
        }

        /// <summary>
        /// The test reads (name unchanged and not temp) or empty. So an empty name always cancels,
        /// and a temp row is destroyed instead of being created.
        /// </summary>
        public void FinishRename()
        {
            Debug.Log("Finishing rename");
            renameField.text = renameField.text.Trim();
            if (renameField.text==path.Replace(".srec", string.Empty) && !isTemp || string.IsNullOrEmpty(renameField.text))
            {
            
                sameNameErrorPanel.SetActive(false);
                sameNameErrorOutline.enabled = false;


                if (isTemp)
                {
                    Destroy(gameObject);
                }
                else
                {
                    renameField.gameObject.SetActive(false);
                    pathTxt.gameObject.SetActive(true);
                }
                return;
            } 
            else
            {
                
                // The new name is placed in the same directory as the current one.
                string parentDir = CrossPlatform.ParentFolder(fullpath);
                // Acá manejar que existe un file/folder con el mismo nombre en el mismo directorio
                if(!isTemp)
                {
                    // Only existing rows check for a clash and show the error. Temp rows skip this
                    // check and rely on the name built below.
                    bool isNameAvailable = isFolder? !Directory.Exists(CrossPlatform.Path(parentDir, renameField.text)) : !File.Exists(CrossPlatform.Path(parentDir, renameField.text + ".srec"));

                    if (!isNameAvailable)
                    {
                        sameNameErrorPanel.SetActive(true);
                        sameNameErrorMessage.text = isFolder ? "Folder already exists. Please give a different name." : "File already exists. Please give a different name.";
                        sameNameErrorOutline.enabled = true;
                        EventSystem.current.SetSelectedGameObject(renameField.gameObject, null);
                        return;
                    }

                    sameNameErrorPanel.SetActive(false);
                    sameNameErrorOutline.enabled = false;
                }
                
                // For files the name is checked together with ".srec" in the parent directory, and
                // then ".srec" is stripped so it can be appended again below.
                string targetFileName = isFolder? CrossPlatform.MakeUniqueName(renameField.text, parentDir) : CrossPlatform.MakeUniqueFileName(renameField.text, ".srec",parentDir).Replace(".srec",string.Empty);

                Debug.Log("Finishing rename");
                if (isFolder)
                {
                    if (isTemp)
                    {   
                        Debug.Log("Will create new folder");
                        path = targetFileName;
                        fullpath = CrossPlatform.Path(parentDir, path);
                        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(fullpath);
                        di.Create();
                        isTemp = false;
                    }
                   
                    else 
                    {
                        // IsProject is captured before fullpath changes, because afterwards it
                        // would compare the new path to the old root.
                        bool isProject = IsProject;
                        // The DirectoryInfo is created from the old fullpath before it is
                        // reassigned, so MoveTo moves from the old location to the new one.
                        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(fullpath);
                        path = targetFileName;
                        fullpath = CrossPlatform.Path(parentDir, path);
                        di.MoveTo(fullpath);

                        if (isProject)
                        {
                            RenameSolution(fullpath);
                        }
                    }

                    // Selects the renamed folder and rebuilds its descendants' paths to match the
                    // new name.
                    selectedFile.Value= string.Empty;
                    selectedDirectory.Value = fullpath;
                    UpdatePath();

                }
                else
                {
                    // The renamed file always gets the ".srec" extension.
                    string oldFullpath = fullpath;
                    System.IO.FileInfo fi =  new System.IO.FileInfo(fullpath);
                    path = targetFileName + ".srec";
                    fullpath = CrossPlatform.Path(parentDir, path);
                    fi.MoveTo(fullpath);
                    // A sidecar .meta file follows the recording. Any .meta already at the
                    // destination is deleted first, because File.Move throws when the destination
                    // exists.
                    if (File.Exists(oldFullpath + ".meta"))
                    {
                        if (File.Exists(fullpath + ".meta"))
                        {
                            File.Delete(fullpath + ".meta");
                        }

                        File.Move(oldFullpath + ".meta", fullpath + ".meta");

                        // Within the meta branch, a loaded recording that still points at the old
                        // path is moved to the new one.
                        if(RawPlayback.currentRecording != null && RawPlayback.currentRecording.fullpath== oldFullpath)
                        {
                            RawPlayback.currentRecording.fullpath = fullpath;
                        }
                    }

                    selectedFile.Value = fullpath;
                    selectedDirectory.Value = parentDir;
                }

                ExplorerPanel.I.SortExplorer();
                renameField.gameObject.SetActive(false);
                pathTxt.gameObject.SetActive(true);

            }
        }

        /// <summary>
        /// Takes the project name from the renamed folder's name, updates the solution path, and
        /// saves both the solution and the project file.
        /// </summary>
        public void RenameSolution(string fullpath)
        {
            currentProjectFile.Value.projectName=CrossPlatform.Filename(fullpath);
            currentSolution.Value.path = fullpath;
            StoreWarehouse.Get<StoreSolution>().Store();
            StoreWarehouse.Get<StoreSolutionProject>().Store(currentSolution.Value, currentProjectFile.Value);
        }

        /// <summary>
        /// The project row refuses deletion. With a multi-selection, only the roots from GetRoots
        /// are deleted, so nested items aren't deleted twice and any project row among them is
        /// skipped. Otherwise only this row's subtree is deleted.
        /// </summary>
        public void Delete()
        {


            if(IsProject)
            {
                Debug.LogWarning("Cannot delete the project folder");
                return;
            }

            if (possessed.Count > 0)
            {
                var roots = GetRoots(possessed);
                foreach(var r in roots)
                {
                    if(!r.IsProject)
                    {
                        r.DoDelete();
                        r.DestroyPathDown();
                    }
                }


            }
            else
            {

                DoDelete();
                DestroyPathDown();
            }

            if (OnDelete !=null)
            {
                OnDelete(this);
            }
        }

        /// <summary>
        /// Copies the list, then drops every item that lies inside another item's folder. For
        /// example, "/R/A" and "/R/A/x.srec" leave only "/R/A", while "/R/AB" stays because
        /// IsInside rejects the prefix match.
        /// </summary>
        public List<ExplorerRow> GetRoots(List<ExplorerRow> rows)
        {
            List<ExplorerRow> roots = new List<ExplorerRow>(rows);
            foreach (var item in rows )
            {
                foreach(var o in rows)
                {
                    if(item != o)
                    {
                        if(item.fullpath.StartsWith(o.fullpath) && IsInside(item.fullpath, o.fullpath))
                        {
                            roots.Remove(item);
                        }
                    }
                }
            }


            return roots;
        }

        /// <summary>
        /// Expects path to start with folder. It accepts equal lengths or a folder ending in a
        /// separator; otherwise the next character must be a separator, so "/R/A" counts as inside
        /// "/R/A/" but "/R/AB" is not inside "/R/A".
        /// </summary>
        private static bool IsInside(string path, string folder)
        {
            if (path.Length == folder.Length || folder.EndsWith("/") || folder.EndsWith("\\"))
            {
                return true;
            }

            char next = path[folder.Length];
            return next == '/' || next == '\\';
        }

        /// <summary>
        /// Unloads playback first if the loaded recording is a file in this row's subtree. It then
        /// deletes the folder, or the file together with its .meta. Row objects are left to the
        /// caller to destroy.
        /// </summary>
        public void DoDelete()
        {
            if(RawPlayback.currentRecording!=null)
            {
                List<ExplorerRow> files = new List<ExplorerRow>();
                FindFilesDown(this, files);

                var rowToPlay = GetRow(RawPlayback.currentRecording.fullpath);

                if(rowToPlay && files.Contains(rowToPlay))
                {
                    RawPlayback.UnloadPlayback();
                }

            }

            if(isFolder)
            {
                CrossPlatform.DeleteFolder(fullpath);
            }
            else
            {
                CrossPlatform.DeleteFile(fullpath);
                if (File.Exists(fullpath + ".meta"))
                {
                    CrossPlatform.DeleteFile(fullpath + ".meta");
                }
            }

        }

        /// <summary>
        /// Deletes depth-first, children before their parent, so each folder's contents go before
        /// the folder itself.
        /// </summary>
        public void DeleteBottomUp(ExplorerRow row)
        {
            foreach(var child in row.children)
            {
                DeleteBottomUp(child);
            }

           row.DoDelete();
        }

        /// <summary>
        /// METHODS
        /// </summary>
        public void NewFolder()
        {
            if(ExplorerPanel.I.Searching)
            {
                ExplorerPanel.I.ClearSearch();
            }
            var parent=this.isFolder? this : this.parent;
            parent.IsOpen = true;
            var newFolder = ExplorerPanel.I.CreateTempFolder(parent);
            ExplorerPanel.I.SortRows();
            
            newFolder.Rename();
        }

        /// <summary>
        /// behaviours
        /// </summary>
        public void ShowInExplorer()
        {
            if (parent)
            {
                CrossPlatform.OpenInExplorer(parent.fullpath);
            }
            else
            {
                CrossPlatform.OpenInExplorer(fullpath);
            }
        }

        /// <summary>
        /// Unloads this row's recording if it is currently playing, even before the file check.
        /// Only ".srec" files are loaded: playback is stopped, any loaded meta is unloaded, and the
        /// sanity check must pass. Autoplay starts only after a successful load.
        /// </summary>
        public void LoadRecording(bool autoplay = false)
        {
            if (IsCurrentlyPlaying)
            {
                RawPlayback.UnloadPlayback();
            }

            if (!IsFile)
            {                
                return;
            }

            Debug.Log(Extension);
            if (Extension == ".fbx")
            {
                Debug.Log("Don't know how to open fbx... yet.");
            }
            else if (Extension == ".srec")
            {
                RawPlayback.StopS();
                
                if (RawPlayback.currentMetaFile != null)
                {
                    RawPlayback.UnloadPlayback();
                }
                
                if (Jalvorix.Studio.StudioSerializer.SanityCheck(fullpath).status == Jalvorix.Studio.SanityCheck.FailShitNotOk)
                {                        
                    NotificationManager.I.ShowNotification(new NotificationOptions("The recording can't be parsed.", 4, false));
                    return;
                }

                bool loaded = RawPlayback.LoadPlayback(RecInfo.Load(fullpath), true);

                if(autoplay && loaded)
                {
                    RawPlayback.PlayS();
                }
            }
           
        }

        /// <summary>
        /// Unloads only when the loaded recording's path matches this row.
        /// </summary>
        public void UnloadRecording()
        {
            if(RawPlayback.currentRecording.fullpath == fullpath)
            {
                RawPlayback.UnloadPlayback();
            }
        }

        /// <summary>
        /// Gathers every file row under the selected roots, or under this row alone, and hands the
        /// list to the export panel.
        /// </summary>
        public void Export()
        {
            if (possessed.Count > 0)
            {
                var roots = GetRoots(possessed);
                List<ExplorerRow> all = new List<ExplorerRow>();
                foreach(var r in roots)
                {
                    FindFilesDown(r, all);
                }

                ExportPanel.I.ShowPanel(all, 3);
            }
            else
            {
                List<ExplorerRow> files = new List<ExplorerRow>();
                FindFilesDown(this, files);

                ExportPanel.I.ShowPanel(files, 3);
            }
            
        }

        /// <summary>
        /// UTILITY METHODS
        /// </summary>
        public void FindFilesDown(ExplorerRow parent, List<ExplorerRow> files)
        {
            if (parent.IsFile)
            {
                files.Add(parent);
            }

            foreach (var item in parent.children)
            {
                FindFilesDown(item, files);
            }
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame, so OnDestroy's removals from children don't
        /// disturb this foreach.
        /// </summary>
        public void DestroyPathDown()
        {
            foreach(var child in children)
            {
                child.DestroyPathDown();
            }

            Destroy(gameObject);
        }

        /// <summary>
        /// Joins the parent path and this row's path with CrossPlatform.Path, then pushes the new
        /// fullpath down to every descendant.
        /// </summary>
        public void UpdatePathDown(string parentPath)
        {
            fullpath = CrossPlatform.Path(parentPath, path);
            foreach (var child in children)
            {
                child.UpdatePathDown(fullpath);
            }
        }

        /// <summary>
        /// Every row sets its own width to the widest active row's expanded width, or to the
        /// scroller width when that is larger. This gives all rows one common width for horizontal
        /// scrolling.
        /// </summary>
        void LateUpdate()
        {
            float maxWidth = 0;
            foreach (var row in rows)
            {
                if (row.gameObject.activeSelf)
                {
                    maxWidth = Mathf.Max(maxWidth, row.ExpandedWidth);
                }
            }
            maxWidth = Mathf.Max(maxWidth, ExplorerPanel.I.scrollerRect.rect.width);
            myRectTrans.sizeDelta = new Vector2(maxWidth, myRectTrans.sizeDelta.y);
        }

        /// <summary>
        /// Removes leftover clones, then copies the multi-selection, or just this row, under
        /// ExplorerPanel.I's transform.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            Debug.Log("Begin drag!!");

            foreach (var item in clones)
            {
                if (item)
                {
                    Destroy(item); ;
                }
            }
            clones.Clear();

            if(possessed.Count>0)
            {
                foreach (var row in possessed)
                {
                    clones.Add(Instantiate(row.gameObject, ExplorerPanel.I.transform));
                }
            }
            else
            {
                clones.Add(Instantiate(gameObject, ExplorerPanel.I.transform));
            }
            

            // The clones are activated because copied rows may be hidden. They get a CanvasGroup
            // that blocks no raycasts so the rows beneath still receive hover and drop, and their
            // ExplorerRow is removed so they take no part in row logic.
            foreach(var clone in clones)
            { 
                clone.SetActive(true);
                clone.AddComponent<CanvasGroup>();
                clone.GetComponent<CanvasGroup>().interactable = false;
                clone.GetComponent<CanvasGroup>().blocksRaycasts = false;
                dragged = this;
                
                Destroy(clone.GetComponent<ExplorerRow>());
            }
        }
    
        /// <summary>
        /// Also called from OnApplicationFocus with a null event, so eventData must not be used
        /// here.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            foreach(var item in clones)
            {
                Destroy(item);
            }
            clones.Clear();
            dragged = null;
        }

        /// <summary>
        /// Stacks the clones at the mouse, each 10 units below the previous one. For example, the
        /// third clone sits 20 below the cursor.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            int ctr=0;
            foreach(var clone in clones)
            {
                clone.transform.position = Input.mousePosition + Vector3.up * -ctr * 10;
                ctr++;
            }
            
        }

        /// <summary>
        /// Ignored while searching. It moves the multi-selection, or the dragged row if nothing is
        /// selected, into this folder or into the folder that holds this file.
        /// </summary>
        public void OnDrop(PointerEventData eventData)
        {
            if (ExplorerPanel.I.Searching)
            {
                return;
            }

            // This local list hides the static field, so ExplorerRow.dragged names the static row.
            List<ExplorerRow> dragged = new List<ExplorerRow>(possessed);
            if(ExplorerRow.dragged && dragged.Count==0)
            {
                dragged.Add(ExplorerRow.dragged);
            }

            List<ExplorerRow> redundant = new List<ExplorerRow>();
            
           // We don't want to move files that are already inside selected folders
            foreach (var item in dragged)
            {
                // Walks up the ancestors until it passes the root and the value becomes null. Any
                // item with an ancestor that is also being moved is dropped, because it moves with
                // that ancestor.
                var parent = item;
                do
                {
                    parent = parent.parent;
                    if(dragged.Contains(parent))
                    {
                        redundant.Add(item);
                        break;
                    }
                    
                } while (parent);
            }
            
            foreach(var reduntant in redundant )
            {
                Debug.Log("Removing " + reduntant.path);
                dragged.Remove(reduntant);
            }

            foreach(var iPath in dragged)
            {
                var target = this;
                if(!target.isFolder)
                {
                    target = target.parent;
                }

                // Returning here ends the whole drop, so items after this one are not handled.
                if (target == iPath.parent)
                {
                    // If the target is same as parent, don't move anything
                    return;
                }

                if (target.isFolder)
                {
                    if (iPath.isFolder)
                    {
                        // Walks up from the target, and refuses the move if the folder being moved
                        // is the target or one of its ancestors. For example, moving A into A/B is
                        // refused.
                        bool valid = true;
                        var p= target;
                        while(p)
                        {
                            if (p == iPath)
                            {
                                valid = false;
                                break;
                            }
                            p = p.parent;
                        }


                        if (!valid)
                        {
                            Debug.Log("Move is not allowed. Is part of the hierarchy");
                            return;
                        }

                        // The DirectoryInfo keeps the old location while path and fullpath are
                        // changed to a name checked against the target.
                        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(iPath.fullpath);
                        iPath.path = CrossPlatform.MakeUniqueName(iPath.path, target.fullpath);
                        iPath.fullpath = CrossPlatform.Path(target.fullpath, iPath.path);
                        di.MoveTo(iPath.fullpath);
                        Debug.Log(di.FullName);
                        selectedFile.Value= string.Empty;
                        selectedDirectory.Value = iPath.fullpath;
                    }
                    else
                    {

                        string oldFullpath = iPath.fullpath;
                        System.IO.FileInfo fi = new System.IO.FileInfo(iPath.fullpath);


                        // Strips the file's own extension before making the name unique in the
                        // target, then appends it again.
                        string ext = System.IO.Path.GetExtension(iPath.path);
                        // Splits off the file's own extension, for example "Take.fbx" into "Take"
                        // and ".fbx", and appends it again after the uniqueness step.
                        iPath.path = CrossPlatform.MakeUniqueFileName(iPath.path.Substring(0, iPath.path.Length - ext.Length), ext, target.fullpath);
                        iPath.fullpath = CrossPlatform.Path(target.fullpath, iPath.path);

                        fi.MoveTo(iPath.fullpath);



                        // The .meta sidecar moves along with the file, replacing any .meta already
                        // at the destination, and a loaded recording is repointed here.
                        if (File.Exists(oldFullpath + ".meta"))
                        {
                            if (File.Exists(iPath.fullpath + ".meta"))
                            {
                                File.Delete(iPath.fullpath + ".meta");
                            }

                            File.Move(oldFullpath + ".meta", iPath.fullpath + ".meta");

                            if (RawPlayback.currentRecording != null && RawPlayback.currentRecording.fullpath == oldFullpath)
                            {
                                RawPlayback.currentRecording.fullpath = iPath.fullpath;
                            }
                        }
                        selectedFile.Value = iPath.fullpath;
                        selectedDirectory.Value = target.fullpath;
                    }

                    // Opens the target so the moved row shows, then rebuilds the moved row's
                    // descendant paths and re-sorts.
                    target.IsOpen = true;
                    iPath.UpdatePath();
                }


            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            hovering = false;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            hovering = true;
        }

        /// <summary>
        /// Lists the rows depth-first: the folder, then its files in child order, then each
        /// subfolder recursively. Shift-click ranges follow this order.
        /// </summary>
        private static void SortedRows(ExplorerRow folder, List<ExplorerRow> result)
        {
            result.Add(folder);

            // 1. Add current files
            foreach(var child in folder.children)
            {
                if(child.IsFile)
                {
                    result.Add(child);
                }
            }

            // 2. Add subfolders
            foreach(var child in folder.children)
            {
                if(child.isFolder)
                {
                    SortedRows(child, result);
                }
            }
        }

        /// <summary>
        /// Only the left button acts. A Ctrl-click on the selected file deselects it; on any other
        /// row it toggles membership in possessed.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {

            Debug.Log("Clicked:" + eventData.pointerId);
            if(eventData.button ==PointerEventData.InputButton.Left)
            {

                if(Input.GetKey(KeyCode.LeftControl))
                {
                    bool refSelected = selectedFile.Value == fullpath;
                    if(refSelected)
                    {
                        selectedFile.Value = string.Empty;
                        if(possessed.Contains(this))
                        { 
                            possessed.Remove(this);
                        }
                    }
                    else
                    {
                        if (possessed.Contains(this))
                        {
                            possessed.Remove(this);
                        }
                        else
                        {
                            possessed.Add(this);
                        }
                    }

                    // Once a multi-selection exists, the single selected file, or else the
                    // selected directory, is pulled into it as well.
                    if (possessed.Count > 0 )
                    {
                        if(!string.IsNullOrEmpty(selectedFile.Value))
                        {
                            var selected = GetRow(selectedFile.Value);
                            if(!possessed.Contains(selected))
                            {
                                possessed.Add(selected);
                            }
                        }
                        else if(!string.IsNullOrEmpty(selectedDirectory.Value))
                        {
                            var selected = GetRow(selectedDirectory.Value);
                            if (!possessed.Contains(selected))
                            {
                                possessed.Add(selected);
                            }
                        }
                    }
                }
                else if (Input.GetKey(KeyCode.LeftShift) && selectedFile.Value!=fullpath && selectedDirectory.Value!=fullpath)
                {
                    Debug.Log("Shifting...");
                    bool select = false;
                    possessed.Clear();
                    // The first endpoint reached turns selection on and the second one breaks out.
                    // For example, with order [Root, a, b, c], anchor a and a click on c, the
                    // result is [a, b, c].
                    bool firstTime = true;

                    string stop = !string.IsNullOrEmpty(selectedFile.Value) ? selectedFile.Value : selectedDirectory.Value;
                    var sortedRows = new List<ExplorerRow>();
                    SortedRows(ExplorerRow.rows[0], sortedRows);


                    foreach (var r in sortedRows)
                    {


                        if (r.fullpath == stop || r.fullpath == fullpath)
                        {
                            Debug.Log("Started!! " + selectedFile.Value);
                            
                            select = true;
                        }



                        Debug.Log("adding row..." + r.path + ":" + select);
                        if(select)
                            possessed.Add(r);

                        if (select && (r.fullpath == stop || r.fullpath == fullpath))
                        {
                            if(firstTime)
                            { 
                                firstTime = false;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    
                }
                else
                {
                    // A plain click clears the multi-selection. A double click returns before
                    // lastTimeClicked is updated, so a third click within the threshold of the
                    // first one also counts as a double click.
                    possessed.Clear();
                    if (Time.unscaledTime- lastTimeClicked < doubleClickThresshold)
                    {
                        if(IsFile)
                            LoadRecording(true);
                        else
                            ToggleOpenFolder();

                        return;
                    }


                    lastTimeClicked = Time.unscaledTime;
                    if (isFolder)
                    {
                        selectedDirectory.Value = fullpath;
                        selectedFile.Value = string.Empty;
                    }
                    else
                    {
                        // A file's directory is taken from its parent row's fullpath.
                        selectedDirectory.Value = parent.fullpath;
                        selectedFile.Value = fullpath;
                    }
                }

            }
        }

        /// <summary>
        /// A right-click keeps the multi-selection only if this row belongs to it. The menu mode is
        /// then chosen: multi-select, recording, root directory or directory.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            if(eventData.button==PointerEventData.InputButton.Right)
            {
            
                if(possessed.Contains(this))
                {
                   
                }
                else
                {
                    possessed.Clear();
                }

                if(possessed.Count>0)
                {
                    RightClickExplorerOptions.I.Show(this,RightClickExplorerOptions.Mode.Multiselect);
                }
                else if(IsFile)
                {
                    RightClickExplorerOptions.I.Show(this, RightClickExplorerOptions.Mode.Recording);
                }
                else
                {
                    if(IsProject)
                    {
                        RightClickExplorerOptions.I.Show(this, RightClickExplorerOptions.Mode.RootDirectory);
                    }
                    else
                    {
                        RightClickExplorerOptions.I.Show(this, RightClickExplorerOptions.Mode.Directory);
                    }
                }
            }
        }

        /// <summary>
        /// Unity calls this both when focus is gained and when it is lost, and either way any drag
        /// clones are removed and dragged is cleared.
        /// </summary>
        void OnApplicationFocus(bool focus)
        {
            OnEndDrag(null);
        }
    }


}
