using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Shows the media of a fiche one at a time, the images then the videos; Next and Previous cycle
/// through them.
/// View: children "Image" (RawImage), "Video" (VideoPlayer, drawn in Image), "Next" and
/// "Previous" (Button), "Counter" (Text).
/// </summary>
public class ImageViewer : MonoBehaviour
{
    private List<Texture2D> mImages;
    private List<string> mVideos;
    private int mIndex;
    private RenderTexture mVideoTexture;

    #region public methods
    /// <summary>
    /// Takes the media (the fiches give two or more) and shows the first.
    /// </summary>
    public void SetItems(List<Texture2D> pImages, List<string> pVideos)
    {
        mImages = pImages;
        mVideos = pVideos;
        transform.Find("Next").GetComponent<Button>().onClick.AddListener(delegate { Show(mIndex + 1); });
        transform.Find("Previous").GetComponent<Button>().onClick.AddListener(delegate { Show(mIndex - 1); });
        Show(0);
    }
    #endregion

    #region private methods
    /// <summary>
    /// Shows the media at pIndex, wrapping around both ends.
    /// </summary>
    private void Show(int pIndex)
    {
        int lCount = mImages.Count + mVideos.Count;
        mIndex = (pIndex + lCount) % lCount;

        RawImage lImage = transform.Find("Image").GetComponent<RawImage>();
        VideoPlayer lPlayer = transform.Find("Video").GetComponent<VideoPlayer>();
        lPlayer.gameObject.SetActive(mIndex >= mImages.Count);
        if (mIndex < mImages.Count)
        {
            lPlayer.Stop();
            lImage.texture = mImages[mIndex];
        }
        else
        {
            if (mVideoTexture == null)
            {
                mVideoTexture = new RenderTexture(500, 282, 24);
            }
            lPlayer.url = mVideos[mIndex - mImages.Count];
            lPlayer.targetTexture = mVideoTexture;
            lImage.texture = mVideoTexture;
            lPlayer.Play();
        }
        transform.Find("Counter").GetComponent<Text>().text = (mIndex + 1) + " / " + lCount;
    }
    #endregion
}
