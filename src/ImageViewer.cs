using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Shows the media of a fiche one at a time: the images first, then the videos; the next and
/// previous buttons cycle through them.
/// View: children "Image" (RawImage, where the media shows), "Video" (VideoPlayer; active only
/// while a video shows, its target texture is drawn in Image), "Next" and "Previous" (Button,
/// hidden with fewer than two media), and optionally "Counter" (Text, "2 / 5").
/// </summary>
public class ImageViewer : MonoBehaviour
{
    #region Attributes/Parameters
    const int cVideoWidth = 500;
    const int cVideoHeight = 282;
    #endregion

    private List<Texture2D> mImages = new List<Texture2D>();
    private List<string> mVideos = new List<string>();
    private int mIndex;
    private bool mButtonsHooked;
    private RenderTexture mVideoTexture;

    #region public methods
    /// <summary>
    /// Takes the media (missing ones, null, are left out) and shows the first. Without any media
    /// the viewer hides itself.
    /// </summary>
    public void SetItems(List<Texture2D> pImages, List<string> pVideos)
    {
        mImages = new List<Texture2D>();
        if (pImages != null)
        {
            foreach (Texture2D lImage in pImages)
            {
                if (lImage != null)
                {
                    mImages.Add(lImage);
                }
            }
        }
        mVideos = new List<string>();
        if (pVideos != null)
        {
            foreach (string lVideo in pVideos)
            {
                if (!string.IsNullOrEmpty(lVideo))
                {
                    mVideos.Add(lVideo);
                }
            }
        }

        if (!mButtonsHooked)
        {
            transform.Find("Next").GetComponent<Button>().onClick.AddListener(delegate { Show(mIndex + 1); });
            transform.Find("Previous").GetComponent<Button>().onClick.AddListener(delegate { Show(mIndex - 1); });
            mButtonsHooked = true;
        }

        int lCount = MediaCount();
        transform.Find("Next").gameObject.SetActive(lCount > 1);
        transform.Find("Previous").gameObject.SetActive(lCount > 1);
        if (lCount == 0)
        {
            gameObject.SetActive(false);
            return;
        }
        Show(0);
    }
    #endregion

    #region private methods
    private int MediaCount()
    {
        return mImages.Count + mVideos.Count;
    }

    /// <summary>
    /// Shows the media at pIndex, wrapping around both ends.
    /// </summary>
    private void Show(int pIndex)
    {
        int lCount = MediaCount();
        if (lCount == 0)
        {
            return;
        }
        mIndex = ((pIndex % lCount) + lCount) % lCount;

        RawImage lImage = transform.Find("Image").GetComponent<RawImage>();
        Transform lVideoObject = transform.Find("Video");
        VideoPlayer lPlayer = lVideoObject != null ? lVideoObject.GetComponent<VideoPlayer>() : null;

        if (mIndex < mImages.Count)
        {
            if (lPlayer != null)
            {
                lPlayer.Stop();
                lVideoObject.gameObject.SetActive(false);
            }
            lImage.texture = mImages[mIndex];
        }
        else if (lPlayer != null)
        {
            if (mVideoTexture == null)
            {
                mVideoTexture = new RenderTexture(cVideoWidth, cVideoHeight, 24);
            }
            lVideoObject.gameObject.SetActive(true);
            lPlayer.url = mVideos[mIndex - mImages.Count];
            lPlayer.targetTexture = mVideoTexture;
            lImage.texture = mVideoTexture;
            lPlayer.Play();
        }
        else
        {
            Debug.LogWarning("ImageViewer : no Video child to play " + mVideos[mIndex - mImages.Count]);
            lImage.texture = null;
        }

        Transform lCounter = transform.Find("Counter");
        if (lCounter != null)
        {
            lCounter.GetComponent<Text>().text = (mIndex + 1) + " / " + lCount;
        }
    }
    #endregion
}
