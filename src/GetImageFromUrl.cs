/*
 * callGetImage, also on the component's context menu, takes url from inputfield when one is set,
 * downloads it with WWW in a coroutine and puts the texture on useRenderer's material; setUrl only
 * changes url.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GetImageFromUrl : MonoBehaviour
{
    public Renderer useRenderer;
    public UnityEngine.UI.InputField inputfield;
    public Texture2D texture;
    public string url;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void setUrl(string newurl)
    {
        url = newurl;
    }

    [ContextMenu("GetImage")]
    public void callGetImage()
    {
        if(inputfield)
        {
            url = inputfield.text;
        }
        StartCoroutine(getImage());
    }

	private IEnumerator getImage()
	{
		WWW www = new WWW(url);
		yield return www;
		texture = www.texture;
        useRenderer.material.mainTexture = texture;
	}

}
