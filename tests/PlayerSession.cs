/*
 * Runs the console player in-process, captures what it prints, and builds private copies of the
 * streaming assets for runs that must change them. Run loads Player.dll into a collectible load
 * context and calls its static Run through reflection with the arguments, a reader over the
 * commands and a writer. It unloads the context afterwards. The context loads project assemblies
 * itself and leaves System and Microsoft ones to the default context.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the console player in-process on a script of commands, in its own load context so that
/// every run starts with fresh statics, and returns what it printed.
/// </summary>
public static class PlayerSession
{
    public static string RepoAssets => Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../Assets/StreamingAssets"));

    public static string Run(string pCommands, string pAssets = null)
    {
        var lContext = new PlayerContext();
        try
        {
            Assembly lPlayer = lContext.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
            var lOutput = new StringWriter();
            // Resources always come from the repository, even when pAssets points at a copy.
            var lArgs = new[] { "--assets", pAssets ?? RepoAssets, "--resources", Path.GetFullPath(Path.Combine(RepoAssets, "../Resources")) };
            lPlayer.GetType("Player").GetMethod("Run").Invoke(null, new object[] { lArgs, new StringReader(pCommands), lOutput });
            return lOutput.ToString();
        }
        finally
        {
            // Unload runs even when the player throws, so each call starts from a new context.
            lContext.Unload();
        }
    }

    /// <summary>
    /// A copy of the shipped streaming assets in a temporary folder, with one file replaced.
    /// </summary>
    public static string CopyAssets(string pFile = null, Func<string, string> pChange = null)
    {
        // Ending the copy in Assets/StreamingAssets keeps relative paths such as ../../Stats
        // inside the temporary folder.
        string lCopy = Path.Combine(Path.GetTempPath(), "kiosk-" + Guid.NewGuid().ToString("N"), "Assets", "StreamingAssets");
        foreach (string lFile in Directory.GetFiles(RepoAssets, "*", SearchOption.AllDirectories))
        {
            string lTarget = Path.Combine(lCopy, Path.GetRelativePath(RepoAssets, lFile));
            Directory.CreateDirectory(Path.GetDirectoryName(lTarget));
            File.Copy(lFile, lTarget);
        }
        if (pFile != null)
        {
            string lPath = Path.Combine(lCopy, pFile);
            File.WriteAllText(lPath, pChange(File.ReadAllText(lPath)));
        }
        return lCopy;
    }

    class PlayerContext : AssemblyLoadContext
    {
        public PlayerContext() : base(isCollectible: true) { }

        protected override Assembly Load(AssemblyName pName)
        {
            string lPath = Path.Combine(AppContext.BaseDirectory, pName.Name + ".dll");
            // Returning null hands the name to the default context; only other assemblies found
            // beside the tests get a fresh copy here.
            return pName.Name != "System.Private.CoreLib" && !pName.Name.StartsWith("System.") && !pName.Name.StartsWith("Microsoft.") && File.Exists(lPath)
                ? LoadFromAssemblyPath(lPath)
                : null;
        }
    }
}
