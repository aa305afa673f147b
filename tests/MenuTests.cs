/*
 * Drives the player through scripted command strings and checks the printed screen and world dumps
 * for the home page, tabs, lists, breadcrumbs, inactivity and map markers. Run turns a script into
 * one session and splits its output into one chunk per command, so every test indexes its
 * assertions by command position. Shown and IsHome read those chunks. Some tests first build an
 * edited asset copy with PlayerSession.CopyAssets and pass it to Run, so that one data or config
 * change is tested on its own. A test that expects a logged error calls PlayerSession.Run
 * directly, because Run fails on any error.
 */
using System.Text.RegularExpressions;
using Xunit;

/// <summary>J04 to J11, J19, J21: the home page, tabs, lists, breadcrumbs and what the map shows.</summary>
public class MenuTests
{
    /// <summary>Runs the commands (';' between them); [i] is what the i-th command printed.</summary>
    static string[] Run(string pCommands, string pAssets = null)
    {
        // Commands are split on ';', so no single command in a script can contain one. The
        // appended newline ends the last command.
        string lOut = PlayerSession.Run(pCommands.Replace(";", "\n") + "\n", pAssets);
        // Any logged error or exception fails the test. Scripts that are meant to log one have to
        // go around this helper.
        Assert.DoesNotContain("[Error]", lOut);
        Assert.DoesNotContain("[Exception]", lOut);
        // The output is split at each line that starts with the prompt, so [0] holds what came
        // before the first command. In J04, "press Home/Start;screen" makes s[2] the first screen
        // dump.
        return Regex.Split(lOut, "^> ", RegexOptions.Multiline);
    }

    /// <summary>
    /// Counts the lines of a world dump that start with "shown ".
    /// </summary>
    static int Shown(string pWorld) { return Regex.Matches(pWorld, "^shown ", RegexOptions.Multiline).Count; }

    /// <summary>
    /// A screen dump counts as home when it contains the Home element's image line.
    /// </summary>
    static bool IsHome(string pScreen) { return pScreen.Contains("Home image="); }

    [Fact]
    public void J04_StartOpensTheFirstTabOfTheSeasonAndLanguage()
    {
        // s[2] is the first screen. HomeButton, English, the season toggle and Start then lead to
        // s[7], which must show the toggled season's list in English.
        string[] s = Run("press Home/Start;screen;press HomeButton;press Home/Languages/en;press Home/SeasonToggle;press Home/Start;screen");
        Assert.False(IsHome(s[2]));
        // Start shows the Lacs item, with the Découvrir tab label in white.
        Assert.Contains("ItemName text=\"Lacs\"", s[2]);
        Assert.Contains("Text text=\"Découvrir\" color=(1,1,1,1)", s[2]);
        Assert.Contains("ItemName text=\"Slopes\"", s[7]);
    }

    [Fact]
    public void J05_SeasonToggleSwapsTabsSpritesAndTerrainThenGoesHome()
    {
        // Commands 1 to 3 toggle the season and dump home and the map, 4 to 6 open the tab, and 7
        // to 10 go home and toggle back. s[3], s[6] and s[10] are world dumps.
        string[] s = Run("press Home/SeasonToggle;screen;world;press Home/Start;screen;world;press HomeButton;press Home/SeasonToggle;screen;world");
        Assert.True(IsHome(s[2]));
        Assert.Contains("Image image=media/header_winter.png", s[2]);
        Assert.Contains("Logo image=media/logo_winter.png", s[2]);
        // The terrain mode follows the season: 3 after the first toggle and 2 after toggling back.
        Assert.Contains("terrain mode 3", s[3]);
        Assert.Contains("ItemName text=\"Pistes\"", s[5]);
        Assert.DoesNotContain("Découvrir", s[5]);
        // Only two markers show for this season's tab.
        Assert.Equal(2, Shown(s[6]));
        Assert.True(IsHome(s[9]));
        Assert.Contains("Image image=media/header.png", s[9]);
        Assert.Contains("Logo image=media/logo.png", s[9]);
        Assert.Contains("terrain mode 2", s[10]);
    }

