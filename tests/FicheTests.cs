/*
 * Drives the player through text scripts of presses and screen dumps, then checks each dumped
 * sheet or popup as plain text. Every script begins by pressing Home/Start, and the three
 * constants hold the presses that reach two entries of the rando menu and the hotel. Variant
 * rewrites one node of data/fr.json in a copy of the assets; the node is found by id through the
 * children arrays. This lets a test change or remove single fields and see which blocs hide. Part
 * cuts the output at the echo of a command, found as "> " followed by the command text. Count
 * counts literal occurrences in the cut.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>J12 to J17 and J36: the sheets and popups, opened from the menu as a visitor does.</summary>
public class FicheTests
{
    /// <summary>
    /// There is one command per line, each ending in a newline so that more commands can be
    /// appended; cCircuit differs from cRando only in taking RandoMenuItem[1].
    /// </summary>
    const string cRando = "press Home/Start\npress TabButton[1]\npress IconMenuItem\npress RandoMenuItem[0]\n";
    const string cCircuit = "press Home/Start\npress TabButton[1]\npress IconMenuItem\npress RandoMenuItem[1]\n";
    const string cHotel = "press Home/Start\npress ImageMenuItem\npress OpenCloseListMenu/SimpleMenuItem\n";

    /// <summary>A copy of the assets where the data node pId takes pPatch (a JSON merge patch: null removes).</summary>
    static string Variant(string pId, string pPatch)
    {
        // Hands CopyAssets a function over the text of data/fr.json: the whole tree is parsed, one
        // node is patched in place and the whole tree is written back, so every other node is
        // kept.
        return PlayerSession.CopyAssets("data/fr.json", s =>
        {
            JsonNode lRoot = JsonNode.Parse(s);
            Merge(Find(lRoot, pId), JsonNode.Parse(pPatch).AsObject());
            return lRoot.ToJsonString();
        });
    }

    /// <summary>
    /// Depth first, in document order: a node whose id matches is returned before its children are
    /// searched, and the first match among the children wins. A node without children, or a tree
    /// without the id, gives null.
    /// </summary>
    static JsonObject Find(JsonNode pNode, string pId)
    {
        return (string)pNode["id"] == pId ? pNode.AsObject()
            : pNode["children"]?.AsArray().Select(c => Find(c, pId)).FirstOrDefault(n => n != null);
    }

    /// <summary>
    /// Applies pPatch as a JSON merge patch. A null value removes the key, so "content":null in J15
    /// drops the whole content. An object over an object merges key by key, and anything else
    /// replaces the target's value.
    /// </summary>
    static void Merge(JsonObject pTarget, JsonObject pPatch)
    {
        foreach (var (lKey, lValue) in pPatch.ToList())
        {
            // Arrays are not merged: "images":[...] replaces the whole list. The value is cloned
            // because a System.Text.Json node can have only one parent, and lValue still belongs
            // to pPatch.
            if (lValue == null) pTarget.Remove(lKey);
            else if (lValue is JsonObject o && pTarget[lKey] is JsonObject t) Merge(t, o);
            else pTarget[lKey] = lValue.DeepClone();
        }
    }

    /// <summary>The output between two commands (or to the end).</summary>
    static string Part(string pOut, string pFrom, string pTo = null)
    {
        // The match is a prefix, so "press POIContent" finds "> press POIContent/SimpleMenuItem".
        // The first occurrence wins, so with two screen commands "screen" names the first. A pFrom
        // that is absent gives -1, and Substring then throws.
        int lStart = pOut.IndexOf("> " + pFrom);
        // The end is searched only after the start, and a pTo that never follows gives the rest of
        // the output. Example: Part(out, "screen", "press BackButton") in J12 is the first dump
        // without the back press.
        int lEnd = pTo == null ? -1 : pOut.IndexOf("> " + pTo, lStart + 1);
        return lEnd < 0 ? pOut.Substring(lStart) : pOut.Substring(lStart, lEnd - lStart);
    }

    /// <summary>
    /// Regex.Escape makes pWhat literal, so dots and brackets in it match themselves; matches do
    /// not overlap.
    /// </summary>
    static int Count(string pText, string pWhat) { return Regex.Matches(pText, Regex.Escape(pWhat)).Count; }

    [Fact]
    public void J12_RandoSheetShowsItsBlocsHandsItsTrackAndLeavesOnBack()
    {
        string lOut = PlayerSession.Run(cRando + "screen\npress BackButton\nscreen\n");
        // lOpen holds the sheet's dump; lBack starts at the back press and so holds only the
        // second dump, where the menu is back.
        string lOpen = Part(lOut, "screen", "press BackButton");
        Assert.Contains("FicheRando", lOpen);
        Assert.Contains("Title text=\"Tour du lac\"", lOpen);
        Assert.Contains("Photo raw=media/photo1.png", lOpen);
        Assert.Contains("Banner image=media/balisage_gr.png color=(1,0.85,0,1)", lOpen);
        Assert.Contains("IconText text=\"PR\"", lOpen);
        // The rating shows as filled and empty copies of two images; this data gives two of each.
        Assert.Equal(2, Count(lOpen, "image=media/notation.png"));
        Assert.Equal(2, Count(lOpen, "image=media/notation_off.png"));
        Assert.Contains("Icon image=media/boucle.png", lOpen);
        Assert.Contains("Text text=\"VTT\"", lOpen);
        // The pattern accepts a point or a comma before the 5, so the check does not depend on the
        // decimal separator.
        Assert.Matches("Text text=\"1[.,]5 km\"", lOpen);
        Assert.Contains("Text text=\"2h30\"", lOpen);
        Assert.Contains("Text text=\"296m\"", lOpen);
        Assert.Contains("Text text=\"Une boucle autour du lac.\"", lOpen);
        Assert.Contains("Text text=\"Parking du lac\"", lOpen);
        Assert.Contains("Text text=\"Saint-Jorioz\"", lOpen);
        Assert.Contains("Text text=\"TG-12\"", lOpen);
        Assert.Contains("Text text=\"Famille\"", lOpen);
        Assert.Contains("ProfilElevation", lOpen);
        string lBack = Part(lOut, "press BackButton");
        Assert.DoesNotContain("FicheRando", lBack);
        Assert.DoesNotContain("ProfilElevation", lBack);
        Assert.Contains("RandoMenuItem", lBack);
    }

    [Fact]
    public void J12_RandoBlocsFollowTheContent()
    {
        // Several media, a waymark style, a rating out of max_value, no track for the simulation.
        string lOut = PlayerSession.Run(cRando + "screen\n", Variant("tour-lac", """
            {"content":{"images":["media/photo2.png","media/clip.mp4"],"balisage":{"title":"GR","color":"balisageRouge"},
             "difficulty":{"text":"Moyen","value":3,"max_value":5},"type_trajet":"aller_simple","type_velo":"route",
             "distance":"0","durationStr":null,"duree":"3h","denivele":"120","adresse":"Mairie","city":null,"ref_topoguide":null,"labels":null},
             "functions":{"simulation":false,"mail":null}}
            """));
        // Two media give a counter instead of a single Photo node, and the named colour
        // balisageRouge shows as (0.85,0.1,0.1,1).
        Assert.Contains("Counter text=\"1 / 2\"", lOut);
        Assert.DoesNotContain("Photo", lOut);
        Assert.Contains("Banner image=media/balisage_gr.png color=(0.85,0.1,0.1,1)", lOut);
        // value 3 of max_value 5 gives three filled images and two empty ones.
        Assert.Equal(3, Count(lOut, "image=media/notation.png"));
        Assert.Equal(2, Count(lOut, "image=media/notation_off.png"));
        Assert.Contains("Text text=\"Aller simple\"", lOut);
        Assert.Contains("Text text=\"Cyclo\"", lOut);
        // The patch's distance "0" still leaves the same 1.5 km that J12 shows.
        Assert.Matches("Text text=\"1[.,]5 km\"", lOut);
        Assert.Contains("Text text=\"3h\"", lOut);
        Assert.Contains("Text text=\"120m\"", lOut);
        Assert.Contains("Text text=\"Mairie\"", lOut);
        // Each name absent below follows a null or false in the patch; mail null removes the
        // download button that J36 presses.
        Assert.DoesNotContain("TitleAndTextBloc_City", lOut);
        Assert.DoesNotContain("TitleAndTextBloc_Topo", lOut);
        Assert.DoesNotContain("ImageAndTextGridBloc", lOut);
        Assert.DoesNotContain("ProfilElevation", lOut);
        Assert.DoesNotContain("DownloadButton", lOut);

        // A missing photo and absent blocs are hidden; type_info shows even without type_velo.
        lOut = PlayerSession.Run(cRando + "screen\n", Variant("tour-lac", """
            {"content":{"images":["media/none.png"],"balisage":null,"difficulty":null,"type_trajet":null,"type_velo":null,
             "type_info":"infoVelo","description":null}}
            """));
        // Only the dump after the screen command is checked, so output from the presses before it
        // cannot match.
        string lFiche = Part(lOut, "screen");
        foreach (string lHidden in new[] { "Photo", "ImageViewer", "BalisageBloc", "DifficultyBloc", "TypeTrajet", "DescriptionBloc" })
            Assert.DoesNotContain(lHidden, lFiche);
        Assert.Contains("Icon image=media/cyclo.png color=(0.1,0.6,0.2,1)", lFiche);
        Assert.Contains("Text text=\"Accessible à vélo\"", lFiche);
    }

    [Fact]
    public void J13_CircuitSheetShowsItsBlocsAndItsChildrenOpenTheirPages()
    {
        string lOut = PlayerSession.Run(cCircuit + "screen\npress POIContent/SimpleMenuItem\nscreen\n");
        // The cut stops at the child's press, so lOpen is the circuit sheet alone.
        string lOpen = Part(lOut, "screen", "press POIContent");
        Assert.Contains("Title text=\"Circuit des cols\"", lOpen);
        Assert.Contains("Image raw=media/photo1.png", lOpen);
        Assert.Contains("Counter text=\"1 / 3\"", lOpen);
        Assert.Contains("Banner image=media/balisage_gr.png color=(0.85,0.1,0.1,1)", lOpen);
        // Five rating items; the pattern expects one-digit indices.
        Assert.Equal(5, Regex.Matches(lOpen, @"Item\[\d\] image").Count);
        // No notation_icon in its style: the "Default_Rando" icon that Style.ApplyDefault set.
        Assert.Contains("Item[0] image=media/notation.png", lOpen);
        Assert.Contains("Text text=\"Aller-retour\"", lOpen);
        Assert.Contains("Icon image=media/cyclo.png color=(0.1,0.6,0.2,1)", lOpen);
        Assert.Contains("Text text=\"12,5 km\"", lOpen);
        Assert.Contains("Text text=\"4h\"", lOpen);
        Assert.Contains("Text text=\"640m\"", lOpen);
        Assert.Contains("Text text=\"Place du village\"", lOpen);
        Assert.Contains("Text text=\"Sentier\"", lOpen);
        Assert.Contains("ProfilElevation", lOpen);
        // The dump indents a node's children below it, one per line, so this checks POIContent's
        // first item and its name.
        Assert.Matches("POIContent\n +SimpleMenuItem .*\n +ItemName text=\"Col nord\"", lOpen);
        // The child's page shows its name, and its own dump no longer holds the circuit sheet.
        string lChild = Part(lOut, "press POIContent");
        Assert.Contains("nom text=\"Col nord\"", lChild);
        Assert.DoesNotContain("FicheCircuit", Part(lChild, "screen"));
    }

    [Fact]
    public void J13_CircuitWithoutFiguresTakesTheClimbFromItsTrack()
    {
        string lOut = PlayerSession.Run(cCircuit + "screen\n", Variant("circuit-cols", """
            {"content":{"distance":"0","duree_chaine":null,"durationStr":"9h","denivele":null,"adresse":null,"departure":"Gare",
             "images":["media/photo2.png"],"difficulty":{"text":"Facile","value":1,"max_value":null}},"functions":{"mail":false}}
            """));
        Assert.Contains("Photo raw=media/photo2.png", lOut);
        // With max_value null, four rating items show instead of five.
        Assert.Equal(4, Regex.Matches(lOut, @"Item\[\d\] image").Count);
        // The trailing newline matches a node line that is just Distance, not names that only
        // begin with it.
        Assert.DoesNotContain("Distance\n", lOut);
        Assert.DoesNotContain("Duration", lOut);
        // denivele is null, yet Climb still shows a whole number of metres.
        Assert.Matches("Climb\n +Text text=\"\\d+m\"", lOut);
        Assert.DoesNotContain("TitleAndTextBloc_Departure", lOut);
        Assert.DoesNotContain("DownloadButton", lOut);
    }

    [Fact]
    public void J14_ServiceSheetShowsItsBlocsAndTheQRCodeOfItsOrigin()
    {
        string lOut = PlayerSession.Run(cHotel + "screen\n");
        Assert.Contains("nom text=\"Hôtel du Lac\"", lOut);
        Assert.Contains("type text=\"Hôtel\"", lOut);
        // The service's rating shows as three copies of this image.
        Assert.Equal(3, Count(lOut, "image=FicheServiceBase_notation"));
        Assert.Contains("Counter text=\"1 / 2\"", lOut);
        Assert.Contains("Text text=\"Un hôtel au bord du lac.\"", lOut);
        Assert.Contains("InfosServiceBloc image=none color=(0.2,0.5,0.7,0.95)", lOut);
        foreach (string lText in new[] { "1 rue du Lac", "04 00 00 00 00", "hotel@example.org", "www.example.org", "fr, en", "CB, Chèques",
                                         "Toute l'année", "De 80 à 120 €", "• Wifi", "• Parking", "• Petit-déjeuner", "Qualité Tourisme" })
            Assert.Contains("text=\"" + lText + "\"", lOut);
        Assert.Contains("QR image=QR HOT-42", lOut);
        Assert.Contains("Arrow image=media/qr_arrow.png", lOut);
    }

    [Fact]
    public void J14_ServiceBlocsWithoutContentAreHidden()
    {
        string lOut = PlayerSession.Run(cHotel + "screen\n", Variant("hotel", """
            {"behaviour":{"mainStyle":{"notation_icon":"media/notation.png"}},
             "content":{"type":null,"notation":2,"images":["media/photo2.png"],"address":null,"mails":null,"web":null,"phone":null,
             "languages":null,"payment":null,"prices":"","other_infos":"Animaux admis","equipment":null,"labels":null},
             "functions":{"qrcode":false}}
            """));
        string lFiche = Part(lOut, "screen");
        // notation 2, with the notation_icon the patch puts in the style, gives two copies of that
        // icon.
        Assert.Equal(2, Count(lFiche, "image=media/notation.png"));
        Assert.Contains("Photo raw=media/photo2.png", lFiche);
        Assert.Contains("Text text=\"Animaux admis\"", lFiche);
        // An empty prices string hides the price bloc as a null would, and qrcode false hides the
        // QR companion.
        foreach (string lHidden in new[] { "type text", "InfosServiceBloc", "QRCodeCompanion", "Tarif_", "Equipment_", "ImageAndTextGridBloc" })
            Assert.DoesNotContain(lHidden, lFiche);
    }

    [Fact]
    public void J15_StaticSheetShowsItsHtmlAsTextsAndImages()
    {
        string lOut = PlayerSession.Run("press Home/Start\npress SimpleMenuItem[0]\nscreen\n");
        // The HTML becomes one node per block in source order: repeated p tags get indices, and
        // the image sits between them.
        Assert.Matches("HTMLCreator\n +h1 text=\"Histoire\".*\n +p\\[0\\] text=\"Le village date du XIIe siècle.\".*\n"
                       + " +img raw=media/photo1.png\n +p\\[1\\] text=\"Il compte 800 habitants.\"", lOut);
    }

    [Fact]
    public void J15_HtmlBlocksInlineTagsAndMissingImages()
    {
        string lOut = PlayerSession.Run("press Home/Start\npress SimpleMenuItem[0]\nscreen\n", Variant("histoire", """
            {"content":{"html":"<div><h2>Acc&egrave;s</h2>En <b>bus</b>,<br/>ligne 3<ul><li>Gare</li><li>Port</li></ul><img src=\"media/absent.png\"/><img src=\"/media/photo2.png?v=2\"/><script>x()</script></div>"}}
            """));
        // An image that is not in the assets is logged and left out of the page.
        Assert.Contains("HTMLCreator : image not found : media/absent.png", lOut);
        // The entity decodes to è, inline b keeps only its text, and br becomes a newline. Each li
        // gets a bullet, and the src loses its leading slash and query. Nothing from the script
        // shows before NavigationButtons.
        Assert.Matches("HTMLCreator\n +h2 text=\"Accès\".*\n +p text=\"En bus,\nligne 3\".*\n +li\\[0\\] text=\"• Gare\".*\n"
                       + " +li\\[1\\] text=\"• Port\".*\n +img raw=media/photo2.png\n +NavigationButtons", lOut);

        lOut = PlayerSession.Run("press Home/Start\npress SimpleMenuItem[0]\nscreen\n", Variant("histoire", """{"content":null}"""));
        Assert.Contains("HTMLCreator : no html to show", lOut);
    }

    [Fact]
    public void J16_PopupShowsOverThePageAndItsHiddenButtonClosesIt()
    {
        string lOut = PlayerSession.Run("press Home/Start\npress SimpleMenuItem[1]\nscreen\npress HiddenCloseButton\nscreen\npress SimpleMenuItem[0]\nscreen\n");
        string lOpen = Part(lOut, "screen", "press HiddenCloseButton");
        Assert.Contains("Background image=media/popup_bg.png", lOpen);
        Assert.Contains("Title text=\"MÉTÉO\" color=(1,1,1,1)", lOpen);
        Assert.Contains("Text text=\"Soleil toute la journée.\" color=(0.1,0.1,0.1,1)", lOpen);
        Assert.Contains("Image image=media/photo2.png", lOpen);
        Assert.Contains("ItemName text=\"Histoire\"", lOpen);
        // Once the hidden button closes the popup, the menu under it shows again, and the next
        // press opens Histoire.
        string lClosed = Part(lOut, "press HiddenCloseButton", "press SimpleMenuItem[0]");
        Assert.DoesNotContain("ImageAndTextPopup", lClosed);
        Assert.Contains("ItemName text=\"Météo\"", lClosed);
        Assert.Contains("h1 text=\"Histoire\"", Part(lOut, "press SimpleMenuItem[0]"));
    }

    [Fact]
    public void J16_PopupWithoutStyleOrImage()
    {
        string lOut = PlayerSession.Run("press Home/Start\npress SimpleMenuItem[1]\nscreen\n",
            Variant("meteo", """{"behaviour":{"mainStyle":null},"content":{"images":null}}"""));
        Assert.DoesNotContain("[Exception]", lOut);
        // With mainStyle null the title keeps the data's case, not the styled "MÉTÉO", and the
        // empty image list leaves the image unset without an exception.
        Assert.Contains("Title text=\"Météo\"", lOut);
        Assert.Contains("Image image=none", Part(lOut, "screen"));
    }

    [Fact]
    public void J17_DocumentImageShowsFullScreenAndCloses()
    {
        string lOut = PlayerSession.Run("press Home/Start\npress SimpleMenuItem[2]\nscreen\npress HiddenCloseButton\nscreen\n");
        // The document item opens a full-screen image; after the hidden close press no viewer is
        // left.
        Assert.Contains("Content image=media/plan_201.jpg", Part(lOut, "screen", "press HiddenCloseButton"));
        Assert.DoesNotContain("PDFViewer", Part(lOut, "press HiddenCloseButton"));

        // A pdf path that is not in the assets logs an error naming it and opens no viewer.
        lOut = PlayerSession.Run("press Home/Start\npress SimpleMenuItem[2]\nscreen\n", Variant("plan", """{"content":{"pdf":"media/absent.pdf"}}"""));
        Assert.Contains("[Error] FileNotFoundmedia/absent.pdf", lOut);
        Assert.DoesNotContain("PDFViewer", Part(lOut, "screen"));
    }

    [Fact]
    public void J36_MailSheetOffersItsLinkAndWritesAMailLine()
    {
        // The test uses its own copy of the assets, kept so that the stats written next to it can
        // be read after the run.
        string lAssets = PlayerSession.CopyAssets();
        string lOut = PlayerSession.Run(cRando + "screen\npress DownloadButton\npress HomeButton\nscreen\n", lAssets);
        // The newline and indent show the label Text as the button's child.
        Assert.Contains("DownloadButton image=none color=(0.9,0.45,0.1,1) [button]\n    Text text=\"Recevoir le lien\"", lOut);
        Assert.Contains("DownloadModule : send /ete/pratiquer/rando/tour-lac", lOut);
        Assert.DoesNotContain("DownloadButton", Part(lOut, "press HomeButton"));
        // Every stats_*.txt file in the Stats folder, two levels above the assets copy, is read
        // and joined.
        string lStats = string.Concat(Directory.GetFiles(Path.Combine(lAssets, "../../Stats"), "stats_*.txt").Select(File.ReadAllText));
        // There must be exactly one mail line with the sheet's id, R1, its path and its title.
        Assert.Single(Regex.Matches(lStats, ";tour-lac;R1;/ete/pratiquer/rando/tour-lac;mail;Tour du lac"));
    }
}
