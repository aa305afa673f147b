using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>J18, J20, J22 to J30: the map, the camera and the modules, driven from the player.</summary>
public class WorldTests
{
    const string Rando = "press Home/Start\npress TabButton[1]\npress IconMenuItem\n";
    const string TourLac = Rando + "press RandoMenuItem[0]\n";
    const string Url = "/ete/pratiquer/rando/tour-lac";

    /// <summary>The numbers in the first "(...)" after pKey on the lines of pOut starting with pLine.</summary>
    static float[][] All(string pOut, string pLine, string pKey = " at ")
    {
        return pOut.Split('\n').Where(l => l.StartsWith(pLine)).Select(l => Regex.Match(l.Substring(l.IndexOf(pKey) + pKey.Length), @"\(([^)]*)\)")
            .Groups[1].Value.Split(' ').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray()).ToArray();
    }

    static float[] At(string pOut, string pLine, string pKey = " at ") { return All(pOut, pLine, pKey).Last(); }

    static string Tap(float[] p, float dy = 0) { return string.Format(CultureInfo.InvariantCulture, "tap {0} {1}\n", p[0], p[1] + dy); }

    /// <summary>The output of each "world" of a run, in order.</summary>
    static string[] Worlds(string pOut) { return Regex.Split(pOut, "> world\n").Skip(1).Select(s => s.Split("\n> ")[0]).ToArray(); }

    static void Near(float[] a, float[] b, float d = 0.2f)
    {
        Assert.True(a.Zip(b, (x, y) => Math.Abs(x - y) <= d).All(x => x), string.Join(" ", a) + " vs " + string.Join(" ", b));
    }

    static string Stats(string pAssets)
    {
        return string.Concat(Directory.GetFiles(Path.Combine(pAssets, "../../Stats"), "stats_" + DateTime.Now.ToString("yyyyMMdd") + ".txt").Select(File.ReadAllText));
    }

    [Fact]
    public void J18_TapOnAMarkerOpensItsPage()
    {
        float[] lMarker = At(PlayerSession.Run("press Home/Start\nworld\n"), "shown /ete/decouvrir/lacs/lac-bleu", " screen ");
        string lOut = PlayerSession.Run("press Home/Start\n" + Tap(lMarker) + "world\nscreen\n");
        Assert.Contains("shown /ete/decouvrir/lacs/lac-bleu Point mode 1", lOut);
        Assert.Contains("ItemName text=\"Lac Bleu\"", lOut);
    }

    [Fact]
    public void J18_TrackZoneMenuAndSimulationTaps()
    {
        string lPractice = "press Home/Start\npress TabButton[1]\n";
        float[] lFlag = All(PlayerSession.Run(lPractice + "world\n"), "  part Flag", " screen ")[4];
        string lOut = PlayerSession.Run(lPractice + Tap(lFlag) + "world\n" + lPractice + Tap(lFlag, -120) + "world\n");
        Assert.Contains("shown " + Url + " Track mode 1", Worlds(lOut)[0]);
        Assert.Contains("shown /ete/decouvrir/secteurs/sud Zone mode 1", Worlds(lOut)[1]);
        // Bare ground opens the nearest zone; nothing over the menu or while a walk plays.
        Assert.Contains("shown /ete/decouvrir/secteurs/sud Zone", Worlds(PlayerSession.Run("tap 1500 500\nworld\n"))[0]);
        Assert.DoesNotContain("shown", Worlds(PlayerSession.Run("tap 450 300\nworld\n"))[0]);
        lOut = PlayerSession.Run(TourLac + "press Demarrer\nwait 1\ntap 1500 500\nworld\n");
        Assert.DoesNotContain("secteurs", Worlds(lOut)[0]);
        Assert.Contains("shown " + Url + " Track mode 2", lOut);
    }

    [Fact]
    public void J20_CameraFramesTheOpenedObjectAndHomeCentresOnYouAreHere()
    {
        string[] lWorlds = Worlds(PlayerSession.Run(Rando + "world\npress RandoMenuItem[0]\nworld\npress HomeButton\nwait 3\nworld\n"));
        Assert.NotEqual(At(lWorlds[0], "camera", "camera "), At(lWorlds[1], "camera", "camera "));
        Assert.All(All(lWorlds[1], "  part Flag", " screen "), p => Assert.True(p[0] > 500 && p[0] < 1920 && p[1] > 0 && p[1] < 1080));
        Near(At(lWorlds[1], "shown " + Url, " screen ").Take(1).ToArray(), new[] { 1209.6f }, 1);
        Near(At(lWorlds[2], "here", " screen "), new[] { 1209.6f, 540f }, 1);
    }

