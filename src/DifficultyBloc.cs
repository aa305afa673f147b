using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A difficulty rating: a label and a row of icons, the first ones "on" and the rest "off".
/// View (Resources "DifficultyBloc"): children "Label" (Text) and "Items" (RectTransform with an
/// Image whose sprite Style.ApplyDefault sets to the default notation icon). Items' own Image is
/// the model of the icons: its sprite stands in for a missing "on" sprite and it is not drawn
/// itself. The icons are children "Item" (Image) of Items, in a row from the left, as high as
/// Items (cMaxIconSize at most).
/// </summary>
public class DifficultyBloc : MonoBehaviour
{
    #region Attributes/Parameters
    const float cMaxIconSize = 30;
    const float cSpacing = 4;
    /// <summary>
    /// Alpha of an "off" icon drawn with the "on" sprite, when there is no "off" sprite.
    /// </summary>
    const float cOffAlpha = 0.3f;
    #endregion

    private List<GameObject> mItems = new List<GameObject>();

    #region public methods
    /// <summary>
    /// Shows pLabel and pMax icons, the first pValue of them with pSpriteOn.
    /// </summary>
    public void SetInfos(string pLabel, Sprite pSpriteOn, Sprite pSpriteOff, int pValue, int pMax)
    {
        Text lLabel = transform.Find("Label").GetComponent<Text>();
        lLabel.text = pLabel;
        lLabel.gameObject.SetActive(!string.IsNullOrEmpty(pLabel));

        RectTransform lItems = transform.Find("Items").GetComponent<RectTransform>();
        Image lModel = lItems.GetComponent<Image>();
        if (lModel != null)
        {
            if (pSpriteOn == null)
            {
                pSpriteOn = lModel.sprite;
            }
            lModel.enabled = false;
        }

        foreach (GameObject lOld in mItems)
        {
            Destroy(lOld);
        }
        mItems.Clear();

        int lMax = Mathf.Max(0, pMax);
        int lValue = Mathf.Clamp(pValue, 0, lMax);
        float lSize = lItems.rect.height > 0 ? Mathf.Min(cMaxIconSize, lItems.rect.height) : cMaxIconSize;
        for (int i = 0; i < lMax; i++)
        {
            GameObject lItem = new GameObject("Item", typeof(RectTransform));
            lItem.layer = 5;
            RectTransform lRect = lItem.GetComponent<RectTransform>();
            lRect.SetParent(lItems, false);
            lRect.anchorMin = lRect.anchorMax = lRect.pivot = new Vector2(0, 0.5f);
            lRect.anchoredPosition = new Vector2(i * (lSize + cSpacing), 0);
            lRect.sizeDelta = new Vector2(lSize, lSize);

            Image lImage = lItem.AddComponent<Image>();
            if (i < lValue)
            {
                lImage.sprite = pSpriteOn;
            }
            else if (pSpriteOff != null)
            {
                lImage.sprite = pSpriteOff;
            }
            else
            {
                lImage.sprite = pSpriteOn;
                lImage.color = new Color(1, 1, 1, cOffAlpha);
            }
            mItems.Add(lItem);
        }
        lItems.gameObject.SetActive(lMax > 0);
    }
    #endregion
}
