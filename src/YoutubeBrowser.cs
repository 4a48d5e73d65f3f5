/*
 * Builds a grid of YouTube video buttons from a TubeAsset. Load copies ids and names from the
 * asset and starts coroutines that download each thumbnail and, for nameless entries, fetch the
 * info text and extract the title. processesStarted and processesEnded count these. When all have
 * ended, Update spawns one prefab per unspawned, unfailed video, with its name, thumbnail and a
 * click handler that opens it in VideoPanel. It shows a message when nothing was added.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class YoutubeBrowser : MonoBehaviour
{
    public GameObject videoPrefab, videoContainer;
    //where do we get the asset file
    public TubeAsset tubeAsset;

    int processesStarted;
    int processesEnded;
    bool done;

    public GameObject VideoUnAvaliableMsg;

    public youtubevideo[] videos;

    [Serializable]
    public struct youtubevideo
    {
        public string name;             //name of video
        public string id;               //youtube id
        public Texture2D thumbnail;     //texutre object for the thumbnail
        public string info;             //additional info right now we get name from it

        //internal data
        public bool spawned;
        /// <summary>
        /// Set when the thumbnail download reports an error; such entries are skipped when
        /// spawning.
        /// </summary>
        public bool failed;

        public string videourl
        {
            get { return videowrap(id); }
        }
        public string thumburl
        {
            get { return imagewrap(id); }
        }
    }

    //creates a youtube url
    private static string videowrap(string ytid)
    {
        return "https://www.youtube.com/watch?v=" + ytid;
    }

    //creates a youtube thumbnail image url
    private static string imagewrap(string ytid, int thumbindex = -1)
    {
        // A negative index picks the "default" thumbnail; otherwise the index becomes the file
        // name, e.g. index 2 gives ".../2.jpg".
        return "https://img.youtube.com/vi/" + ytid + "/" + (thumbindex < 0 ? ("default") : thumbindex.ToString()) + ".jpg";
    }

    //creates a youtube video info url
    public static string infowrap(string ytid)
    {
        return "http://youtube.com/get_video_info?video_id=" + ytid;
    }

    //param: index of video in youtubevideo array
    IEnumerator getImage(int videoindex)
    {
        // Counted before the download starts; Update spawns only once processesEnded catches up.
        processesStarted++;

        WWW www = new WWW(videos[videoindex].thumburl);
        yield return www;
        if (www.error != null)
        {
            Debug.Log(videoindex + " failed" + www.error);
            videos[videoindex].failed = true;
        }
        // The texture is assigned even on error; the failed flag keeps it from being shown.
        videos[videoindex].thumbnail = www.texture;
        processesEnded++;
    }

    //Param: index of video in youtubevideo array
    IEnumerator getInfo(int videoindex)
    {
        processesStarted++;

        WWW www = new WWW(infowrap(videos[videoindex].id));
        yield return www;
        // The whole response is kept in info, and the title extracted from it replaces the name.
        videos[videoindex].info = www.text;
        videos[videoindex].name = findTitle(www.text);
        processesEnded++;
    }



    //parameter: text string
    string findTitle(string crap)
    {
        // The text is split into key=value pairs on '&'. The first pair starting with "title"
        // returns its value, with '+' turned into spaces and URL escapes decoded. Otherwise the
        // last "reason" value is logged and an empty string returned. Example:
        // "status=fail&reason=Not+found" logs "Not found" and returns "".
        string returnme = string.Empty;

        string[] different = crap.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var i in different)
        {
            if (i.StartsWith("title"))
            {
                return WWW.UnEscapeURL(i.Split('=')[1].Replace('+', ' '));
            }
            else if (i.StartsWith("reason"))
            {
                returnme = i.Split('=')[1].Replace('+', ' ');
            }
        }
        Debug.LogError(returnme);
        return string.Empty;
    }

    //loads videos from the asset
    //HACK: we can't make a button call this directly, that's why we have the context browser thing to call this function.
    [ContextMenu("Try Load videos")]
    public void Load()
    {
        // A length change replaces the whole array, clearing every spawned flag, so all entries
        // are loaded and spawned anew.
        if (videos.Length != tubeAsset.list.Length)
        {
            //somehow user has change the asset. we need to update this. Are we spawned already?
            videos = new youtubevideo[tubeAsset.list.Length];
        }

        for (int i = 0; i < videos.Length; i++)
        {
            // Already spawned entries are left alone, so calling Load again only fetches new ones.
            if (videos[i].spawned == false)
            {
                videos[i].failed = false;
                videos[i].id = tubeAsset.list[i].id;
                videos[i].name = tubeAsset.list[i].name;
                videos[i].info = tubeAsset.list[i].info;
                videos[i].thumbnail = new Texture2D(1, 1);
                // Started by name so the index passes as the coroutine's single argument.
                StartCoroutine("getImage", i);
                // Info is fetched only when the asset gave no name.
                if (videos[i].name == string.Empty)
                {
                    StartCoroutine("getInfo", i);
                }
            }
        }        
        // Clearing done lets Update run its spawn pass again for these loads.
        done = false;
    }

    public void PlayVideo(string ytid)
    {
        Debug.Log("Play video " + ytid);
    }

    void Start()
    {
        if (tubeAsset == null)
        {
            // Without an asset the component disables itself, so Update never runs.
            enabled = false;
            Debug.Log("TubeAsset missing for " + name, this);
            return;
        }

        // The prefab is hidden so it serves only as a template; each clone is activated after
        // setup.
        videoPrefab.SetActive(false);        
        Load();
    }

    void Update()
    {
        // Spawning waits past the first five frames and until every started coroutine has ended;
        // if none were ever started it never runs.
        if (done == false)
            if (Time.frameCount > 5)
                if (processesStarted > 0)
                    if (processesEnded == processesStarted)
                    {
                        for (int i = 0; i < videos.Length; i++)
                        {
                            if (videos[i].spawned == false)
                            {
                                if (!videos[i].failed)
                                {
                                    var clip = Instantiate(videoPrefab, videoContainer.transform);                                
                                    var text = clip.GetComponentInChildren<Text>();
                                    if (text)
                                    {
                                        text.text = videos[i].name;
                                    }

                                    RawImage img = clip.GetComponentInChildren<RawImage>();
                                    img.texture = videos[i].thumbnail;

                                    Button button = clip.GetComponentInChildren<Button>();
                                    // Copied into a local so each click handler keeps its own URL;
                                    // the full watch URL, not the bare id, goes to
                                    // VideoPanel.PlayVideo.
                                    string ytid = videos[i].videourl;

                                    button.onClick.AddListener(delegate {
                                        VideoPanel.I.PlayVideo(ytid);
                                    });

                                    clip.SetActive(true);
                                    videos[i].spawned = true;
                                }
                            }
                        }
                        done = true;
                        // The message shows when the container holds at most one child after
                        // spawning.
                        VideoUnAvaliableMsg.SetActive(videoContainer.transform.childCount <= 1);
                    }
    }
}
