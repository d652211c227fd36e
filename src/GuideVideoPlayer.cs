using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public class GuideVideoPlayer : MonoBehaviour
{
    public RawImage image;
    public VideoClip videoToPlay;

    private VideoPlayer videoPlayer;
    // Start is called before the first frame update
    void Start()
    {

    }

    void Awake()
    {
    }

    private bool isClose;

    private void OnEnable()
    {
        isClose = false;
        StartCoroutine(playVideo());
    }

    IEnumerator playVideo()
    {
        if (enabled == false)
        {
            yield break;
        }
        if (videoPlayer == null)
        {
            videoPlayer = gameObject.AddComponent<VideoPlayer>();
            videoPlayer.source = VideoSource.VideoClip;
            videoPlayer.clip = videoToPlay;
        }

        videoPlayer.Prepare();

        while (!videoPlayer.isPrepared)
        {
            yield return null;
        }

        //Assign the Texture from Video to RawImage to be displayed
        image.texture = videoPlayer.texture;

        //Play Video
        Debug.Log(videoPlayer.time);
        Debug.Log("Playing Video");
        videoPlayer.Play();

        //Wait until video is finished playing
        while (videoPlayer.isPlaying && enabled)
        {
            yield return null;
        }
        if (enabled)
        {
            StartCoroutine(playVideo());
        }

        Debug.Log("Done Playing Video");
    }


    private void OnDisable()
    {
        isClose = true;
    }
    // Update is called once per frame
    void Update()
    {

    }
}
