using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A titled paragraph of a fiche (start point, opening hours, prices...).
/// View: children "Title" (Text) and "Text" (Text).
/// </summary>
public class TitleAndTextBloc : MonoBehaviour
{
    #region public methods
    public void SetInfos(string pTitle, string pText)
    {
        transform.Find("Title").GetComponent<Text>().text = pTitle;
        transform.Find("Text").GetComponent<Text>().text = pText;
    }
    #endregion
}
