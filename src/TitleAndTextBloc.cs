using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A titled paragraph of a fiche (start point, opening hours, prices...).
/// View: children "Title" (Text) and "Text" (Text).
/// </summary>
public class TitleAndTextBloc : MonoBehaviour
{
    #region public methods
    /// <summary>
    /// Shows the title and the text; an empty title hides the title line.
    /// </summary>
    public void SetInfos(string pTitle, string pText)
    {
        Text lTitle = transform.Find("Title").GetComponent<Text>();
        Text lText = transform.Find("Text").GetComponent<Text>();
        lTitle.text = pTitle;
        lTitle.gameObject.SetActive(!string.IsNullOrEmpty(pTitle));
        lText.text = pText != null ? pText.Trim() : "";
    }
    #endregion
}
