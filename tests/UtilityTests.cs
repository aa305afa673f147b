/*
 * Checks the style system, QuadTree, BezierCurve2, SeasonEnum, the rotation spinner and the two
 * sliders, partly through full player sessions and partly on bare objects. Scene resets the engine
 * loop, points the asset paths at the repository and captures the log. Tests that build their own
 * objects call Scene first and read the captured log afterwards. Child adds a named child carrying
 * one component, which builds the small hierarchies the Apply and slider tests need. Curve turns
 * flat x,y pairs into BezierCurve2 input and prints the resulting points as text.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J31 to J35: styles, QuadTree, BezierCurve2, Season, the spinner and the sliders.</summary>
public class UtilityTests
{
    /// <summary>
    /// Opens the first hike item from the second tab's submenu. Callers press Home/Start first.
    /// </summary>
    const string cHike = "press TabButton[1]\npress IconMenuItem\npress RandoMenuItem[0]\n";
    /// <summary>
    /// The color the popup_title style is expected to give images.
    /// </summary>
    static readonly Color cOrange = new Color(0.9f, 0.45f, 0.1f);

    /// <summary>An empty scene and a log; Style reads the repo's files once for the whole run.</summary>
    static StringWriter Scene()
    {
        EngineLoop.Reset();
        // These paths must be set before any style or resource lookup so that lookups read the
        // repository's files.
        Application.streamingAssetsPath = PlayerSession.RepoAssets;
        Resources.RootPath = Path.Combine(PlayerSession.RepoAssets, "../Resources");
        var lLog = new StringWriter();
        EngineLoop.Output = lLog;
        return lLog;
    }

    static T Child<T>(GameObject pParent, string pName) where T : Component
    {
        var lGo = new GameObject(pName);
        lGo.transform.SetParent(pParent.transform);
        return lGo.AddComponent<T>();
    }

    [Fact]
    public void J31_StylesDressThePopupAndTheSimulationProfile()
    {
        // Opens the second simple item's popup, waits a second, dumps it, closes it, then dumps
        // the hike screen.
        string lOut = PlayerSession.Run("press Home/Start\npress SimpleMenuItem[1]\nwait 1\nscreen\npress HiddenCloseButton\n" + cHike + "screen\n");
        Assert.Contains("Background image=media/popup_bg.png", lOut);
        Assert.Contains("TitleBg image=none color=(0.9,0.45,0.1,1)", lOut);
        Assert.Contains("Title text=\"MÉTÉO\" color=(1,1,1,1)", lOut);
        Assert.Contains("DescriptionWrapper image=none color=(1,1,1,0.95)", lOut);
        Assert.Contains("Speed image=none color=(0.1,0.1,0.1,0.8)", lOut);
        Assert.Contains("Image 1 image=media/speed.png", lOut);
        Assert.Contains("Image 1 image=media/play.png", lOut);
    }

    [Fact]
    public void J31_ANameDefinedTwiceKeepsItsFirstStyleAndAOneNameListStillNamesIt()
    {
        // Turns the popup_title ref into a one-name list, adds onglets to the lake styles' name
        // list, and appends a second MenuItem style before the closing bracket.
        string lAssets = PlayerSession.CopyAssets("config/styles.json", s => s
            .Replace("\"ref\": \"popup_title\"", "\"ref\": [\"popup_title\"]")
            .Replace("[\"lakeItem\", \"lakePoint\"]", "[\"lakeItem\", \"lakePoint\", \"onglets\"]")
            .TrimEnd().TrimEnd(']') + ", { \"ref\": \"MenuItem\", \"menuItemArrow\": \"media/back.png\" }]");
        string lOut = PlayerSession.Run("press Home/Start\npress SimpleMenuItem[1]\nwait 1\nscreen\n", lAssets);
        // Both duplicate names are logged as errors, and the session goes on running.
        Assert.Contains("[Error] Style define twice or more : MenuItem", lOut);
        Assert.Contains("[Error] Style define twice or more : onglets", lOut);
        Assert.Contains("Image image=media/back.png color=(0.3,0.3,0.3,1)", lOut);
        Assert.Contains("Text text=\"Pratiquer\" color=(0.2,0.2,0.2,1)", lOut);
        // The one-name ref list still gives the popup title its style.
        Assert.Contains("Title text=\"MÉTÉO\" color=(1,1,1,1)", lOut);
    }

    [Fact]
    public void J31_InlineStylesOfTwoLanguagesShareTheirNodeKey()
    {
        string lOut = PlayerSession.Run("press en\npress Home/Start\npress IconMenuItem\nscreen\n");
        // Inline styles from both languages use the key lac-vert_item, so the second one only
        // warns and the square background still applies.
        Assert.Contains("[Warning] lac-vert_item has already a style !", lOut);
        Assert.Contains("Background image=media/square.png color=(0.2,0.6,0.3,1)", lOut);
    }

    [Fact]
    public void J31_ChainRefParentsAndTheBaseStyleAnswerAsStyleSays()
    {
        Scene();
        // trackCircuit answers its color and line count. font is not its own key, yet GetString
        // still returns Arial for it.
        Style lCircuit = Style.GetStyle("trackCircuit");
        Assert.Equal(new Color(0.5f, 0.1f, 0.6f), lCircuit.GetColor("track_mainColor"));
        Assert.True(lCircuit.InfoExist("track_lineCount"));
        Assert.Equal(1, lCircuit.GetInteger("track_lineCount"));
        Assert.False(lCircuit.InfoExist("font"));
        Assert.Equal("Arial", lCircuit.GetString("font"));
        // An unknown key gives null and an unknown name gives the default style. The two lake
        // names return one and the same object.
        Assert.Null(lCircuit.GetString("nope"));
        Assert.Same(Style.GetStyle("default"), Style.GetStyle("nope"));
        Assert.Same(Style.GetStyle("lakeItem"), Style.GetStyle("lakePoint"));

        var lNode = new DataNode(JSON.Parse("{\"id\":\"utility\"}"), null);
        // An inline style is registered under node id, underscore and field name: id utility with
        // main gives utility_main.
        Style lInline = Style.CreateStyle(JSON.Parse("{\"ref\":\"trackCircuit\",\"x\":1}"), lNode, "main");
        Assert.Same(lInline, Style.GetStyle("utility_main"));
        // The inline style reaches the referenced color through GetColor, yet returns 0 for line
        // count and null for font.
        Assert.False(lInline.InfoExist("track_mainColor"));
        Assert.Equal(new Color(0.5f, 0.1f, 0.6f), lInline.GetColor("track_mainColor"));
        Assert.Equal(0, lInline.GetInteger("track_lineCount"));
        Assert.Null(lInline.GetString("font"));
        // An inline style that only names a ref returns that style, and a key the node lacks
        // returns the default style.
        Assert.Same(Style.GetStyle("lakePoint"), Style.CreateStyle(JSON.Parse("{\"ref\":\"lakePoint\"}"), lNode, "world"));
        Assert.Same(Style.GetStyle("default"), Style.CreateStyle(lNode.JSONNode["itemStyle"], lNode, "item"));
    }

    [Fact]
    public void J31_ApplyStylesTheFirstTextTheFirstChildImageAndTheBackground()
    {
        Scene();
        var lRoot = new GameObject("Root");
        RawImage lBg = lRoot.AddComponent<RawImage>();
        RawImage lPic = Child<RawImage>(lRoot, "Pic");
        Text lText = Child<Text>(lRoot, "Label");
        lText.text = "météo";
        // Apply reaches the first Text, the first child image and the root background.
        Style.GetStyle("popup_title").Apply(lRoot);
        // The style uppercases the text and sets size, alignment, white color and the Arial font
        // from Resources/Fonts.
        Assert.Equal(("MÉTÉO", 34, TextAnchor.MiddleCenter, Color.white), (lText.text, lText.fontSize, lText.alignment, lText.color));
        Assert.Equal("Fonts/Arial", lText.font.name);
        Assert.Equal(cOrange, lPic.color);
        // The root background ends fully transparent.
        Assert.Equal(0f, lBg.color.a);

        Text lOther = new GameObject("T").AddComponent<Text>();
        // With false, the popup's font size is applied but no font is assigned.
        Style.GetStyle("popup").ApplyOnText(lOther, false);
        Assert.Equal((26, (Font)null), (lOther.fontSize, lOther.font));

        TextMeshProUGUI lTmp = new GameObject("Tmp").AddComponent<TextMeshProUGUI>();
        Style.GetStyle("popup_title").ApplyOnText(lTmp);
        // On TextMeshPro the upper case comes from the font style, not from rewriting the text.
        Assert.Equal((34f, TextAlignmentOptions.Center, FontStyles.UpperCase), (lTmp.fontSize, lTmp.alignment, lTmp.fontStyle));
    }

    [Fact]
    public void J31_ApplyOnImgKeepsAMissingSpriteAndHidesAMaskInsteadOfClearingIt()
    {
        Scene();
        Image lImg = new GameObject("I").AddComponent<Image>();
        lImg.sprite = MediaManager.GetInstance().GetSprite("media/play.png");
        // The color changes, and the sprite the style lacks stays in place.
        Style.GetStyle("popup_title").ApplyOnImg(lImg);
        Assert.Equal((cOrange, "media/play.png"), (lImg.color, lImg.sprite.name));

        Image lMasked = new GameObject("M").AddComponent<Image>();
        Mask lMask = lMasked.gameObject.AddComponent<Mask>();
        // On an image with a Mask, the graphic is hidden through showMaskGraphic and the color
        // becomes white.
        Style.GetStyle("trackRando").ApplyOnImg(lMasked);
        Assert.Equal((Color.white, false), (lMasked.color, lMask.showMaskGraphic));
    }

    [Fact]
    public void J31_ApplyOnMatTakesTheLanguageImageFirst()
    {
        StringWriter lLog = Scene();
        Material lMat = new Material(Shader.Find("Standard")), lNone = null;
        try
        {
            foreach (var (lLanguage, lTexture) in new[] { ("en", "media/here_en.png"), ("fr", "media/here.png") })
            {
                // The current language is global, so the finally block resets it and later tests
                // start without one.
                LanguageManager.CurrentLanguage = lLanguage;
                // en takes the language-specific texture, while fr takes the plain one.
                Style.ApplyOnMat(Style.GetStyle("YouAreHere"), ref lMat);
                Assert.Equal(lTexture, lMat.mainTexture.name);
            }
        }
        finally { LanguageManager.CurrentLanguage = null; }
        // A style without a texture clears the material's texture and logs. A null material only
        // logs.
        Style.ApplyOnMat(Style.GetStyle("trackRando"), ref lMat);
        Style.ApplyOnMat(Style.GetStyle("YouAreHere"), ref lNone);
        Assert.Null(lMat.mainTexture);
        Assert.Contains("Unable to Put Texture on material", lLog.ToString());
        Assert.Contains("No Material to set texture on.", lLog.ToString());
    }

    [Fact]
    public void J31_ApplyDefaultDressesTheDifficultyViewOnce()
    {
        StringWriter lLog = Scene();
        // Cleared so that ApplyDefault finds no prefabs dressed yet.
        Style.AllPrefabs.Clear();
        // The first call dresses the DifficultyBloc prefab without logging. A second call logs an
        // error.
        Style.ApplyDefault();
        Assert.Equal("media/notation.png", Resources.Load<GameObject>("DifficultyBloc").transform.Find("Items").GetComponent<Image>().sprite.name);
        Assert.Equal("", lLog.ToString());
        Style.ApplyDefault();
        Assert.Contains("[Error] Unable to Apply Default", lLog.ToString());
    }

    [Fact]
    public void J32_QuadTreeOnTheOrigin()
    {
        // Root key 0, depth 3, bounds 8×4×8 at the origin. Each child appends a digit from 0 to 3
        // to its parent's key.
        var lTree = new QuadTree(new Bounds(Vector3.zero, new Vector3(8, 4, 8)), 3);
        Assert.Equal(new[] { "00", "01", "02", "03" }, lTree.GetChildren("0"));
        Assert.Equal(("013", 3, true, false), (lTree.GetChild("01", 3), lTree.GetLevel("013"), lTree.IsLeaf("013"), lTree.IsLeaf("01")));
        // Child 03 covers the +x, −z quarter: center (2,0,−2), 4 wide in x and z, and keeping the
        // full height of 4.
        Assert.Equal((new Vector3(2, 0, -2), new Vector3(4, 4, 4)), (lTree.GetAABB("03").center, lTree.GetAABB("03").size));
        // Node 00 spans x −4 to 0 and z 0 to 4, so the point (10,0,1) is 10 away in x only, which
        // gives 100.
        Assert.Equal(100f, lTree.SqrDistance("00", new Vector3(10, 0, 1)));
        // A point inside the root box is at distance 0.
        Assert.Equal(0f, lTree.SqrDistance("0", new Vector3(3, 1, -3)));
    }

    [Fact]
    public void J32_QuadTreeOffTheOriginAndItsDistanceCache()
    {
        // The same tree centered at (10,2,20), with 1 passed as the extra argument.
        var lTree = new QuadTree(new Bounds(new Vector3(10, 2, 20), new Vector3(8, 4, 8)), 3, 1);
        Assert.Equal((new Vector3(10, 2, 20), new Vector3(8, 4, 8)), (lTree.GetAABB("0").center, lTree.GetAABB("0").size));
        Assert.Equal(new Vector3(8, 2, 22), lTree.GetAABB("00").center);
        Assert.Equal((new Vector3(9, 2, 17), new Vector3(2, 4, 2)), (lTree.GetAABB("013").center, lTree.GetAABB("013").size));
        // Node 00 spans x 6 to 10, so (2,2,22) is 4 away, which gives 16.
        Assert.Equal(16f, lTree.SqrDistance_deprec("00", new Vector3(2, 2, 22)));
        // A second query on 00 returns 16 again even though this point is 6 away: the last answer
        // is reused.
        Assert.Equal(16f, lTree.SqrDistance_deprec("00", new Vector3(0, 2, 22)));
        // A query on another node replaces the stored answer, so the next query on 00 is computed
        // again: (6−4)² = 4.
        lTree.SqrDistance_deprec("01", Vector3.zero);
        Assert.Equal(4f, lTree.SqrDistance_deprec("00", new Vector3(4, 2, 22)));
    }

    static string Curve(float pDetail, params float[] pXY)
    {
        // Pairs consecutive floats into points: 0,0,2,2,4,0 gives (0,0), (2,2) and (4,0).
        var lControls = Enumerable.Range(0, pXY.Length / 2).Select(i => new Vector2(pXY[2 * i], pXY[2 * i + 1])).ToList();
        return string.Join(" ", BezierCurve2.getCurvePoints(lControls, pDetail).Select(p => p.x + "," + p.y));
    }

    [Fact]
    public void J33_BezierJoinsTheMidpointsOfAPolyline()
    {
        // Output starts at the midpoint of the first segment. With five points, the first three
        // midpoints (1,1), (3,1) and (5,1) appear in order.
        Assert.Equal("1,1 2.25,1.25", Curve(0.5f, 0, 0, 2, 2, 4, 0));
        Assert.Equal("1,1 3,1 5,1 6.25,1.25", Curve(0.5f, 0, 0, 2, 2, 4, 0, 6, 2, 8, 0));
    }

    [Fact]
    public void J33_BezierDetailOutOfRangeOrTooFewPoints()
    {
        StringWriter lLog = Scene();
        // Detail 0.1 on three points yields 10 points.
        Assert.Equal(10, BezierCurve2.getCurvePoints(new List<Vector2> { Vector2.zero, Vector2.one, new Vector2(2, 0) }, 0.1f).Count);
        // Two points, or a detail of 0, give no points and log nothing.
        Assert.Equal("", Curve(0.5f, 0, 0, 2, 2));
        Assert.Equal("", Curve(0, 0, 0, 2, 2, 4, 0));
        Assert.Equal("", lLog.ToString());
        // Negative detail and detail above 1 each log the detail error. Detail 1.5 still yields
        // the first midpoint.
        Assert.Equal("", Curve(-0.5f, 0, 0, 2, 2, 4, 0));
        Assert.Equal("1,1", Curve(1.5f, 0, 0, 2, 2, 4, 0));
        Assert.Equal(2, lLog.ToString().Split("[Error] la valeur de «detail»").Length - 1);
    }

    [Fact]
    public void J34_SeasonIsSetWhenAFlagIsShared()
    {
        // IsSet holds when the two values share a flag, and 0 shares none.
        Assert.True(SeasonEnum.SUMMER.IsSet(SeasonEnum.SUMMER));
        Assert.True((SeasonEnum.SUMMER | SeasonEnum.WINTER).IsSet(SeasonEnum.WINTER));
        Assert.False(SeasonEnum.SUMMER.IsSet(SeasonEnum.WINTER));
        Assert.False((SeasonEnum.SUMMER | SeasonEnum.WINTER).IsSet(0));
    }

    [Fact]
    public void J35_ProfileSliderShowsLabelsAndHoldsItsValueOnlyWhileTouched()
    {
        // The screens come before pressing Demarrer, after a slide without touch, after a slide
        // while held down, and after release.
        string lOut = PlayerSession.Run("press Home/Start\n" + cHike + "screen\npress Demarrer\nslide Slider 0.5\nwait 1\nscreen\ndown Slider\nslide Slider 0.5\nwait 1\nscreen\nup Slider\nwait 1\nscreen\n");
        string[] lScreens = lOut.Split("> screen");
        Assert.DoesNotContain("Slider slider", lScreens[1]);
        // Before the profile starts, no slider value is shown.
        Assert.Contains("Altitude text=\"817m\"", lScreens[1]);
        Assert.DoesNotContain("Slider slider=0.50", lScreens[2]);
        // While held down, the value 0.50 stays, and the altitude and distance labels follow it.
        Assert.Contains("Slider slider=0.50", lScreens[3]);
        Assert.Contains("Altitude text=\"620m\"", lScreens[3]);
        Assert.Contains("Distance text=\"0.8 Km\"", lScreens[3]);
        // After release, the value no longer reads 0.50.
        Assert.DoesNotContain("Slider slider=0.50", lScreens[4]);
    }

    [Fact]
    public void J35_RotationLoaderStepsThirtyDegreesEveryTenthOfASecond()
    {
        Scene();
        // Frames are stepped by hand, and a rotation step is detected as a change of at least one
        // degree.
        Transform lSpin = new GameObject("Spin").AddComponent<RotationLoader>().transform;
        float lLast = 0, lAngle = 0;
        for (int i = 0; i < 30; i++)
        {
            EngineLoop.RunFrame();
            float lZ = lSpin.localEulerAngles.z;
            if (Mathf.Abs(lZ - lAngle) < 1) continue;
            // Each step lowers z by 30 modulo 360, so 0 becomes 330. It comes at least 0.0999 s
            // and at most one frame beyond 0.1 s after the previous step.
            Assert.Equal((lAngle + 330) % 360, lZ, 2);
            Assert.InRange(Time.time - lLast, 0.0999f, 0.1f + EngineLoop.FrameTime);
            (lLast, lAngle) = (Time.time, lZ);
        }
        // The last step must come after 0.8 s, so several steps occurred over the 30 frames.
        Assert.True(lLast > 0.8f);
    }

    [Fact]
    public void J35_SimSpeedSliderFadesOnPointerOnlyWhileInteractable()
    {
        Scene();
        var lGo = new GameObject("Speed");
        Image lBack = Child<Image>(lGo, "Background");
        Image lHandle = Child<Image>(lGo, "Handle");
        Child<Image>(lGo, "Text");
        GameObject lMask = Child<Image>(lGo, "Mask").gameObject;
        lGo.AddComponent<Slider>().targetGraphic = lHandle;
        SimSpeedSlider lSpeed = lGo.AddComponent<SimSpeedSlider>();
        // Reads the background alpha, the handle alpha, whether the slider is interactable and
        // whether the mask is active.
        string State() => lBack.color.a + " " + lHandle.color.a + " " + lSpeed.slider.interactable + " " + lMask.activeSelf;
        // While hidden, a pointer press changes nothing.
        lSpeed.Hide(0.5f);
        lSpeed.OnPointerDown(null);
        Assert.Equal("0 0 False False", State());
        // Show sets both alphas to 0.3. A press raises them to 1, and a release drops them back to
        // 0.3.
        lSpeed.Show(0.3f, 0.5f);
        Assert.Equal("0.3 0.3 True True", State());
        lSpeed.OnPointerDown(null);
        Assert.Equal("1 1 True True", State());
        lSpeed.OnPointerUp(null);
        Assert.Equal("0.3 0.3 True True", State());
    }
}