    [Fact]
    public void J22_SimulationStartsPausesResumesSpeedsUpSlidesAndStops()
    {
        string lAssets = PlayerSession.CopyAssets();
        string lOut = PlayerSession.Run(TourLac + "world\npress Demarrer\nworld\nwait 1\nworld\nwait 1\nscreen\nworld\npress Pause\nworld\nwait 1\nworld\nscreen\n"
            + "press SpeedButton\nscreen\npress SpeedButton\npress SpeedButton\npress SpeedButton\nscreen\npress SpeedButton\nscreen\n"
            + "down Slider\nslide Slider 0.7\nup Slider\nworld\nscreen\npress Reprendre\nwait 1\nworld\npress Arreter\nworld\nscreen\n", lAssets);
        string[] w = Worlds(lOut);
        string[] s = Regex.Split(lOut, "> screen\n").Skip(1).ToArray();
        Assert.Contains("mode Basic", w[1]);
        Assert.Contains("mode FollowTarget", w[2]);
        // Following in the simulation's viewport: the walker moves on, near the middle of the view.
        Assert.Contains("rect (x:0.35, y:0.30, width:0.50, height:0.50)", w[2]);
        Assert.NotEqual(At(w[2], "walker", "walker "), At(w[3], "walker", "walker "));
        Near(At(w[3], "walker", " screen "), new[] { 1152f, 594f }, 40);
        Assert.Contains("Pause", s[0]);
        // Paused: the camera turns around the walker, which stays.
        Assert.Contains("mode RotateAround", w[5]);
        Assert.Equal(At(w[4], "walker", "walker "), At(w[5], "walker", "walker "));
        Assert.NotEqual(At(w[4], "camera", "rotation "), At(w[5], "camera", "rotation "));
        Assert.Contains("Reprendre", s[1]);
        Assert.Contains("Text text=\"x 2\"", s[2]);
        Assert.Contains("Text text=\"x 16\"", s[3]);
        Assert.Contains("Text text=\"x 1\"", s[4]);
        // The slider moves the walker and its labels.
        Assert.NotEqual(At(w[5], "walker", "walker "), At(w[6], "walker", "walker "));
        Assert.Contains("slider=0.70", s[5]);
        Assert.Contains("Altitude text=\"594m\"", s[5]);
        Assert.Contains("Distance text=\"1.1 Km\"", s[5]);
        Assert.Contains("mode FollowTarget", w[7]);
        // Stopped: back to the view saved at the start, the walker gone.
        Assert.Equal(At(w[0], "camera", "camera "), At(w[8], "camera", "camera "));
        Assert.Equal(At(w[0], "camera", " rotation "), At(w[8], "camera", " rotation "));
        Assert.DoesNotContain("walker", w[8]);
        Assert.Contains("rect (x:0.26, y:0.00, width:0.74, height:1.00)", w[8]);
        Assert.Contains("Demarrer", s[6]);
        Assert.Contains(";tour-lac;R1;" + Url + ";simulation;Tour du lac", Stats(lAssets));
    }

    [Fact]
    public void J22_DraggingTheSliderWhilePlayingKeepsTheCameraBehindTheWalker()
    {
        string lWorld = Worlds(PlayerSession.Run(TourLac + "press Demarrer\nwait 2\ndown Slider\nslide Slider 0.7\nwait 2\nworld\n"))[0];
        float[] lCamera = At(lWorld, "camera", "camera "), lWalker = At(lWorld, "walker", "walker ");
        Assert.True(Math.Sqrt(lCamera.Zip(lWalker, (a, b) => (a - b) * (a - b)).Sum()) < 50, lWorld);
    }

