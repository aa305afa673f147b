using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map of the area over the menu, opened and closed by the home's map button (PDFModule).
/// It stays under the menu manager's object, where PDFModule looks for an open one.
/// View (Resources "MapViewer"): a RectTransform sized as the map should show; child "Image"
/// (Image, the map); optionally "CloseButton" (Button) that closes it.
/// </summary>
public class MapViewer : MonoBehaviour
{
    #region Attributes/Parameters
    const float cOpenDuration = 0.3f;
    const float cCloseDuration = 0.2f;
    #endregion

    private RectTransform mRectTr;
    private bool mClosing;

    #region public methods
    /// <summary>
    /// Shows the image pMapImage (a file under the streaming assets) and places the viewer on
    /// top, under pParent or, when pParent is not a UI object, under its nearest UI ancestor.
    /// The map is the same for every page: pData (null from the map button) does not change it.
    /// </summary>
    public void Init(DataNode pData, Transform pParent, string pMapImage)
    {
        mRectTr = GetComponent<RectTransform>();

        Transform lParent = pParent;
        while (lParent != null && !(lParent is RectTransform))
        {
            lParent = lParent.parent;
        }
        if (lParent != null && mRectTr.parent != lParent)
        {
            mRectTr.SetParent(lParent, false);
        }
        mRectTr.SetAsLastSibling();
        mRectTr.localScale = Vector3.zero;

        Image lImage = transform.Find("Image").GetComponent<Image>();
        lImage.sprite = MediaManager.GetInstance().GetSprite(pMapImage);
        if (lImage.sprite == null)
        {
            Debug.LogError("FileNotFound : " + pMapImage);
        }
        lImage.gameObject.SetActive(lImage.sprite != null);

        Transform lClose = transform.Find("CloseButton");
        if (lClose != null && lClose.GetComponent<Button>() != null)
        {
            lClose.GetComponent<Button>().onClick.AddListener(delegate { StartCoroutine(OnClose()); });
        }
    }

    /// <summary>
    /// Grows the viewer from nothing to its size.
    /// </summary>
    public IEnumerator OnOpen()
    {
        if (mRectTr == null)
        {
            mRectTr = GetComponent<RectTransform>();
        }
        float lStartTime = Time.time;
        float lTime = 0;
        while (lTime < 1 && !mClosing)
        {
            lTime = (Time.time - lStartTime) / cOpenDuration;
            mRectTr.localScale = Vector3.one * Mathfx.Hermite(0, 1, lTime);
            yield return null;
        }
        if (!mClosing)
        {
            mRectTr.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Shrinks the viewer and destroys it. A second call while it closes does nothing.
    /// </summary>
    public IEnumerator OnClose()
    {
        if (mClosing)
        {
            yield break;
        }
        mClosing = true;
        if (mRectTr == null)
        {
            mRectTr = GetComponent<RectTransform>();
        }
        float lFrom = mRectTr.localScale.x;
        float lStartTime = Time.time;
        float lTime = 0;
        while (lTime < 1)
        {
            lTime = (Time.time - lStartTime) / cCloseDuration;
            mRectTr.localScale = Vector3.one * Mathfx.Hermite(lFrom, 0, lTime);
            yield return null;
            if (this == null)
            {
                yield break;
            }
        }
        Destroy(gameObject);
    }
    #endregion
}
