/*
 * Panel that plays a video file through UniversalMediaPlayer, with play/pause, a seek slider and a
 * size toggle. PlayVideo sets the path, shows the panel and starts playback, and hiding stops the
 * player. Each frame refreshes the play icon and moves the slider to the play position unless the
 * left mouse button is held.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Studio;
using UnityEngine;
using UnityEngine.UI;

public class VideoPanel : StudioPanel
{
    public static VideoPanel I;
    public UniversalMediaPlayer player;

    public Button playpauseButton;
    public Sprite playIcon, pauseIcon;

    public Slider timeslider;

    public RectTransform Sizer;

    public Sprite maximizedIcon, normalizedIcon;
    public Button maxButton;

    public bool maximized = false;

    private void Awake()
    {
        // Static access for other components such as the video browser; the last awakened instance
        // wins.
        I = this;
    }

    private void Start()
    {
        base.Start();

        // The panel starts hidden, which also stops the player.
        HidePanel();
    }

    public void PlayVideo(string path)
    {
        player.Stop();
        player.Path = path;
        
        ShowPanel();
        player.Play();
    }

    public override void HidePanel()
    {
        player.Stop();
        base.HidePanel();
    }

    public void PlayToggle()
    {
        if (player.IsPlaying)
            player.Pause();
        else
            player.Play();
    }

    public void maximize(bool set)
    {
        maximized = set;
        // Normal size spans the middle half of the parent's height, anchors 0.25 to 0.75;
        // maximized fills it.
        Sizer.anchorMin = new Vector2(0, maximized?0f : 0.25f);
        Sizer.anchorMax = new Vector2(1, maximized? 1f : 0.75f);

        maxButton.image.sprite = maximized ? normalizedIcon : maximizedIcon;              
    }

    public void ToggleSize()
    {
        maximize(!maximized);
    }

    private void updateGfx()
    {       
        playpauseButton.image.sprite = player.IsPlaying ? pauseIcon : playIcon;

        if(!Input.GetMouseButton(0))
            timeslider.value = player.Position;
    }

    private void Update()
    {
        updateGfx();
    }

    public void setTime(float time)
    {
        // Seeks only while the mouse is held, so slider changes made by updateGfx while the button
        // is up do not seek the player back.
        if (Input.GetMouseButton(0))
        {
            player.Position = time;
            return;
        }
    }

}