    [Fact]
    public void J22_WalkStopsAtTheEndOrWhenThePageCloses()
    {
        string lOut = PlayerSession.Run(TourLac + "world\npress Demarrer\nwait 1\npress SpeedButton\npress SpeedButton\npress SpeedButton\npress SpeedButton\nwait 2\nworld\nscreen\n"
                                        + "press Demarrer\nwait 2\npress HomeButton\nwait 3\nworld\nscreen\n");
        string[] w = Worlds(lOut);
        string[] s = Regex.Split(lOut, "> screen\n");
        Assert.Equal(At(w[0], "camera", "camera "), At(w[1], "camera", "camera "));
        Assert.DoesNotContain("walker", w[1]);
        Assert.Contains("Demarrer", s[1]);
        Assert.DoesNotContain("walker", w[2]);
        Assert.DoesNotContain("ProfilElevation", s[2]);
    }

    [Fact]
    public void J23_ProfileComesFromTheTerrainUnderTheTrack()
    {
        // The whole terrain raised by 1000 m raises the curve's axis and the altitude label as much.
        string lAssets = PlayerSession.CopyAssets("terrain/terrain.json", s => s.Substring(0, s.IndexOf("altitudes"))
            + Regex.Replace(s.Substring(s.IndexOf("altitudes")), @"\d+(\.\d+)?", m => (double.Parse(m.Value, CultureInfo.InvariantCulture) + 1000).ToString(CultureInfo.InvariantCulture)));
        string lOut = PlayerSession.Run(TourLac + "screen\n", lAssets);
        Assert.Contains("ShaderChart curve (0 0.74) (0.23 0.5) (0.46 0.34) (0.67 0.29) (1 0.88)", lOut);
        Assert.Equal(new[] { "0 km", "0.3 km", "0.5 km", "0.8 km", "1 km", "1.3 km", "1.5 km", "1450 m", "1575 m", "1700 m", "1825 m", "1950 m" },
                     Regex.Matches(lOut, "ChartCaption.* text=\"([^\"]*)\"").Select(m => m.Groups[1].Value));
        Assert.Contains("Altitude text=\"1817m\"", lOut);
        // A flat route at a multiple of 50 m still gets an axis range around it.
        lAssets = PlayerSession.CopyAssets("terrain/terrain.json", s => s.Substring(0, s.IndexOf("altitudes")) + Regex.Replace(s.Substring(s.IndexOf("altitudes")), @"\d+(\.\d+)?", "1000"));
        lOut = PlayerSession.Run(TourLac + "screen\n", lAssets);
        Assert.Contains("ShaderChart curve (0 0.5) (0.23 0.5) (0.48 0.5) (0.71 0.5) (1 0.5)", lOut);
        Assert.Contains("ChartCaption[11] text=\"1050 m\"", lOut);
    }

    [Fact]
    public void J24_TracksAreBuiltFromTheirStyles()
    {
        string lOut = PlayerSession.Run("press Home/Start\npress TabButton[1]\nworld\npress IconMenuItem\npress RandoMenuItem[0]\nworld\n"
                                        + "press HomeButton\npress SeasonToggle\npress Home/Start\nworld\nwait 1\nworld\n");
        string[] w = Worlds(lOut);
        // A line of one mesh (5 points, 3 vertices each), flags at both ends 1 above the ground
        // and every 15 units between them, the selector; the line fades when selected.
        Assert.Matches("part " + Url + " .* color \\(0.8,0.3,0.1,1\\) mesh 15", w[0]);
        Assert.Contains("color (0.8,0.3,0.1,0.3) mesh 15", w[1]);
        float[][] lFlags = All(w[0], "  part Flag").Take(11).ToArray();
        Assert.Equal(11, lFlags.Length);
        Near(lFlags[0], new[] { 7.7f, 82.8f, 11.1f });
        Near(lFlags[1], new[] { 85.1f, 90.1f, 55.6f });
        Assert.Contains("  part Selector", w[0]);
        // Two cables, pylons at both ends, three moving chairs; a road and an "A41" sign.
        Assert.Equal(2, Regex.Matches(w[2], "part Line(Left|Right) .* line 2").Count);
        Assert.Equal(2, Regex.Matches(w[2], "part Pylon").Count);
        Assert.Equal(3, Regex.Matches(w[2], "part Chair").Count);
        Assert.NotEqual(All(w[2], "  part Chair")[0], All(w[3], "  part Chair")[0]);
        // The road is stretched along its segment; the sign takes the style of its number.
        Assert.Contains(" scale (1 0.1 96.8)", w[2].Split("  part Road")[1].Split('\n')[0]);
        Assert.Matches("part Autoroute .* texture media/a41.png", w[2]);
    }

