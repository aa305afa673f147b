/*
 * Menu item that plays a video. The VideoPlayer child renders into a new RenderTexture, which a
 * RawImage child displays.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoMenuItem : SimpleMenuItem, IMenu
{
    private RawImage img;
    private VideoPlayer player;
    public override void Init(DataNode pData, Transform pParent)
    {
        CurrentData = pData;
        RectTr = GetComponent<RectTransform>();
        img = GetComponentInChildren<RawImage>();
        player = GetComponentInChildren<VideoPlayer>();
        // The player URL is resolved by MediaManager from the content's "video" field.
        player.url = MediaManager.GetInstance().GetVideo(CurrentData.ContentNode["video"].Value);
        // 500x282 with a 24-bit depth buffer; 500/282 is about 1.77, close to 16:9.
        RenderTexture texture = new RenderTexture(500, 282, 24);
        player.targetTexture = texture;
        img.texture = texture;
        Url = pData.Url;
    }

    void OnDestroy()
    {
        // The render target made in Init belongs to this item alone and goes with it.
        if (player != null)
        {
            Destroy(player.targetTexture);
        }
    }

    /// <summary>
    /// Selection is a no-op, so no Button recoloring or map highlighting happens.
    /// </summary>
    public override void Select(DataNode pData)
    {
    }

    public override void Deselect(DataNode pData)
    {
    }


}