    [Fact]
    public void J06_LanguageButtonsSwitchLabelsTabsAndItems()
    {
        // s[2] is home in English, s[4] the first list in English and s[7] home back in French.
        string[] s = Run("press Home/Languages/en;screen;press Home/Start;screen;press HomeButton;press Home/Languages/fr;screen");
        foreach (string lLabel in new[] { "Start", "Partners", "Summer", "Winter", "Home", "Back", "Discover", "Activities" })
            Assert.Contains("text=\"" + lLabel + "\"", s[2]);
        Assert.DoesNotContain("Démarrer", s[2]);
        Assert.Contains("ItemName text=\"Lakes\"", s[4]);
        Assert.Contains("text=\"Démarrer\"", s[7]);
        Assert.DoesNotContain("Discover", s[7]);
    }

    [Fact]
    public void J07_TabsStickyTabHomeBackAndHeader()
    {
        // s[3] is the second tab and s[6] the first tab after opening an item in the second. s[8]
        // is the second tab again, s[10] and s[12] follow each Back, s[15] follows Header and
        // s[18] follows HomeButton.
        string[] s = Run("press Home/Start;press TabButton[1];screen;press IconMenuItem;press TabButton[0];screen;press TabButton[1];screen;"
                         + "press BackButton;screen;press BackButton;screen;press Home/Start;press Header;screen;press Home/Start;press HomeButton;screen");
        Assert.Contains("ItemName text=\"Randonnées\"", s[3]);
        Assert.Contains("ItemName text=\"Lacs\"", s[6]);
        // Switching tabs shows the first tab's own list, not the submenu opened in the second tab.
        Assert.DoesNotContain("Tour du lac", s[6]);
        // Coming back to the second tab restores the submenu that was open there, together with
        // its title.
        Assert.Contains("ItemName text=\"Tour du lac\"", s[8]);
        Assert.Contains("Title text=\"Randonnées\"", s[8]);
        // One Back returns to the tab's top list, which has no icon breadcrumb. A second Back goes
        // home.
        Assert.Contains("ItemName text=\"Randonnées\"", s[10]);
        Assert.DoesNotContain("IconBreadcrumb", s[10]);
        Assert.True(IsHome(s[12]));
        Assert.True(IsHome(s[15]));
        Assert.True(IsHome(s[18]));
    }

    [Fact]
    public void J08_ListItemsOfEachKindShowTheirDataAndStyles()
    {
        // s[2] is the first list, s[4] a submenu and s[6] the map after pressing a city item. s[9]
        // is the second tab's submenu and s[14] a submenu of the other season.
        string[] s = Run("press Home/Start;screen;press IconMenuItem;screen;press CityMenuItem;world;press TabButton[1];press IconMenuItem;screen;"
                         + "press Header;press Home/SeasonToggle;press Home/Start;press IconMenuItem;screen");
        // Each regex line matches one line of the dump, so the lines must be adjacent: icon, name,
        // arrow and separator. The icon and the arrow share the item's color.
        Assert.Matches(@"IconMenuItem .*\n +Icon image=media/icon_lake.png color=\(0.1,0.4,0.8,1\)\n +ItemName text=""Lacs"".*\n +Image image=media/menu_arrow.png color=\(0.1,0.4,0.8,1\)\n +Separator image=none color=\(0.85,0.85,0.85,1\)", s[2]);
        Assert.Matches(@"ImageMenuItem .*\n +Image image=media/villages.png", s[2]);
        Assert.Matches(@"TitleItem .*\n +Icon image=media/logo.png", s[2]);
        Assert.Matches(@"VideoMenuItem\n +Screen raw=", s[2]);
        Assert.Contains("ItemName text=\"Histoire\"", s[2]);
        Assert.Contains("ItemComplement text=\"Saint-Jorioz\"", s[4]);
        Assert.Matches(@"Background image=media/square.png color=\(0.2,0.6,0.3,1\)\n +ItemName text=""Lac Vert"" color=\(0.2,0.6,0.3,1\)", s[4]);
        // Pressing the city item puts its map point in mode 1.
        Assert.Contains("shown /ete/decouvrir/lacs/lac-bleu Point mode 1", s[6]);
        Assert.Contains("InfoTxt text=\"2h30\"", s[9]);
        Assert.Contains("InfoTxt text=\"1 km\"", s[9]);
        Assert.Matches(@"SkiMenuItem .*\n +Icon image=media/icon_ski.png .*\n +Background image=media/alt_bg.png color=\(0.1,0.2,0.7,1\)\n +ItemName text=""Télésiège du Crêt""", s[14]);
    }

