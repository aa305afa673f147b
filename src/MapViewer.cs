using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map of the area over the menu, opened and closed by the home's map button (PDFModule),
/// which finds it under the menu manager.
/// View: child "Image" (Image, the map) and "CloseButton" (Button).
/// </summary>
public class MapViewer : MonoBehaviour
{
    #region public methods
    /// <summary>
    /// Shows the image pMapImage (a file under the streaming assets) on top, under the nearest UI
    /// object of pParent. The map is the same for every page: pData does not change it.
    /// </summary>
    public void Init(DataNode pData, Transform pParent, string pMapImage)
    {
        transform.SetParent(pParent.GetComponentInParent<RectTransform>(), false);
        transform.SetAsLastSibling();
        transform.Find("Image").GetComponent<Image>().sprite = MediaManager.GetInstance().GetSprite(pMapImage);
        transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(delegate { Destroy(gameObject); });
    }

    public IEnumerator OnOpen()
    {
        yield break;
    }

    public IEnumerator OnClose()
    {
        Destroy(gameObject);
        yield break;
    }
    #endregion
}
