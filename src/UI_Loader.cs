/*
 * Additively loads extra scenes once at startup and publishes their combined loading progress in
 * the static LoadingProgress field, which FullyLoaded checks for exactly 1. Update waits past the
 * first frame, starts loading through LoadALL, then disables itself so it runs only once; the
 * coroutine polls every frame, averaging progress over all queued operations.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using Jalvorix.Studio;

public class UI_Loader : MonoBehaviour
{
    public SceneField splash;
    [HideInInspector]
    public SceneField[] scenes;
    public SceneField[] extras;
    public bool includeExtras = false;
    public bool loadInEditor = false;
    public string ExtraVersionSuffix = "Demo";

    private List<AsyncOperation> asyncs = new List<AsyncOperation>();
    public static float LoadingProgress;

    public static UI_Loader I;

    public static bool FullyLoaded { get { return LoadingProgress == 1; } } 

    void Awake()
    {
        I = this;
    }

    void Update ()
    {
        // Nothing happens until frameCount passes 1, so loading begins on a later frame than the
        // first.
        if(Time.frameCount > 1)
        {
            // In a build this always loads; inside the editor it loads only when loadInEditor is
            // set.
            if(loadInEditor && Application.isEditor || !Application.isEditor)
            {
                LoadALL();
            }
            if(includeExtras)
            {
                SmartsuitStudioVersion.SuffixLabel += ExtraVersionSuffix; 
            }
            enabled = false;
           
        }
    }

    [ContextMenu("Load all Scenes in list")]
    public void LoadALL()
    {
        if(includeExtras)
        {
            var fullbundle = new SceneField[scenes.Length + extras.Length];
            for(int i = 0; i < scenes.Length; i++)
                fullbundle[i] = scenes[i];

            for(int i = 0; i < extras.Length; i++)
                fullbundle[scenes.Length + i] = extras[i];

            LoadScenes(fullbundle);
        }
        else
        {
            LoadScenes(scenes);
        }
        
    }

    void LoadScenes(SceneField[] scenelist)
    {
        StartCoroutine(LoadScenesEnum(scenelist));
    }
    IEnumerator LoadScenesEnum(SceneField[] scenelist)
    {
        Debug.Log("SceneManager scene count : " + SceneManager.sceneCount);
        Debug.Log("SceneManager scene count : " + SceneManager.sceneCountInBuildSettings);
        Debug.Log("Scenes in  ui loader : " + scenelist.Length);

        // Loads every build-settings scene from index 2 up; the passed list only feeds the log
        // count above.
        for (int i = 2; i < SceneManager.sceneCountInBuildSettings; i++)
        {
            Debug.Log("Loading scene: " + i);
            asyncs.Add(SceneManager.LoadSceneAsync(i, LoadSceneMode.Additive));
        }

        // With two or fewer scenes in the build nothing is queued, so progress jumps straight to
        // 1.
        if (asyncs.Count == 0)
        {
            LoadingProgress = 1;
        } 
        else
        {
            do
            {

                yield return null;

                float total = 0;
                foreach (var item in asyncs)
                {
                    total += item.progress;
                }
                // Average over all operations, e.g. progresses 0.9 and 1.0 give 0.95, so the loop
                // continues until every one reports 1.
                LoadingProgress = total / asyncs.Count;
            } while (LoadingProgress < 1);
        }

    }

}