    [Fact]
    public void J09_OpenCloseListShowsStatesAndFiltersTheOpenOnes()
    {
        // s[3] is the list before filtering, s[5] and s[6] come after Toggle is turned on, and
        // s[8] and s[9] after it is turned off.
        string[] s = Run("press Home/Start;press ImageMenuItem;screen;press Toggle;screen;world;press Toggle;screen;world");
        Assert.Contains("Hôtel du Lac", s[3]);
        // (.*\n){3} requires the indicator line exactly three lines below the item's name.
        Assert.Matches(@"ItemName text=""Hôtel du Lac""(.*\n){3} +OpenCloseIndicator image=Open", s[3]);
        Assert.Matches(@"ItemName text=""Musée""(.*\n){3} +OpenCloseIndicator image=Closed", s[3]);
        Assert.Contains("OpenClose image=media/openclose.png color=(1,0,0,1)", s[3]);
        Assert.Contains("toggle=on", s[5]);
        Assert.Contains("Hôtel du Lac", s[5]);
        Assert.DoesNotContain("Musée", s[5]);
        // With the filter on, only the hotel marker stays on the map. Turning the filter off
        // brings back both markers.
        Assert.Equal(1, Shown(s[6]));
        Assert.Contains("shown /ete/decouvrir/villages/hotel", s[6]);
        Assert.Contains("Musée", s[8]);
        Assert.Equal(2, Shown(s[9]));
    }

    [Fact]
    public void J10_BreadcrumbsFollowThePathAndLeadBack()
    {
        // s[5] is a hike opened from the second tab's submenu, s[7] the screen after pressing its
        // icon breadcrumb, and s[10] the first tab's submenu.
        string[] s = Run("press Home/Start;press TabButton[1];press IconMenuItem;press RandoMenuItem[1];screen;press IconBreadcrumb;screen;press TabButton[0];press IconMenuItem;screen");
        Assert.Matches(@"IconBreadcrumb .*\n +Icon image=media/icon_hike.png .*\n +Title text=""Randonnées""", s[5]);
        // The last breadcrumb carries the current item's title and is dumped as a button.
        Assert.Matches(@"SimpleBreadcrumb .*\[button\]\n +Title text=""Circuit des cols""", s[5]);
        Assert.Contains("Title text=\"Randonnées\"", s[7]);
        Assert.Contains("ItemName text=\"Tour du lac\"", s[7]);
        // The icon breadcrumb leads back to the Randonnées list and drops the simple breadcrumb.
        Assert.DoesNotContain("SimpleBreadcrumb", s[7]);
        Assert.Contains("Title text=\"Lacs\"", s[10]);
        // The other tab's breadcrumbs do not carry over.
        Assert.DoesNotContain("Randonnées", s[10]);
    }

