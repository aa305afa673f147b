/*
 * Starts full player sessions from command scripts and checks the first home screen, the Empty and
 * unknown map templates, and the navigation log written when a marker is tapped.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>J01 to J03: the program starts from the boot object as its users start it.</summary>
public class StartTests
{
    [Fact]
    public void J01_StartOpensHomeWithItsLabelsInTheFirstLanguage()
    {
        string lOut = PlayerSession.Run("screen\n");
        Assert.Contains("Logo image=media/logo.png", lOut);
        Assert.Contains("Text text=\"Démarrer\"", lOut);
        Assert.Contains("Text text=\"Partenaires\"", lOut);
        Assert.Contains("Ete text=\"Été\"", lOut);
        Assert.DoesNotContain("[Exception]", lOut);
    }

    [Fact]
    public void J02_EmptyTemplateShowsAllDataAndLogsTheTappedMarker()
    {
        // The copied config swaps the template name for Empty, under which the world dump lists 13
        // markers.
        string lAssets = PlayerSession.CopyAssets("config/config.json", s => s.Replace("\"Jalrobex\"", "\"Empty\""));
        string lWorld = PlayerSession.Run("world\n", lAssets);
        Assert.Equal(13, Regex.Matches(lWorld, "^shown ", RegexOptions.Multiline).Count);
        // Reads the lac-bleu marker's screen position from the dump so that a second session can
        // tap exactly there.
        Match lMarker = Regex.Match(lWorld, @"shown /ete/decouvrir/lacs/lac-bleu Point .* screen \(([\d.]+) ([\d.]+)\)");
        string lOut = PlayerSession.Run("tap " + lMarker.Groups[1].Value + " " + lMarker.Groups[2].Value + "\n", lAssets);
        Assert.Contains("Navigate to : /ete/decouvrir/lacs/lac-bleu", lOut);
    }

    [Fact]
    public void J03_UnknownTemplateIsLogged()
    {
        string lAssets = PlayerSession.CopyAssets("config/config.json", s => s.Replace("\"Jalrobex\"", "\"Nope\""));
        string lOut = PlayerSession.Run("screen\n", lAssets);
        Assert.Contains("Fail : template isn't defined in config.json : Nope", lOut);
        // With the template unknown, the output contains no MenuManager.
        Assert.DoesNotContain("MenuManager", lOut);
    }
}
