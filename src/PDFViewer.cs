/*
 * Shows a PDF as a full-canvas popup by loading a prerendered image whose name comes from the
 * node's "pdf" path. OnOpen then grows the popup from zero to 1920x1080 over openDuration seconds.
 * Init must run first, because OnOpen resizes the RectTransform that Init caches and zeroes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PDFViewer : MonoBehaviour, IMenu
{
    private Vector2 size = new Vector2(1920, 1080);
    private const float openDuration = 0.3f;
    private Texture2D m_Texture;

    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsPopup { get { return true; } }
    public bool IsSelected { get; set; }

    public void Init(DataNode pDesc, Transform pParent)
    {
        RectTr = GetComponent<RectTransform>();
        RectTr.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        RectTr.offsetMax = RectTr.offsetMin = Vector3.zero;
        CurrentData = pDesc;
        
        // The image name replaces every '%' with '_' and ".pdf" with ".jpg", so "a%20b.pdf" is
        // looked up as "a_20b.jpg".
        Sprite img = MediaManager.GetInstance().GetSprite(((string)pDesc.ContentNode["pdf"]).Replace('%', '_').Replace(".pdf", ".jpg"));
        if (img == null)
        {
           
            Debug.LogError("FileNotFound" + (string)pDesc.ContentNode["pdf"]);
            // A missing image destroys the viewer through OnClose, and the return skips wiring the
            // content and the close button.
            StartCoroutine(OnClose());
            return;
        }

        transform.Find("Viewer/Content").GetComponent<Image>().sprite = img;

		transform.Find("HiddenCloseButton").GetComponent<Button>().onClick.AddListener(delegate () {
			Destroy(gameObject);
		});
        
        // Starting at zero size lets OnOpen animate the popup outward.
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0f);
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0f);
    }

	public IEnumerator OnOpen()
	{
        float lStartTime = Time.time;
        float lTime = 0f;

        while (lTime < 1f)
        {
            // lTime is the fraction of openDuration that has elapsed, so after 0.15 s it is 0.5.
            // The size is set once more after the loop because the last frame's lTime usually
            // overshoots 1.
            lTime = (Time.time - lStartTime) / openDuration;
            RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathfx.Hermite(0f, size.x, lTime));
            RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathfx.Hermite(0f, size.y, lTime));
            yield return null;
        }

        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
	}

	public IEnumerator OnClose()
	{
		Destroy(gameObject);
		yield return null;
	}

	public void Select(DataNode pNode)
	{

	}

	public void Deselect(DataNode pNode)
	{

	}
}
