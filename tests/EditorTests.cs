/*
 * Runs the app end to end through `Session` scripts against a `Backend` and checks the resulting
 * dumps, output and files. Each test opens the editor on a new project made from the downloaded
 * Sample1 template, or on a project built by `OldProject`. Then it taps, types, drags or pinches,
 * and asserts on the numbered `dump` snapshots with `Session.Dump(i)`. It also reads the project
 * written under `External/Projects`. `Fa.page` is the saved page: "childs"[0] is the Title text
 * item and "childs"[1] is the Pic image.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class EditorTests
    {
        /// <summary>
        /// Path prefixes in the dump's element tree; `Editing` and `Rows` end in "/" so a child
        /// name can be appended directly.
        /// </summary>
        const string Editing = "Root/Editor_/Scene/Editing/Options/", Page = "Root/Editor_/Scene/Page/Sample1",
            Rows = "Root/Menu/Scroll/Content/Projects/Scroll/Content/", Template = "build/Server/Templates/Sample1";

        /// <summary>
        /// Downloads Rose Card (Sample1) from Home's Cards row, taps it in the downloaded row, names the project and
        /// takes Next: the editor is open when it ends.
        /// </summary>
        static string Create(string name, string afterTap = "") =>
            "wait 4; wait 1; tap 532 1100; wait 1; wait 1; tap Root/Download/Dialog/Footer/Cancel; wait 1; wait 1; " +
            $"tap Root/Menu/Scroll/Content/Home/Scroll/Content/PluginRow(Clone)/Item(Clone); {afterTap}" +
            $"tap Root/Create/Dialog/Body/Field/Field_~/InputCanvas/InputField; type {name}; tap Root/Create/Dialog/Footer/Next; wait 1";

        /// <summary>A working folder where Home's content warning (and, unless first, the CopyRight notice) was seen.</summary>
        static Session NewSession(bool first = false)
        {
            // The prefs file is written before `Run`, so the app reads these flags when it starts.
            var session = new Session();
            File.WriteAllText(Path.Combine(session.Folder, "PlayerPrefs.json"), first ? "{\"ContentWarning\":1}" : "{\"ContentWarning\":1,\"CopyRight\":1}");
            return session;
        }

        /// <summary>
        /// Each project is one folder under `External/Projects`; the first test shows a new folder
        /// is named by the Unix seconds of its creation.
        /// </summary>
        static string[] Projects(Session session) => Directory.GetDirectories(Path.Combine(session.External, "Projects"));

        /// <summary>
        /// Reads the page JSON that the editor saves into the project.
        /// </summary>
        static JObject SavedPage(string project) => JObject.Parse(File.ReadAllText(Path.Combine(project, "Page/Ui/Fa.page")));

        /// <summary>
        /// Matching `path + " ["` selects that exact element and not its children (for example
        /// `Page/Title` but not `Page/Title/Frame`); `First` throws if the dump lacks it.
        /// </summary>
        static string Line(string[] dump, string path) => dump.First(l => l.StartsWith(path + " ["));

        /// <summary>An older project made by hand from the template, with the page given (the template's if null).</summary>
        static string OldProject(Session session, JObject page = null)
        {
            var folder = Path.Combine(session.External, "Projects/1600000000");
            // Copies every template file into the project's `Page` folder, keeping its relative
            // path, which is the layout a downloaded project has.
            foreach (var file in Directory.GetFiles(Path.Combine(Session.Root, Template), "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(folder, "Page", Path.GetRelativePath(Path.Combine(Session.Root, Template), file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            // Overwrites only the copied `Fa.page`; the rest of the template is left as copied.
            if (page != null) File.WriteAllText(Path.Combine(folder, "Page/Ui/Fa.page"), page.ToString());
            // Writes the same `info.project` fields the first test asserts for a created project:
            // pages[0] is the template's `info.plugin`, and paths maps the package to "/Page".
            File.WriteAllText(Path.Combine(folder, "info.project"), new JObject { ["name"] = "Old", ["version"] = 1, ["type"] = "PIC",
                ["pages"] = new JArray(JObject.Parse(File.ReadAllText(Path.Combine(folder, "Page/info.plugin")))),
                ["paths"] = new JArray(new JObject { ["package"] = "ir.mirenor.appche2.templates.Sample1", ["path"] = "/Page" }) }.ToString());
            return folder;
        }

        [Fact]
        public void ADownloadedTemplateMakesAProjectThatOpensInTheEditorWithTheCopyRightNotice()
        {
            using var backend = new Backend();
            // Taken before the run, so the new folder's name can be checked to lie between this
            // time and the end of the run.
            var before = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // The "dump; " placed after the row tap makes `Dump(0)` the Create dialog; the
            // trailing dump is the editor.
            var session = NewSession(true).Run(Create("Card", "dump; ") + "; dump", server: backend.Url);
            Assert.Contains(session.Dump(0), l => l.StartsWith("Root/Create/Dialog/Footer/Next ["));
            var project = Assert.Single(Projects(session));
            // The only project folder is named by its creation time in Unix seconds.
            Assert.InRange(long.Parse(Path.GetFileName(project)), before, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            var info = JObject.Parse(File.ReadAllText(Path.Combine(project, "info.project")));
            Assert.Equal("Card", (string)info["name"]);
            Assert.Equal("PIC", (string)info["type"]);
            // `DeepEquals` compares the JSON structure, not the text, so spacing and key order in
            // the files don't matter.
            Assert.True(JToken.DeepEquals(JObject.Parse(File.ReadAllText(Path.Combine(Session.Root, Template, "info.plugin"))), info["pages"][0]));
            Assert.Equal("/Page", (string)info["paths"][0]["path"]);
            Assert.Equal("ir.mirenor.appche2.templates.Sample1", (string)info["paths"][0]["package"]);
            Assert.True(File.Exists(Path.Combine(project, "Page/Dist/ir.mirenor.appche2.templates.Sample1.dll")));
            Assert.True(File.Exists(Path.Combine(project, "Page/Publish/info.publish")));
            Assert.Contains("\ntemplate Sample1 started\n", session.Output);
            var editor = session.Dump();
            Assert.Contains(editor, l => l.StartsWith("Root/CopyRight/Dialog/Footer/Confirm ["));
            // This rect is the page fitted into the editor; the zoom-reset test expects the same
            // rect.
            Assert.Equal(new[] { 80, 142, 560, 996 }, Session.Rect(editor, Page));
            Assert.EndsWith("text=\"Sample۱\"", Line(editor, Page + "/Title/Frame/Text"));
        }

        [Fact]
        public void ProjectsListNewestFirstEditReopensWithoutTheNoticeAndDeleteAsksFirst()
        {
            using var backend = new Backend();
            var session = NewSession(true);
            var old = OldProject(session);
            // Dumps in order: 0 the Projects list, 1 the editor reopened by Edit, 2 the Delete
            // question, 3 after Cancel, 4 after Confirm.
            session.Run(Create("Card") + "; tap Root/CopyRight/Dialog/Footer/Confirm; back; wait 1; dump; " +
                $"tap {Rows}Item(Clone)/Texts/Edit; wait 1; dump; back; wait 1; tap {Rows}Item(Clone)/Texts/Delete; dump; " +
                $"tap Root/Delete/Dialog/Footer/Cancel; dump; tap {Rows}Item(Clone)/Texts/Delete; tap Root/Delete/Dialog/Footer/Confirm; dump", server: backend.Url);
            // Keeps the quoted text after "text=" of each row title, in dump order, which is the
            // list order.
            string[] titles(string[] dump) => dump.Where(l => l.StartsWith(Rows + "Item(Clone)/Texts/Title [")).Select(l => l.Split("text=")[1]).ToArray();
            // The Projects page's first rect value is 0, as it is whenever Projects is the page
            // shown in these tests.
            Assert.Equal(0, Session.Rect(session.Dump(0), "Root/Menu/Scroll/Content/Projects")[0]);
            Assert.Equal(new[] { "\"Card\"", "\"Old\"" }, titles(session.Dump(0)));
            Assert.Contains(session.Dump(1), l => l.StartsWith(Page + "/Title ["));
            // The notice was confirmed during creation, so reopening the project must not show it
            // again.
            Assert.DoesNotContain(session.Dump(1), l => l.StartsWith("Root/CopyRight"));
            Assert.Contains(session.Dump(2), l => l.StartsWith("Root/Delete/Dialog/Footer/Confirm ["));
            Assert.Equal(new[] { "\"Card\"", "\"Old\"" }, titles(session.Dump(3)));
            Assert.Equal(new[] { "\"Old\"" }, titles(session.Dump(4)));
            // Confirm deleted the new project's folder from disk, not only its row.
            Assert.Equal(new[] { old }, Projects(session));
        }

        [Fact]
        public void TappingItemsOpensTheirPanelsWhereTypingFlipsAndTheGalleryChangeThem()
        {
            using var backend = new Backend();
            var gallery = Path.Combine(Session.Root, "build/Server/Pics/Slide.png");
            // Dumps: 0 with the Text panel after typing X, 1 with the Image panel of Pic, 2 after
            // both flips and the gallery pick; the final back saves the page.
            var session = NewSession().Run(Create("Card") + $"; tap {Page}/Title; tap {Editing}Text/Field/Field/Field_~/InputCanvas/InputField; type X; dump; " +
                $"tap {Editing}Text/Close; tap {Page}/Pic; dump; tap {Editing}Image/Flip/Hor; tap {Editing}Image/Flip/Ver; gallery {gallery}; " +
                $"tap {Editing}Image/Pic; wait 0.1; dump; back; wait 1", server: backend.Url);
            var text = session.Dump(0);
            Assert.EndsWith("text=\"Sample۱X\"", Line(text, Page + "/Title/Frame/Text"));
            Assert.EndsWith("input=\"Sample۱X\"", Line(text, Editing + "Text/Field/Field/Field_~/InputCanvas/InputField"));
            Assert.DoesNotContain(text, l => l.StartsWith(Editing + "Image"));
            var flip = Editing + "Image/Flip/";
            // Keeps the paths below `Flip/` that have a further "/", so the arrows are listed and
            // not the Hor and Ver buttons themselves.
            string[] arrows(string[] dump) => dump.Select(l => l.Split(' ')[0]).Where(p => p.StartsWith(flip) && p.Substring(flip.Length).Contains('/')).Select(p => p.Substring(flip.Length)).ToArray();
            Assert.DoesNotContain(session.Dump(1), l => l.StartsWith(Editing + "Text"));
            // Each tap on Hor or Ver swaps its arrow to the opposite side: Top becomes Bottom and
            // Left becomes Right.
            Assert.Equal(new[] { "Ver/Top", "Hor/Left" }, arrows(session.Dump(1)));
            Assert.Equal(new[] { "Ver/Bottom", "Hor/Right" }, arrows(session.Dump(2)));
            Assert.Contains("device: showGallery", session.Output);
            var project = Assert.Single(Projects(session));
            var picture = File.ReadAllBytes(Path.Combine(project, "Page/Res/Pic.png"));
            // A PNG stores width and height as big-endian 32-bit integers at bytes 16 and 20; for
            // example, bytes 00 00 02 D0 give 2<<8 | 208 = 720.
            Assert.Equal(new[] { 720, 400 }, new[] { 16, 20 }.Select(i => picture[i] << 24 | picture[i + 1] << 16 | picture[i + 2] << 8 | picture[i + 3]));
            var saved = SavedPage(project);
            Assert.Equal("Sample۱X", (string)saved["childs"][0]["text"]["text"]);
            // After the gallery pick, the saved sprite's draw type is CROP.
            Assert.Equal("CROP", (string)saved["childs"][1]["sprite"]["draw"]["type"]);
        }

        [Fact]
        public void ADraggedItemIsSavedAtItsPagePositionAndReopensThere()
        {
            // The page is fitted into a 560 wide frame, so 100 screen pixels are 100*720/560 page units.
            using var backend = new Backend();
            // The drag moves the pointer 100 px right and 100 px down from inside Pic. Back saves
            // and leaves the editor, Edit reopens the project, and dump 1 shows the reloaded
            // position.
            var session = NewSession().Run(Create("Card") + $"; dump; drag 360 609 460 709; back; wait 1; tap {Rows}Item(Clone)/Texts/Edit; wait 1; dump", server: backend.Url);
            // Matches page values XL 260, YT 500 and width 200 at the 560/720 scale inside the
            // frame at 80,142: 80 + 260*560/720 ≈ 282, 142 + 500*560/720 ≈ 531, and 200*560/720 ≈
            // 156.
            Assert.Equal(new[] { 282, 531, 156, 156 }, Session.Rect(session.Dump(0), Page + "/Pic"));
            var rect = SavedPage(Assert.Single(Projects(session)))["childs"][1]["rectTransform"];
            // 100*720/560 ≈ 128.571, so XL must be about 388.571; precision 3 allows for float
            // rounding.
            Assert.Equal(260 + 100 * 720 / 560f, (float)rect["horInfo"]["XL"], 3);
            Assert.Equal(500 + 100 * 720 / 560f, (float)rect["verInfo"]["YT"], 3);
            // A move changes position only; WR stays 200.
            Assert.Equal(200f, (float)rect["horInfo"]["WR"]);
            // Reopened 100 px right and down from the first rect, so the saved page units map back
            // to the dragged screen spot.
            Assert.Equal(new[] { 382, 631, 156, 156 }, Session.Rect(session.Dump(1), Page + "/Pic"));
        }

        [Fact]
        public void TreeListsThePageItemsAndATapSelectsOne()
        {
            using var backend = new Backend();
            // Tapping Title first opens its Text panel, so dump 0 can show that panel beside the
            // Tree; the tap in the Tree goes to its first item.
            var session = NewSession().Run(Create("Card") + $"; tap {Page}/Title; tap Root/Editor_/PageLefts; dump; tap Root/Tree/Dialog/Body/Scroll/Content/Item(Clone); dump", server: backend.Url);
            var items = session.Dump(0).Where(l => l.StartsWith("Root/Tree/Dialog/Body/Scroll/Content/Item(Clone)/Title [")).ToArray();
            // Pic is listed before Title, the reverse of their order in "childs".
            Assert.Equal(new[] { "\"Pic\"", "\"Title\"" }, items.Select(l => l.Split("text=")[1]));
            // Both top-level titles start at the same x, so neither is indented.
            Assert.Equal(new[] { 130, 130 }, items.Select(l => Session.Rect(new[] { l }, l.Split(' ')[0])[0]));
            Assert.Contains(session.Dump(0), l => l.StartsWith(Editing + "Text ["));
            // Choosing an item closes the Tree and opens that item's panel: Pic's Image panel
            // replaces Title's Text panel.
            Assert.DoesNotContain(session.Dump(1), l => l.StartsWith("Root/Tree"));
            Assert.Contains(session.Dump(1), l => l.StartsWith(Editing + "Image/Pic/Pic ["));
            Assert.DoesNotContain(session.Dump(1), l => l.StartsWith(Editing + "Text"));
        }

        [Fact]
        public void TreeIndentsItemsInsideAGroupUnderItsArrow()
        {
            // Runs without a server: the project is built on disk by `OldProject`, so no download
            // is needed.
            var session = NewSession();
            var page = JObject.Parse(File.ReadAllText(Path.Combine(Session.Root, Template, "Ui/Fa.page")));
            var title = page["childs"][0];
            // The group takes the title's rect and holds a copy of the title as its only child, so
            // the page keeps the same items with one level of nesting added.
            var group = new JObject { ["type"] = "group", ["base"] = new JObject { ["name"] = "Card", ["enable"] = true, ["opacity"] = 1 },
                ["rectTransform"] = title["rectTransform"].DeepClone(), ["childs"] = new JArray(title.DeepClone()) };
            // `Replace` swaps the node inside `page`, so the page passed to `OldProject` has the
            // group in the title's place.
            title.Replace(group);
            OldProject(session, page);
            // `Run` gets no server URL here.
            session.Run($"wait 4; drag 100 700 700 700; tap {Rows}Item(Clone)/Texts/Edit; wait 1; tap Root/Editor_/PageLefts; dump");
            var item = "Root/Tree/Dialog/Body/Scroll/Content/Item(Clone)/";
            var dump = session.Dump();
            // Element order under the Tree items: Pic has Title and Circle, the group Card has
            // Title and an ArrowPlace with Arrow, and the nested Title has Title and Circle again.
            Assert.Equal(new[] { "Title", "Circle", "Title", "ArrowPlace", "ArrowPlace/Arrow", "Title", "Circle" },
                dump.Where(l => l.StartsWith(item)).Select(l => l.Split(' ')[0].Substring(item.Length)));
            Assert.Equal(new[] { "\"Pic\"", "\"Card\"", "\"Title\"" }, dump.Where(l => l.StartsWith(item + "Title [")).Select(l => l.Split("text=")[1]));
            // The nested title starts 37 px further right than the top-level ones (167 against
            // 130).
            Assert.Equal(new[] { 130, 130, 167 }, dump.Where(l => l.StartsWith(item + "Title [")).Select(l => Session.Rect(new[] { l }, item + "Title")[0]));
        }

        [Fact]
        public void SettingsShowsThePinchedZoomResetsItSavesAndOpensHelpAndPublish()
        {
            using var backend = new Backend();
            const string settings = "Root/Settings/Dialog/";
            // Dumps: 0 Settings after the pinch, 1 Settings after Zoom reset, 2 Help's Gestures
            // dialog, 3 after one back, 4 after Save, 5 after Publish.
            var session = NewSession().Run(Create("Card") + $"; pinch 360 640 100 200; tap Root/Editor_/PageBars; dump; tap {settings}Zoom; " +
                $"tap Root/Editor_/PageBars; dump; tap {settings}Help; dump; back; dump; back; tap {Page}/Title; " +
                $"tap {Editing}Text/Field/Field/Field_~/InputCanvas/InputField; type X; tap Root/Editor_/PageBars; tap {settings}Save; dump; " +
                $"tap Root/Editor_/PageBars; tap {settings}Publish; dump", server: backend.Url);
            Assert.EndsWith("text=\"۱.۶\"", Line(session.Dump(0), settings + "Zoom/Val"));
            // After the reset the page has the same rect as when the editor first opened.
            Assert.Equal(new[] { 80, 142, 560, 996 }, Session.Rect(session.Dump(1), Page));
            Assert.EndsWith("text=\"۰.۸\"", Line(session.Dump(1), settings + "Zoom/Val"));
            Assert.Contains(session.Dump(2), l => l.StartsWith("Root/Gestures/Dialog ["));
            Assert.DoesNotContain(session.Dump(3), l => l.StartsWith("Root/Gestures"));
            // One back closes only the Gestures dialog; Settings stays open until the next back.
            Assert.Contains(session.Dump(3), l => l.StartsWith(settings + "Help ["));
            Assert.DoesNotContain(session.Dump(4), l => l.StartsWith("Root/Settings"));
            // Read after the whole run; the Save from Settings is what wrote the typed X.
            Assert.Equal("Sample۱X", (string)SavedPage(Assert.Single(Projects(session)))["childs"][0]["text"]["text"]);
            Assert.Contains(session.Dump(5), l => l.StartsWith("Root/Publish ["));
            Assert.DoesNotContain(session.Dump(5), l => l.StartsWith("Root/Settings"));
        }

        [Fact]
        public void SettingsExitSavesAndReturnsToProjects()
        {
            using var backend = new Backend();
            // X is typed without any explicit save, so the saved text can only come from Exit.
            var session = NewSession().Run(Create("Card") + $"; tap {Page}/Title; tap {Editing}Text/Field/Field/Field_~/InputCanvas/InputField; " +
                "type X; tap Root/Editor_/PageBars; tap Root/Settings/Dialog/Exit; wait 1; dump", server: backend.Url);
            var menu = session.Dump();
            Assert.DoesNotContain(menu, l => l.StartsWith("Root/Settings") || l.StartsWith("Root/Editor_"));
            Assert.Equal(0, Session.Rect(menu, "Root/Menu/Scroll/Content/Projects")[0]);
            Assert.EndsWith("text=\"Card\"", Line(menu, Rows + "Item(Clone)/Texts/Title"));
            Assert.Equal("Sample۱X", (string)SavedPage(Assert.Single(Projects(session)))["childs"][0]["text"]["text"]);
        }

        [Fact]
        public void BackClosesTheEditorsDialogsThenSavesAndReturnsToProjectsWhereBackQuits()
        {
            using var backend = new Backend();
            // Dumps: 0 after back closes Settings, 1 after back closes the Tree, 2 after back
            // leaves the editor; the last back is given on the Projects page.
            var session = NewSession().Run(Create("Card") + "; tap Root/Editor_/PageBars; back; dump; tap Root/Editor_/PageLefts; back; dump; " +
                "back; wait 1; dump; back", server: backend.Url);
            foreach (var dump in new[] { session.Dump(0), session.Dump(1) })
            {
                Assert.DoesNotContain(dump, l => l.StartsWith("Root/Settings") || l.StartsWith("Root/Tree"));
                Assert.Contains(dump, l => l.StartsWith(Page + "/Title ["));
            }
            var menu = session.Dump(2);
            Assert.DoesNotContain(menu, l => l.StartsWith("Root/Editor_"));
            Assert.Equal(0, Session.Rect(menu, "Root/Menu/Scroll/Content/Projects")[0]);
            Assert.EndsWith("text=\"Card\"", Line(menu, Rows + "Item(Clone)/Texts/Title"));
            // The saved page holds a newline, so the file is written across several lines.
            Assert.Contains('\n', File.ReadAllText(Path.Combine(Assert.Single(Projects(session)), "Page/Ui/Fa.page")));
            // The back on Projects makes the app print "quit" as its last output.
            Assert.EndsWith("\nquit\n", session.Output);
        }
    }
}
