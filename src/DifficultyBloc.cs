using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A difficulty rating: a label and a row of icons, the first ones "on", the rest "off".
/// View: children "Label" (Text) and "Items" (Image, not drawn); the sprite that
/// Style.ApplyDefault sets on Items of the "DifficultyBloc" view in Resources stands in for a
/// missing "on" sprite; the icons become children "Item" (Image) of Items, as high as Items, from
/// the left.
/// </summary>
public class DifficultyBloc : MonoBehaviour
{
    #region Attributes/Parameters
    const float cSpacing = 4;
    #endregion

    #region public methods
    /// <summary>
    /// Shows pMax icons, the first pValue with pSpriteOn; without pSpriteOff the others are the
    /// "on" sprite, faded.
    /// </summary>
    public void SetInfos(string pLabel, Sprite pSpriteOn, Sprite pSpriteOff, int pValue, int pMax)
    {
        transform.Find("Label").GetComponent<Text>().text = pLabel;

        RectTransform lItems = transform.Find("Items").GetComponent<RectTransform>();
        Image lModel = lItems.GetComponent<Image>();
        lModel.enabled = false;
        if (pSpriteOn == null)
        {
            pSpriteOn = Resources.Load<GameObject>("DifficultyBloc").transform.Find("Items").GetComponent<Image>().sprite;
        }

        float lSize = lItems.rect.height;
        for (int i = 0; i < pMax; i++)
        {
            GameObject lItem = new GameObject("Item", typeof(RectTransform));
            lItem.layer = 5;
            RectTransform lRect = lItem.GetComponent<RectTransform>();
            lRect.SetParent(lItems, false);
            lRect.anchorMin = lRect.anchorMax = lRect.pivot = new Vector2(0, 0.5f);
            lRect.anchoredPosition = new Vector2(i * (lSize + cSpacing), 0);
            lRect.sizeDelta = new Vector2(lSize, lSize);

            Image lImage = lItem.AddComponent<Image>();
            lImage.sprite = i < pValue || pSpriteOff == null ? pSpriteOn : pSpriteOff;
            if (i >= pValue && pSpriteOff == null)
            {
                lImage.color = new Color(1, 1, 1, 0.3f);
            }
        }
    }
    #endregion
}