    [Fact]
    public void J24_PlacementAtPointsAndOutAndBack()
    {
        // Out and back: the middle flags at a third and two thirds of the doubled way meet.
        string lWorld = PlayerSession.Run("press Home/Start\npress TabButton[1]\nworld\n");
        string[] lCircuit = lWorld.Substring(lWorld.IndexOf("shown /ete/pratiquer/rando/circuit-cols ")).Split('\n').Where(l => l.StartsWith("  part Flag")).ToArray();
        Assert.Equal(8, lCircuit.Length);
        Assert.Equal(lCircuit[2], lCircuit[3]);
        Assert.Equal(lCircuit[6], lCircuit[7]);
        // At points: a flag on each inner point of the track, half a unit above it.
        string lAssets = PlayerSession.CopyAssets("config/styles.json", s => s.Replace("\"track_middleObject_placement\": \"regular\"", "\"track_middleObject_placement\": \"points\""));
        string lTrack = Worlds(PlayerSession.Run("press Home/Start\npress TabButton[1]\nworld\n", lAssets))[0].Split("shown /ete/pratiquer/rando/circuit-cols ")[0];
        Assert.Equal(5, Regex.Matches(lTrack, "part Flag").Count);
    }

    [Fact]
    public void J24_AMissingDecorationIsSkippedAndASpeedOverrideStaysWithItsStyle()
    {
        string lAssets = PlayerSession.CopyAssets("config/styles.json", s => s.Replace("\"track_startObject\": \"Flag\",", "\"track_startObject\": \"Flag\", \"track_startObject_ab_name\": \"absent\",")
            .Replace("\"selector\": false,", "\"selector\": false, \"track_moveableObject\": \"Chair\", \"track_moveableObject_overrideSpeed\": 0,"));
        string lOut = PlayerSession.Run("press Home/Start\npress TabButton[1]\nworld\npress HomeButton\npress SeasonToggle\npress Home/Start\nworld\nwait 1\nworld\n", lAssets);
        string[] w = Worlds(lOut);
        Assert.DoesNotContain("[Exception]", lOut);
        // The hike keeps its line, its end and middle flags, without the start flag.
        Assert.Matches("part " + Url + " .* mesh 15", w[0]);
        Assert.Equal(10, Regex.Matches(w[0].Split("shown /ete/pratiquer/rando/circuit-cols ")[0], "part Flag").Count);
        // The circuit's chairs take the speed 0 of its style; the chairlift's, built later from the
        // same view, still move.
        Assert.Contains("  part Chair", w[0]);
        Assert.NotEqual(All(w[1], "  part Chair")[0], All(w[2], "  part Chair")[0]);
    }

    [Fact]
    public void J24_TracksTrackBuilderRefusesHaveNoLineAndTheOthersStart()
    {
        string lAssets = PlayerSession.CopyAssets("data/fr.json", d => d.Replace("[[45.901,6.101],[45.903,6.104],[45.906,6.105],[45.908,6.108],[45.905,6.111]]", "[[45.901,6.101]]")
                                                                         .Replace(",[[45.907,6.11],[45.9085,6.106]]]", ",[[45.907,6.11]]]"));
        string lOut = PlayerSession.Run("screen\npress Home/Start\npress TabButton[1]\nworld\n", lAssets);
        Assert.Contains("[Error] Issue with  track : Tour du lac", lOut);
        Assert.DoesNotContain("[Exception]", lOut);
        Assert.Contains("Home image=", lOut);
        string lWorld = Worlds(lOut)[0];
        Assert.Matches("shown " + Url + " Track mode 0 .*\n  part " + Url + " at .*\\)\n", lWorld);
        Assert.Single(Regex.Matches(lWorld, "part /ete/pratiquer/rando/circuit-cols .* mesh"));
        Assert.Contains("shown /ete/pratiquer/rando/circuit-cols/col-nord Point", lWorld);
    }

