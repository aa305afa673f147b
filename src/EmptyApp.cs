/*
 * Builds a minimal application: InitApp creates a screen-space overlay canvas that holds the event
 * system, standalone input and a menu manager that only logs, and StartApp shows all 3D data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class EmptyApp : BaseApplication
{
    protected override void InitApp()
    {
        GameObject lCanvasGo = new GameObject("Empty");
        MainCanvas = lCanvasGo.AddComponent<Canvas>();
        MainCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        lCanvasGo.AddComponent<EventSystem>();
        lCanvasGo.AddComponent<StandaloneInputModule>();
        MenuMgr = lCanvasGo.AddComponent<EmptyMenuManager>();
        // Both rects cover the whole 0 to 1 range on each axis.
        CameraMgr.SetRectView(new Rect(0, 0, 1, 1), new Rect(0, 0, 1, 1));
    }

    protected override IEnumerator StartApp()
    {
        Disp3D.ShowAll();
        // Yields once, so StartApp finishes after a single frame.
        yield return null;
    }
}
