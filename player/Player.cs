// The console player: does the Unity player's part for the kiosk. It creates the boot object with
// TemplateSelector (what the first scene holds), runs frames, and reads commands one a line from
// standard input or from a file:
//   press <path> | down <path> | up <path> | slide <path> <value> | tap <x> <y> | key <KeyCode>
//   wait <seconds> | screen | world | quit
// Options: --assets <folder> (the streaming assets, default the repo's Assets/StreamingAssets),
// --resources <folder> (default Assets/Resources beside it), then an optional file of commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Player drives the program without a window: Run reads the options, Boot creates the boot object,
/// Execute turns each command into events, input and frames, and Screen and World print what came
/// of it.
/// </summary>
public class Player
{
    /// <summary>Game time that runs after each action, so that its animations end.</summary>
    const float cSettleSeconds = 1f;

    /// <summary>
    /// Every echo, error line and report goes here, and Boot also gives it to EngineLoop.Output.
    /// </summary>
    readonly TextWriter mOut;

    public static int Main(string[] args)
    {
        // Run prints a failed command as a "!" line and then goes on, so its result here is 0
        // unless an exception escapes the boot or the option reading.
        return Run(args, Console.In, Console.Out);
    }

    /// <summary>Boots the program and runs the commands; what the tests call in-process.</summary>
    public static int Run(string[] args, TextReader input, TextWriter output)
    {
        string lAssets = null, lResources = null, lFile = null;
        for (int i = 0; i < args.Length; i++)
        {
            // args[++i] takes the next argument as the folder and skips it in the loop, so a
            // folder name is never taken for the command file.
            if (args[i] == "--assets") lAssets = args[++i];
            else if (args[i] == "--resources") lResources = args[++i];
            else lFile = args[i];
        }
        // With no --assets, FindAssets searches for the folder and throws if none is found; both
        // paths are made absolute against the current directory.
        lAssets = Path.GetFullPath(lAssets ?? FindAssets());
        // For example, /repo/Assets/StreamingAssets gives
        // /repo/Assets/StreamingAssets/../Resources, which GetFullPath turns into
        // /repo/Assets/Resources.
        lResources = Path.GetFullPath(lResources ?? Path.Combine(lAssets, "..", "Resources"));
        var lPlayer = new Player(output);
        lPlayer.Boot(lAssets, lResources);
        // When a command file is given, the input reader is not read at all.
        TextReader lCommands = lFile != null ? new StreamReader(lFile) : input;
        string lLine;
        while ((lLine = lCommands.ReadLine()) != null)
        {
            lLine = lLine.Trim();
            // Lines that are empty or start with # once trimmed are skipped and are not echoed.
            if (lLine.Length == 0 || lLine.StartsWith("#")) continue;
            // Each command is echoed with "> " before it runs, so every result follows its own
            // command; quit is echoed too, then ends the loop.
            output.WriteLine("> " + lLine);
            if (lLine == "quit") break;
            try { lPlayer.Execute(lLine); }
            catch (Exception ex) { output.WriteLine("! " + ex.Message); }
        }
        output.Flush();
        return 0;
    }

