/*
 * A singleton panel that lists recordings queued for export and exports them one at a time.
 * ShowPanel builds one row per region in each recording's meta file, or a single row when the
 * recording has no regions. Export sets the index to -1 and calls OnFinishExport, which moves to
 * the next checked row and starts DoExport. That coroutine loads the row's recording, waits while
 * filter preprocessing runs, then starts cloning in the chosen format. When a file finishes,
 * cloning raises CloneExportOptions.OnFinishExport, which calls the same method again, so the
 * chain ends only when the index passes the last row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Jalvorix.Studio;
using Jalvorix.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class ExportPanel : MonoBehaviour
    {
        public enum ExportFormat
        {
            EF_FBX,
            EF_BVH,
            EF_CSV,
            EF_UNKNOWN
        }

        public DataSourceActors playbacks;
        public ExportFormat format;
        public bool showing = false;
		/// <summary>
		/// Assigned in Awake. The rows, buttons and indicator reach the panel through this field,
		/// so it points at the instance that woke most recently.
		/// </summary>
		public static ExportPanel I;
		public GameObject imaginePrefab;
		public Transform container;
		public UI_MaintainDistance distancer;

		/// <summary>
		/// Index into fileOptions of the row being exported. Export sets it to -1 just before the
		/// first advance.
		/// </summary>
		int exportIndex = 0;
		List<ExportRecOption> fileOptions = new List<ExportRecOption>();
        [HideInInspector]
        List<ExplorerRow> exportedFiles = new List<ExplorerRow>();
        /// <summary>
        /// The placement given to the last ShowPanel call, which AddExtra reuses. It stays -1 until
        /// a panel is shown, and -1 falls to the centred placement.
        /// </summary>
        int currPlacement = -1;

        public int CurrPlacement{get{return currPlacement;}}
        public int _exportIndex{get{return this.exportIndex;}}
        /// <summary>
        /// Counts the checked rows before the current index, which gives a zero-based position
        /// among checked rows. For example, checks [yes, no, yes] at index 2 give 1.
        /// </summary>
        public int _exportIndexNormalized
        {
            get
            {
                int _index = 0;
                for(int i=0; i < this.exportIndex; i++)
                {
                    if(this.fileOptions[i].Checked) _index++;
                }
                return _index;
            }
        }
        public int _totalFiles{get{return this.fileOptions.Count;}}
        /// <summary>
        /// The number of checked rows, shown as the total in progress text.
        /// </summary>
        public int _totalFilesNormalized
        {
            get
            {
                int _total = 0;
                foreach(ExportRecOption opt in this.fileOptions)
                {
                    if(opt.Checked) _total++;
                }
                return _total;
            }
        }

		void Awake()
		{
			I = this;
		}

        /// <summary>
        /// The subscription is removed in OnDestroy, so finish events stop reaching a destroyed
        /// panel.
        /// </summary>
        void Start()
        {
			if(this.showing) this.ShowPanel(new List<ExplorerRow>(), 1);
			else HidePanel();

			CloneExportOptions.OnFinishExport += this.OnFinishExport;
		}

        void OnDestroy()
        {
			CloneExportOptions.OnFinishExport -= this.OnFinishExport;
        }

        public void OnSelectSolution(Solution solution)
        {
            if (this.showing)
            {
                HidePanel();
            }
        }

        void OnFinishExport()
        {
            // The index is incremented before the test, so starting from -1 the first row tried is
            // 0. Unchecked rows are skipped. For example, checks [no, yes] start row 1, and once
            // the index reaches the count nothing more starts.
            while(++this.exportIndex < this.fileOptions.Count)
            {
                if(this.fileOptions[this.exportIndex].Checked)
                {
                    StartCoroutine(this.DoExport());
                    break;
                }
            }
        }

        void Update()
        {
        }

		/// <summary>
		/// Keeps the current files first, appends only new ones, and rebuilds every row at the last
		/// placement.
		/// </summary>
		public void AddExtra(List<ExplorerRow> files)
		{
			List<ExplorerRow> combined = new List<ExplorerRow>();
			combined.AddRange(this.exportedFiles);
			foreach(ExplorerRow er in files)
			{
                if(!combined.Contains(er)) combined.Add(er);
			}
			this.ShowPanel(combined, currPlacement);
		}

        public void ShowPanel(List<ExplorerRow> files, int placement = 1)
        {
			currPlacement = placement;
			// The old row objects are destroyed before the list is cleared; otherwise they would
			// stay in the container with nothing referring to them.
			foreach(ExportRecOption go in this.fileOptions)
			{
				Debug.Log("Destroying row");
				Destroy(go.gameObject);
			}

			this.fileOptions.Clear();
            exportedFiles.Clear();
            exportedFiles.AddRange(files);

            foreach(ExplorerRow er in exportedFiles)
            {
                // Loads the recording's meta file, whose path is the recording path with ".meta"
                // added.
                RecMetaFile meta = StoreWarehouse.Get<StoreRecMetaFile>().Load(er.fullpath + ".meta");
                if(meta.regions.Count > 0)
                {
                    foreach(RecRegion r in meta.regions){
                        this.CreateOption(er,r);
                    }
                }
                else
                {
                    this.CreateOption(er,null);
                }
            }
			
			// The panel is positioned only when it is newly shown, so a panel already on screen
			// keeps its place. Placement 2 sits at the right screen edge, 76 px up, and enables
			// the distancer. Placement 3 is offset by the panel's own width and height from the
			// top-left. Any other value centres the panel.
			if(!this.showing)
			{
				this.gameObject.SetActive(true);
				RectTransform rectTrans = this.GetComponent<RectTransform>();
				switch(placement)
				{
					case 2:
						this.distancer.enabled = true;
						transform.position = new Vector3(Screen.width,76f,0f);
						break;
					case 3:
						transform.position = new Vector3(rectTrans.rect.width + 222f,Screen.height - (rectTrans.rect.height + 60f),0f);
						break;
					default:
						transform.position = new Vector3(Screen.width/2,Screen.height/2,0f);
						break;
				}
			}
            this.showing = true;
        }

        /// <summary>
        /// Start on the new row runs later than this call, so Init has already set its row and
        /// region when Start reads them. The clone is activated explicitly and parented under the
        /// container.
        /// </summary>
        ExportRecOption CreateOption(ExplorerRow row, RecRegion region)
		{
			ExportRecOption comp = GameObject.Instantiate(imaginePrefab).GetComponent<ExportRecOption>();
			comp.gameObject.SetActive(true);
			comp.Init(row, region);
			comp.transform.SetParent(container);
			this.fileOptions.Add(comp);
			return comp;
		}

        public void HidePanel()
        {
			// Turns off the distancer that placement 2 enabled.
			this.distancer.enabled = false;
			this.gameObject.SetActive(false);
			this.showing = false;
        }

		/// <summary>
		/// Shakes the panel about z for half a second, then resets its rotation to identity.
		/// </summary>
		IEnumerator buzz(){
			iTween.ShakeRotation(this.gameObject,iTween.Hash("z",5,"time",.5f));
			yield return new WaitForSeconds(.5f);
			transform.rotation = Quaternion.identity;
		}

        public void Export()
        {
            // Set to -1 so that the pre-increment in OnFinishExport lands on row 0.
            this.exportIndex = -1;
            this.OnFinishExport();
        }

        IEnumerator DoExport()
        {
            Debug.LogError("Will export index : " + this.exportIndex);
            
			// Loads the row's recording, sets the playback region and creates the output folder.
			// The next line yields one frame, and then the coroutine waits while filter
			// preprocessing runs.
			this.fileOptions[this.exportIndex].Export();
            yield return null;
            
            while(FilteredActorPreprocessor.I.Preprocessing) yield return null;
            Debug.Log("Moving on with exporting");

			// The region comes from the same row, and it is null for a row without regions.
			// EF_UNKNOWN ends the coroutine without starting cloning, so nothing here moves on to
			// the next row.
			switch(this.format)
			{
				case ExportFormat.EF_FBX:	ExportFbx(this.fileOptions[this.exportIndex].region)	; break;
                case ExportFormat.EF_BVH:   ExportBvh(this.fileOptions[this.exportIndex].region)    ; break;
                case ExportFormat.EF_CSV:   ExportCSV(this.fileOptions[this.exportIndex].region)    ; break;
				default: yield break;
			}
		}

		/// <summary>
		/// Each of the three exporters starts cloning the given region with the matching export
		/// type.
		/// </summary>
		public void ExportFbx(RecRegion region)
		{
			CloneExportOptions.StartCloning(CloneActor.ExportType.ET_FBX, region);
		}

        public void ExportBvh(RecRegion region)
        {
            CloneExportOptions.StartCloning(CloneActor.ExportType.ET_BVH, region);
        }

        public void ExportCSV(RecRegion region)
        {
            CloneExportOptions.StartCloning(CloneActor.ExportType.ET_CSV, region);
        }
	}
}
