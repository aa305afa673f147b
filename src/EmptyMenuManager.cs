/*
 * A menu manager with no menu: navigation requests go only to the Unity log, and setup and
 * language updates do nothing.
 */
using UnityEngine;

public class EmptyMenuManager : MenuManager
{
    public override void NavigateTo(string url)
    {
        Debug.Log("Navigate to : " + url);
    }

    public override void Setup()
    {
    }

    public override void UpdateLanguage()
    {
    }
}
