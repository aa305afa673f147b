using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class JalrobexApp : BaseApplication
{
    protected override void InitApp()
    {
        // Summer is the season the menu starts from.
        Season.selectedSeason = SeasonEnum.SUMMER;
        MainCanvas = Instantiate(Resources.Load<GameObject>("JalrobexCanvas")).GetComponent<Canvas>();
        MenuMgr = MainCanvas.GetComponentInChildren<MenuManager>();

        // when looking at webcam in /webcam, UI only occupies the right side of the screen.
        CameraMgr.SetRectView(new Rect(0.35f, 0.3f, 0.5f, 0.5f),
                              new Rect(0.26f, 0, 0.74f, 1f));
    }

    protected override IEnumerator StartApp()
    {
        // Showing then hiding everything leaves all 3D data hidden before the home page opens.
        Disp3D.ShowAll();
        Disp3D.HideAll();
        MenuMgr.NavigateTo("/");
        yield return null;
    }
}
