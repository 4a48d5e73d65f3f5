using UnityEngine;
using Jalvorix.Smartsuit.Studio;
public class CloneObj : MonoBehaviour {

	private CloneExporter exporter;

	private bool cloned = false;

	// Use this for initialization
	void Start () 
	{
		// The exporter lives for the whole life of this object and writes its file only when the
		// object is destroyed.
		exporter = new CloneExporter(false, "clone.clone");
	}

	// Update is called once per frame
	void Update () 
	{

		if (cloned == false)
		{
			cloned = true;
		}

		Debug.Log("Adding key!" + Time.time);


	}

	void OnDestroy()
	{
		if (exporter != null)
		{
			// Writes with fixed settings: FBX 2014, no unroll, key reduction or resampling, 30
			// fps, and format -1.
			exporter.ExportFBX( gameObject.name,
				CloneExporter.FBXFileVersion.FBX201400.ToString(),
				false, false, false, 30,-1);

			// You want to destroy it because it still allocate a little amount of memeory. However, this will not destroy clone object already in synch with Smartsuit
			exporter.Destroy();
		}
	}
}
