using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The description of a fiche.
/// View: child "Text" (Text).
/// </summary>
public class DescriptionBloc : MonoBehaviour
{
    #region public methods
    public void SetDescription(string pDescription)
    {
        transform.Find("Text").GetComponent<Text>().text = pDescription;
    }
    #endregion
}