    static string FindAssets()
    {
        // The search starts from the current directory and then from the program's folder, walking
        // up to the root from each; the first Assets/StreamingAssets found is used.
        foreach (string lStart in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (var d = new DirectoryInfo(lStart); d != null; d = d.Parent)
            {
                string lPath = Path.Combine(d.FullName, "Assets", "StreamingAssets");
                if (Directory.Exists(lPath)) return lPath;
            }
        throw new DirectoryNotFoundException("No Assets/StreamingAssets found; give --assets <folder>");
    }

    Player(TextWriter output) { mOut = output; }

    void Boot(string pAssets, string pResources)
    {
        EngineLoop.Reset();
        Resources.Reset();
        EngineLoop.Output = mOut;
        // The paths are set before the boot object exists, because ConfigurationManager reads
        // config.json from Application.streamingAssetsPath.
        Application.streamingAssetsPath = pAssets;
        Resources.RootPath = pResources;
        new GameObject("Boot").AddComponent<TemplateSelector>();
        // Two seconds of game time pass before the first command, so start-up runs first.
        EngineLoop.RunSeconds(2f);
    }

    void Execute(string pLine)
    {
        // Runs of spaces count as one separator; lArgs[0] is the command word.
        string[] lArgs = pLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (lArgs[0])
        {
            // A press settles for a second so its animations end, while down and up run only one
            // frame, so a held press can be timed with wait.
            case "press": Send<IPointerClickHandler>(Rest(pLine), (h, e) => h.OnPointerClick(e)); Settle(); break;
            case "down": Send<IPointerDownHandler>(Rest(pLine), (h, e) => h.OnPointerDown(e)); EngineLoop.RunFrame(); break;
            case "up": Send<IPointerUpHandler>(Rest(pLine), (h, e) => h.OnPointerUp(e)); EngineLoop.RunFrame(); break;
            case "slide":
                // The path is every word between "slide" and the last word, joined with single
                // spaces, so it may hold spaces: "slide Menu/Volume Bar 0.5" sets "Menu/Volume
                // Bar" to 0.5.
                Find(string.Join(" ", lArgs.Skip(1).Take(lArgs.Length - 2))).GetComponent<Slider>().value = Float(lArgs[lArgs.Length - 1]);
                EngineLoop.RunFrame();
                break;
            case "tap":
                // A tap holds the mouse button for one frame and releases it on the next, so code
                // that checks for the button going up (BaseApplication.Update) sees the release.
                var lPoint = new Vector2(Float(lArgs[1]), Float(lArgs[2]));
                Input.SetMouse(lPoint, true);
                EngineLoop.RunFrame();
                Input.SetMouse(lPoint, false);
                EngineLoop.RunFrame();
                Settle();
                break;
            case "key":
                // Enum.Parse is case-sensitive and throws on an unknown key name; the loop in Run
                // prints that error as a "!" line.
                var lKey = (KeyCode)Enum.Parse(typeof(KeyCode), lArgs[1]);
                Input.SetKey(lKey, true);
                EngineLoop.RunFrame();
                Input.SetKey(lKey, false);
                EngineLoop.RunFrame();
                break;
            case "wait": EngineLoop.RunSeconds(Float(lArgs[1])); break;
            case "screen": mOut.Write(Screen()); break;
            case "world": mOut.Write(World()); break;
            default: throw new ArgumentException("Unknown command " + lArgs[0]);
        }
    }

    /// <summary>
    /// Returns everything after the first space, trimmed: "press A B" gives "A B".
    /// </summary>
    static string Rest(string pLine) { return pLine.Substring(pLine.IndexOf(' ') + 1).Trim(); }
    /// <summary>
    /// Parsing uses the invariant culture, so "0.5" reads the same whatever the machine's locale.
    /// </summary>
    static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
    static void Settle() { EngineLoop.RunSeconds(cSettleSeconds); }

    /// <summary>An active object by its path from the scene root ("(Clone)" left out, "[n]" for the
    /// n-th of active siblings of the same name), or by the end of that path.</summary>
    static GameObject Find(string pPath)
    {
        // Each active transform is tried twice, once with its [n] indices and once without, as the
        // whole path or as its tail after a slash; for Canvas/List/Item[1]/Label, "Label",
        // "Item/Label" and "Item[1]/Label" all match, but "bel" does not.
        foreach (var lRoot in EngineLoop.Roots())
            foreach (var lGo in lRoot.GetComponentsInChildren<Transform>())
                foreach (string lFull in new[] { PathOf(lGo), Regex.Replace(PathOf(lGo), @"\[\d+\]", "") })
                    if (lFull == pPath || lFull.EndsWith("/" + pPath)) return lGo.gameObject;
        throw new ArgumentException("No active object " + pPath);
    }

    static string PathOf(Transform t) { return t.parent == null ? NameOf(t) : PathOf(t.parent) + "/" + NameOf(t); }

    static string NameOf(Transform t)
    {
        string lName = t.name.Replace("(Clone)", "");
        if (t.parent == null) return lName;
        // Only active siblings whose raw name, "(Clone)" included, equals this one are counted:
        // three active "Item(Clone)" children become Item[0], Item[1] and Item[2], and a lone one
        // gets no index.
        var lSame = t.parent.Cast<Transform>().Where(c => c.gameObject.activeSelf && c.name == t.name).ToList();
        return lSame.Count > 1 ? lName + "[" + lSame.IndexOf(t) + "]" : lName;
    }

    static void Send<T>(string pPath, Action<T, PointerEventData> pSend) where T : class
    {
        GameObject lGo = Find(pPath);
        // The search starts at the object itself and goes up through its parents, so pressing a
        // label inside a button reaches the button's handler.
        T lHandler = lGo.GetComponentInParent<T>();
        if (lHandler == null) throw new ArgumentException(pPath + " takes no " + typeof(T).Name);
        var lData = new PointerEventData(EventSystem.current);
        // The event carries the target's world position when it has a RectTransform, and zero
        // otherwise.
        lData.position = lGo.GetComponent<RectTransform>() is RectTransform rt ? rt.position : Vector3.zero;
        // Every T component on the handler's object gets the event; the cast goes through object
        // because T is only known to be a class.
        foreach (T lEach in ((Component)(object)lHandler).GetComponents<T>()) pSend(lEach, lData);
    }

    /// <summary>The active UI objects with their texts, sprites, colours and toggles.</summary>
    static string Screen()
    {
        var lText = new StringBuilder();
        foreach (var lRoot in EngineLoop.Roots())
            if (lRoot.activeInHierarchy && lRoot.GetComponentInChildren<Canvas>() != null) Describe(lRoot.transform, 0, lText);
        return lText.ToString();
    }

    static void Describe(Transform t, int pDepth, StringBuilder pText)
    {
        // An inactive object is skipped together with all of its children.
        if (!t.gameObject.activeInHierarchy) return;
        var lLine = new StringBuilder(new string(' ', pDepth * 2) + NameOf(t));
        // Each recognised component adds its part of the line in component order, so an object
        // with both an Image and a Button shows both parts.
        foreach (var c in t.GetComponents<Component>())
        {
            switch (c)
            {
                case Text x: lLine.Append(" text=\"" + x.text + "\" color=" + Colour(x.color)); break;
                case TextMeshProUGUI x: lLine.Append(" text=\"" + x.text + "\" color=" + Colour(x.color)); break;
                case Image x: lLine.Append(" image=" + (x.sprite != null ? x.sprite.name : "none") + " color=" + Colour(x.color)); break;
                case RawImage x: lLine.Append(" raw=" + (x.texture != null ? x.texture.name : "none")); break;
                case Toggle x: lLine.Append(" toggle=" + (x.isOn ? "on" : "off")); break;
                case Slider x: lLine.Append(" slider=" + x.value.ToString("0.00", CultureInfo.InvariantCulture)); break;
                case Button x: lLine.Append(" [button]"); break;
                // The chart's points are listed as pairs, such as " curve (0 1.5) (2 3)".
                case Kalkin.ShaderChart x: lLine.Append(" curve" + string.Concat(x.m_Positions.Select(p => string.Format(CultureInfo.InvariantCulture, " ({0:0.##} {1:0.##})", p.x, p.y)))); break;
            }
        }
        pText.AppendLine(lLine.ToString());
        foreach (Transform lChild in t) Describe(lChild, pDepth + 1, pText);
    }

    static string Colour(Color c)
    {
        // "0.##" drops trailing zeros, so opaque white prints as (1,1,1,1).
        return string.Format(CultureInfo.InvariantCulture, "({0:0.##},{1:0.##},{2:0.##},{3:0.##})", c.r, c.g, c.b, c.a);
    }

    /// <summary>The camera, the shown map objects with their mode (a track's parts below it: name,
    /// place, colour, line, scale), the "you are here" marker (its foot, turn and height on screen), the
    /// walker.</summary>
    static string World()
    {
        var lText = new StringBuilder();
        BaseApplication lApp = BaseApplication.GetInstance();
        // There is no camera manager until BaseApplication.Start has created it.
        if (lApp == null || lApp.CameraMgr == null) return "no world\n";
        CameraManager lCam = lApp.CameraMgr;
        lText.AppendLine("camera " + V(lCam.GetPos()) + " rotation " + V(lCam.GetRot().eulerAngles) + " mode " + lCam.Mode + " rect " + lCam.GetCamera().rect);
        lText.AppendLine("terrain mode " + lApp.WorldMng.Mode);
        foreach (MapObject lObject in lApp.Disp3D.GetShownObjects())
        {
            // z is the depth in front of the camera, so a value of zero or less prints "behind"
            // instead of a screen point.
            Vector3 lScreen = lCam.WorldToScreenPoint(lObject.GetBounds().center);
            lText.AppendLine("shown " + lObject.Data.Url + " " + lObject.GetType().Name + " mode " + lObject.Mode
                             + (lApp.Disp3D.GetGroup(lObject) != null ? " group " + lApp.Disp3D.GetGroup(lObject) : "")
                             + " at " + V(lObject.GetBounds().center) + " screen " + (lScreen.z > 0 ? V((Vector2)lScreen) : "behind"));
            // Every transform under a Track, the Track's own included, gets a part line.
            if (lObject is Track)
                foreach (Transform t in lObject.gameObject.GetComponentsInChildren<Transform>())
                    lText.AppendLine("  part " + t.name.Replace("(Clone)", "") + " at " + V(t.position) + " screen " + V((Vector2)lCam.WorldToScreenPoint(t.position))
                                     + (t.GetComponent<Renderer>() is Renderer r ? " color " + Colour(r.material.color) + (r.material.mainTexture != null ? " texture " + r.material.mainTexture.name : "") : "")
                                     + (t.GetComponent<MeshFilter>() is MeshFilter m && m.sharedMesh != null ? " mesh " + m.sharedMesh.vertices.Length : "")
                                     + (t.GetComponent<LineRenderer>() is LineRenderer l ? " line " + l.positionCount : "") + " scale " + V(t.lossyScale));
        }
        if (BaseApplication.GetModule(out YouAreHerePOI lHere) && lHere.transform.childCount > 0)
        {
            Transform lMark = lHere.transform.GetChild(0);
            // The foot and the top lie half a local unit below and above the marker's first child;
            // height is their distance on screen in pixels, so a foot at (500 300) and a top at
            // (500 380) give 80.
            Vector3 lFoot = lMark.TransformPoint(Vector3.down / 2), lFootScreen = lCam.WorldToScreenPoint(lFoot);
            lText.AppendLine("here " + V(lFoot) + " rotation " + V(lHere.transform.eulerAngles) + " screen " + V((Vector2)lFootScreen)
                             + " height " + (lCam.WorldToScreenPoint(lMark.TransformPoint(Vector3.up / 2)) - lFootScreen).magnitude.ToString("0", CultureInfo.InvariantCulture));
        }
        // A walker line is printed only when a SimulationModule has been set up and has a walker.
        if (BaseApplication.GetModule(out SimulationModule lSimulation) && lSimulation.walker != null)
            lText.AppendLine("walker " + V(lSimulation.walker.position) + " screen " + V((Vector2)lCam.WorldToScreenPoint(lSimulation.walker.position)));
        return lText.ToString();
    }

    /// <summary>
    /// One decimal place in the invariant culture: (12.345, 0) prints as "(12.3 0)".
    /// </summary>
    static string V(Vector2 v) { return string.Format(CultureInfo.InvariantCulture, "({0:0.#} {1:0.#})", v.x, v.y); }
    static string V(Vector3 v) { return string.Format(CultureInfo.InvariantCulture, "({0:0.#} {1:0.#} {2:0.#})", v.x, v.y, v.z); }
}
