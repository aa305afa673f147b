using UnityEngine;

/// <summary>
/// A button of the home view that switches to its language; hidden when that language is not
/// configured.
/// </summary>
public class LanguageButton : MonoBehaviour
{
    public string language;

    private void Start()
    {
        gameObject.SetActive(ConfigurationManager.GetLanguages().Contains(language));
    }

    public void OnClick()
    {
        BaseApplication.GetInstance().ChangeLanguage(language);
    }
}