    [Fact]
    public void J11_NodeWithoutMenuOpensItsParentListWithItSelected()
    {
        // The city item has no menu of its own. s[4] shows its parent list titled Lac Bleu, and
        // s[5] shows its point in mode 1 while its sibling's point stays in mode 0.
        string[] s = Run("press Home/Start;press IconMenuItem;press CityMenuItem;screen;world;press SquareMenuItem;world;press HomeButton;press Home/Start;press IconMenuItem;world");
        Assert.Contains("ItemName text=\"Lac Bleu\"", s[4]);
        Assert.Contains("ItemName text=\"Lac Vert\"", s[4]);
        Assert.Contains("Title text=\"Lac Bleu\"", s[4]);
        Assert.Contains("lac-bleu Point mode 1", s[5]);
        Assert.Contains("lac-vert Point mode 0", s[5]);
        // Pressing the sibling's square item moves mode 1 to lac-vert.
        Assert.Contains("lac-bleu Point mode 0", s[7]);
        Assert.Contains("lac-vert Point mode 1", s[7]);
        // The closed list put its selection back to normal.
        Assert.Contains("lac-vert Point mode 0", s[11]);
        // From home, where no list is open: a zone with no menu opens its parent's list.
        string lAssets = PlayerSession.CopyAssets("data/fr.json", d => d.Replace("{\"id\":\"sud\",\"name\":\"Secteur sud\",\"behaviour\":{\"main\":\"FicheServiceBase\",", "{\"id\":\"sud\",\"name\":\"Secteur sud\",\"behaviour\":{"));
        // In the copied data the sud sector's behaviour has lost its main entry. A tap on the map
        // from home must then open the sector list, which includes Secteur nord, with the sud zone
        // in mode 1.
        s = Run("tap 1500 500;screen;world", lAssets);
        Assert.Contains("ItemName text=\"Secteur nord\"", s[2]);
        Assert.Contains("secteurs/sud Zone mode 1", s[3]);
    }

    [Fact]
    public void J19_InactivityGoesHomeOnlyAfterATapAndTheTimeout()
    {
        // The copied config shortens the inactivity timeout from 120 to 5 seconds.
        string lAssets = PlayerSession.CopyAssets("config/config.json", c => c.Replace("\"timeout\": 120", "\"timeout\": 5"));
        // After 8 s without a tap, s[3] is still not home. After a tap, s[6] at 2 s is not home
        // but s[8] at 6 s is, and s[9] shows no markers.
        string[] s = Run("press Home/Start;wait 8;screen;tap 1900 1070;wait 2;screen;wait 4;screen;world", lAssets);
        Assert.False(IsHome(s[3]));
        Assert.False(IsHome(s[6]));
        Assert.True(IsHome(s[8]));
        Assert.Equal(0, Shown(s[9]));
    }

    [Fact]
    public void J21_MapShowsTheOpenAndStickyTabsOfTheSeasonOnly()
    {
        // World dumps: s[1] home, s[3] first tab, s[5] second tab, s[7] first tab again, s[9] home
        // and s[12] the other season's tab.
        string[] s = Run("world;press Home/Start;world;press TabButton[1];world;press TabButton[0];world;press HomeButton;world;press Home/SeasonToggle;press Home/Start;world");
        Assert.Equal(0, Shown(s[1]));
        // The first tab shows 6 markers and none under /ete/pratiquer. The second tab shows 3
        // markers and none under /ete/decouvrir.
        Assert.Equal(6, Shown(s[3]));
        Assert.DoesNotContain("/ete/pratiquer", s[3]);
        Assert.Equal(3, Shown(s[5]));
        Assert.DoesNotContain("/ete/decouvrir", s[5]);
        // Returning to the first tab shows 9 markers, its own 6 plus the second tab's 3.
        Assert.Equal(9, Shown(s[7]));
        Assert.Equal(0, Shown(s[9]));
        Assert.Equal(2, Shown(s[12]));
        Assert.DoesNotContain("/ete/", s[12]);
    }

