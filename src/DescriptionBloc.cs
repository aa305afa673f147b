using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The description of a fiche.
/// View: child "Text" (Text).
/// </summary>
public class DescriptionBloc : MonoBehaviour
{
    #region public methods
    /// <summary>
    /// Shows pDescription; the fiches hide the bloc themselves when it is empty.
    /// </summary>
    public void SetDescription(string pDescription)
    {
        Text lText = transform.Find("Text").GetComponent<Text>();
        lText.text = pDescription != null ? pDescription.Trim() : "";
    }
    #endregion
}