    [Fact]
    public void J25_SelectorRunsAlongTheTrackAndStartsAgain()
    {
        string lOut = PlayerSession.Run("press Home/Start\npress TabButton[1]\n" + string.Concat(Enumerable.Repeat("world\nwait 1\n", 11)));
        float[][] lAt = Worlds(lOut).Select(w => At(w, "  part Selector")).ToArray();
        float[][] lTrail = Worlds(lOut).Select(w => At(w, "  part Trail")).ToArray();
        Assert.Equal(lAt.Select(p => p[0]), lTrail.Select(p => p[0]));
        // Only the track whose style asks for one ("selector": true) has it, not the circuit.
        Assert.Single(Regex.Matches(Worlds(lOut)[0], "part Selector"));
        // Along the track to its last point (half a unit above the end flag's foot), then back at the start.
        for (int i = 1; i < 7; i++) Assert.True(lAt[i][0] > lAt[i - 1][0]);
        Near(lAt[7], new[] { 85.1f, 89.6f, 55.6f });
        Assert.True(lAt[9][0] < 20);
        // The trail: the track's colour, lighter and half transparent.
        Assert.Matches("part Trail .* color \\(1.1,0.6,0.4,0.5\\)", lOut);
    }

    /// <summary>Runs the player from a folder of its own: the POV module keeps pov/pov.txt beside the current folder.</summary>
    static string RunIn(string pFolder, string pCommands)
    {
        string lCurrent = Directory.GetCurrentDirectory();
        Directory.CreateDirectory(Path.Combine(pFolder, "cwd"));
        Directory.SetCurrentDirectory(Path.Combine(pFolder, "cwd"));
        try { return PlayerSession.Run(pCommands); }
        finally { Directory.SetCurrentDirectory(lCurrent); }
    }

    [Fact]
    public void J26_SavedViewpointIsUsedErasedAndSaved()
    {
        string lFolder = Path.Combine(Path.GetTempPath(), "kiosk-pov-" + Guid.NewGuid().ToString("N"));
        string lFile = Path.Combine(lFolder, "pov", "pov.txt");
        Directory.CreateDirectory(Path.GetDirectoryName(lFile));
        // A viewpoint saved for another yaw stays through every erase and save at this one.
        File.WriteAllText(lFile, Url + " 10 200 30 0\n/ete 1 2 3 90");
        string lOut = RunIn(lFolder, TourLac + "world\nkey Delete\npress HomeButton\nwait 3\n" + TourLac + "world\n");
        string[] w = Worlds(lOut);
        Assert.Equal(new[] { 10f, 200f, 30f }, At(w[0], "camera", "camera "));
        Assert.Equal("/ete 1 2 3 90", File.ReadAllText(lFile));
        float[] lFramed = At(w[1], "camera", "camera ");
        Assert.NotEqual(new[] { 10f, 200f, 30f }, lFramed);
        Assert.DoesNotContain("[Exception]", RunIn(lFolder, TourLac + "key Delete\nkey Space\n"));
        Assert.Contains("/ete 1 2 3 90", File.ReadAllLines(lFile));
        string[] lSaved = File.ReadAllLines(lFile).Single(l => l.StartsWith(Url)).Split(' ');
        Assert.Equal(Url, lSaved[0]);
        Near(lSaved.Skip(1).Take(3).Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray(), lFramed);
        Assert.Equal("0", lSaved[4]);
    }