    [Fact]
    public void HomeShowsOnlyTheSeasonsLanguagesAndSpritesThatExist()
    {
        // With the hiver season id renamed, home has no season toggle.
        string[] s = Run("screen", PlayerSession.CopyAssets("data/fr.json", d => d.Replace("\"id\":\"hiver\"", "\"id\":\"winter\"")));
        Assert.DoesNotContain("SeasonToggle", s[1]);
        // With only fr configured, no en language button is listed.
        s = Run("screen", PlayerSession.CopyAssets("config/config.json", c => c.Replace("[\"fr\", \"en\"]", "[\"fr\"]")));
        Assert.Matches("(?m)^ +fr image", s[1]);
        Assert.DoesNotMatch("(?m)^ +en image", s[1]);
        // Every _winter" ending in the copied styles becomes _w". After the toggle, home keeps the
        // plain header and logo, yet the terrain still switches mode.
        s = Run("press Home/SeasonToggle;screen;world", PlayerSession.CopyAssets("config/styles.json", c => c.Replace("_winter\"", "_w\"")));
        Assert.Contains("Image image=media/header.png", s[2]);
        Assert.Contains("Logo image=media/logo.png", s[2]);
        Assert.Contains("terrain mode 3", s[3]);
    }

    [Fact]
    public void ItemsFollowTheirContentKeysStylesAndMissingTemplates()
    {
        // Renames the duration and commune keys, adds a color to the duration item and full icon
        // and fg-color to the item of height 80, and gives the Histoire item an unknown prefab
        // name.
        string lAssets = PlayerSession.CopyAssets("data/fr.json", d => d.Replace("\"durationStr\":\"2h30\"", "\"duree\":\"3h\",\"color\":\"lakeItem\"")
            .Replace("\"commune\":\"Saint-Jorioz\"", "\"ville\":\"X\"").Replace("\"height\":80", "\"height\":80,\"fullicon\":\"True\",\"fg-color\":\"(1, 0, 1)\"")
            .Replace("\"name\":\"Histoire\",\"behaviour\":{\"main\":\"FicheStatique\",\"item\":\"SimpleMenuItem\"", "\"name\":\"Histoire\",\"behaviour\":{\"main\":\"FicheStatique\",\"item\":\"Nope\""));
        // Calls PlayerSession.Run directly because the missing prefab is logged as an error, which
        // Run rejects. s[2], s[4] and s[7] are the three screens.
        string lOut = PlayerSession.Run("press Home/Start\nscreen\npress IconMenuItem\nscreen\npress TabButton[1]\npress IconMenuItem\nscreen\n", lAssets);
        string[] s = Regex.Split(lOut, "^> ", RegexOptions.Multiline);
        Assert.Contains("[Error] No menu item prefab for : /ete/decouvrir/histoire (Nope)", lOut);
        // The item without a prefab is left out, and the rest of the list is still built.
        Assert.DoesNotContain("Histoire", s[2]);
        Assert.Contains("ItemName text=\"Secteurs\"", s[2]);
        // A city stored under the ville key is not shown as a complement.
        Assert.DoesNotContain("ItemComplement", s[4]);
        // The fg-color value (1, 0, 1) becomes the name's color, with alpha 1.
        Assert.Contains("ItemName text=\"Lac Vert\" color=(1,0,1,1)", s[4]);
        // The value under the duree key fills the info text.
        Assert.Matches(@"Background image=media/alt_bg.png color=\(0.1,0.4,0.8,1\)\n +InfoTxt text=""3h""", s[7]);
    }

    [Fact]
    public void OpenCloseFilterHidesItemsOfUnknownState()
    {
        // The open/close data is replaced by a single entry, S1, so every other item's state is
        // unknown.
        string[] s = Run("press Home/Start;press ImageMenuItem;screen;press Toggle;screen;world", PlayerSession.CopyAssets("data/open_close.json", c => "{ \"S1\": true }"));
        // Items of unknown state get no closed indicator and no open/close image, and the filter
        // hides the museum from both list and map.
        Assert.DoesNotContain("image=Closed", s[3]);
        Assert.DoesNotContain("OpenClose image", s[3]);
        Assert.DoesNotContain("Musée", s[5]);
        Assert.DoesNotContain("musee", s[6]);
    }
}