    [Fact]
    public void J26_ViewpointFileReadUpToItsFirstBadLine()
    {
        string lFolder = Path.Combine(Path.GetTempPath(), "kiosk-pov-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(lFolder, "pov"));
        // A line of four fields is for the yaw 0; reading stops at a bad line.
        File.WriteAllText(Path.Combine(lFolder, "pov", "pov.txt"), Url + " 10 200 30\nbad line\n/ete/pratiquer/rando/circuit-cols 20 300 40 0\n");
        string lOut = RunIn(lFolder, TourLac + "world\npress HomeButton\nwait 3\n" + Rando + "press RandoMenuItem[1]\nworld\n");
        Assert.Contains("[Error] The input string 'line' was not in a correct format.", lOut);
        Assert.Equal(new[] { 10f, 200f, 30f }, At(Worlds(lOut)[0], "camera", "camera "));
        Assert.NotEqual(new[] { 20f, 300f, 40f }, At(Worlds(lOut)[1], "camera", "camera "));
    }

    [Fact]
    public void J27_StatisticsLinesOfTheDay()
    {
        string lAssets = PlayerSession.CopyAssets();
        PlayerSession.Run(TourLac + "press DownloadButton\npress Demarrer\nwait 1\n", lAssets);
        string[] lLines = Stats(lAssets).Split('\n', StringSplitOptions.RemoveEmptyEntries);
        Assert.All(lLines, l => Assert.Matches(@"^\d{4}/\d\d/\d\d-\d\d:\d\d:\d\d;", l));
        Assert.Equal(new[] { ";decouvrir;;/ete/decouvrir;consultation;Découvrir", ";pratiquer;;/ete/pratiquer;consultation;Pratiquer",
                             ";rando;;/ete/pratiquer/rando;consultation;Randonnées", ";tour-lac;R1;" + Url + ";mail;Tour du lac",
                             ";tour-lac;R1;" + Url + ";simulation;Tour du lac" }, lLines.Select(l => l.Substring(19)));
    }

    [Fact]
    public void J28_WebcamsButtonShowsThenHidesTheWebcams()
    {
        string lOut = PlayerSession.Run("press Webcams\nworld\nscreen\npress Webcams\nworld\nscreen\n");
        Assert.Equal(2, Regex.Matches(Worlds(lOut)[0], "shown /webcams/cam-.* group webcams").Count);
        Assert.Contains("Webcams image=BackgroundWebcam_on", lOut);
        Assert.DoesNotContain("shown", Worlds(lOut)[1]);
        Assert.Contains("Webcams image=BackgroundWebcam_off", lOut.Substring(lOut.LastIndexOf("> screen")));
        // No button when the webcams page has no children.
        string lAssets = PlayerSession.CopyAssets("data/fr.json", s => s.Substring(0, s.IndexOf("{\"id\":\"webcams\"")) + "{\"id\":\"webcams\",\"name\":\"Webcams\",\"children\":[]}]}");
        Assert.DoesNotContain("Webcams", PlayerSession.Run("screen\n", lAssets));
    }

    [Fact]
    public void J29_MapButtonOpensThenClosesTheMap()
    {
        string lOut = PlayerSession.Run("press MapButton\nscreen\npress MapButton\nscreen\n");
        string[] s = Regex.Split(lOut, "> screen\n");
        Assert.Matches("MapViewer .*\n\\s*Image image=media/map.png", s[1]);
        Assert.DoesNotContain("MapViewer", s[2]);
    }

    [Fact]
    public void J29_WithoutMapStyleNoButtonAndTheSeasonToggleStays()
    {
        // The toggle moves down for the button: a tap at its first place only reaches it without the button.
        Assert.Contains("terrain mode 2", PlayerSession.Run("tap 250 60\nworld\n"));
        string lAssets = PlayerSession.CopyAssets("config/styles.json", s => s.Replace(", \"MapButton\": \"media/map.png\"", ""));
        string lOut = PlayerSession.Run("screen\ntap 250 60\nworld\n", lAssets);
        Assert.DoesNotContain("MapButton", lOut);
        Assert.Contains("terrain mode 3", lOut);
    }

    [Fact]
    public void J30_YouAreHereStandsAtTabCoordFacingTheCameraAtOneSize()
    {
        // At the first point of the tour, the marker's foot is 1 below the start flag (which stands 1 above the ground).
        string lAssets = PlayerSession.CopyAssets("config/config.json", s => s.Replace("[45.905, 6.105]", "[45.901, 6.101]"));
        string[] w = Worlds(PlayerSession.Run("press Home/Start\npress TabButton[1]\nworld\npress IconMenuItem\npress RandoMenuItem[0]\npress Demarrer\nwait 1\npress Pause\nwait 1\nworld\n", lAssets));
        float[] lFlag = All(w[0], "  part Flag")[0];
        Near(At(w[0], "here", "here "), new[] { lFlag[0], lFlag[1] - 1, lFlag[2] });
        foreach (string lWorld in w)
        {
            Assert.Equal(At(lWorld, "camera", " rotation "), At(lWorld, "here", " rotation "));
            Assert.Matches("here .* height 176", lWorld);
        }
        Assert.NotEqual(At(w[0], "camera", "camera "), At(w[1], "camera", "camera "));
    }
}
