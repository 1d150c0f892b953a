/*
 * Drives the app through scripted Session runs and checks the log-report dialog, the
 * write-permission dialog and the back key against the dumps, device output and files they
 * produce. Each test passes one script whose commands are joined by "; ", then reads
 * Session.Dump(i) as the i-th dump of that script in order, Output for device calls and External
 * for written files. Tops keeps only lines for Root's direct children: a line passes when it
 * starts with "Root/" and has no further '/' from index 5 on, and its first space-separated word
 * loses "Root/", so "Root/Menu [..." yields "Menu".
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class LogTests
    {
        /// <summary>
        /// Prefixes for the footer buttons of the two dialogs; a button name is appended directly,
        /// as in Log + "Confirm".
        /// </summary>
        const string Log = "Root/Log/Dialog/Footer/", Permission = "Root/Permission/Dialog/Footer/";

        /// <summary>The names of Root's shown children, bottom to top.</summary>
        static string[] Tops(string[] dump) => dump.Where(l => l.StartsWith("Root/") && l.IndexOf('/', 5) < 0).Select(l => l.Split(' ')[0].Substring(5)).ToArray();

        [Fact]
        public void MenuTitleOpensLogAndReportWritesTheDeviceLogAndSharesIt()
        {
            // Dump 0 is taken with the dialog open and before Confirm, so it must show both
            // buttons; the second dump follows the report.
            var session = new Session().Run($"wait 3; tap Root/Menu/Header/Appche; dump; tap {Log}Confirm; dump");
            foreach (var button in new[] { "Cancel", "Confirm" })
                Assert.Contains(session.Dump(0), l => l.StartsWith(Log + button + " ["));
            // Matched as one string, so getLog must come right before shareFile with nothing
            // printed between them.
            Assert.Contains("device: getLog\ndevice: shareFile file://D:/GraphicProjects/NewAppche/External/Log/appche2.txt\n", session.Output);
            var log = File.ReadAllText(Path.Combine(session.External, "Log/appche2.txt"));
            // The report file's content must end with the Log component's path.
            Assert.EndsWith("/StreamingAssets/Unity/Components/Log", log);
            // Confirm leaves the dialog open after sharing.
            Assert.Contains(session.Dump(), l => l.StartsWith(Log + "Confirm ["));
        }

        [Fact]
        public void LogCancelClosesTheDialogWithoutReporting()
        {
            var session = new Session().Run($"wait 3; tap Root/Menu/Header/Appche; tap {Log}Cancel; dump");
            // Cancel removes every line under Root/Log while the Menu header stays.
            Assert.DoesNotContain(session.Dump(), l => l.StartsWith("Root/Log"));
            Assert.Contains(session.Dump(), l => l.StartsWith("Root/Menu/Header/Appche ["));
            Assert.DoesNotContain("device: shareFile", session.Output);
            // Nothing was written, not even the Log folder under External.
            Assert.False(Directory.Exists(Path.Combine(session.External, "Log")));
        }

        [Fact]
        public void PermissionRequestGrantsThenHidesEveryPageAndOpensMenuOnce()
        {
            // Opened over the Splash as HideTimer does on Android; the grant also ends the Splash's timer.
            var session = new Session().Run($"wait 1; page ir.mirenor.appche2.Permission; dump; tap {Permission}Confirm; wait 3; dump");
            Assert.Contains(session.Dump(0), l => l.StartsWith("Root/Splash ["));
            Assert.Contains(session.Dump(0), l => l.StartsWith(Permission + "Confirm ["));
            Assert.Contains("device: requestWritePermission", session.Output);
            // After the grant and the wait, Menu is Root's only shown child: Splash and Permission
            // are both hidden.
            Assert.Equal(new[] { "Menu" }, Tops(session.Dump(1)));
            // Exactly one output line ends with the Menu component path, so the grant and the
            // Splash's timer together open the Menu only once.
            Assert.Single(session.Output.Split('\n'), l => l.EndsWith("/Components/Menu"));
            // The request is made directly, without first asking whether permission is already
            // held.
            Assert.DoesNotContain("device: hasWritePermission", session.Output);
        }

        [Fact]
        public void PermissionCancelQuits()
        {
            var session = new Session().Run($"wait 1; page ir.mirenor.appche2.Permission; tap {Permission}Cancel; dump");
            Assert.Contains("\nquit\n", session.Output);
            // quit comes before the script's dump, so no dump header is ever printed.
            Assert.DoesNotContain("== dump", session.Output);
            Assert.Equal(0, session.ExitCode);
        }

        [Fact]
        public void BackClosesPermissionThenLogAndQuitsOnMenu()
        {
            // Closing the permission dialog leaves the Splash, whose timer goes on to the Menu here.
            var session = new Session().Run("wait 1; page ir.mirenor.appche2.Permission; back; dump; wait 2; tap Root/Menu/Header/Appche; back; dump; back; dump");
            Assert.Contains(session.Dump(0), l => l.StartsWith("Root/Splash ["));
            Assert.DoesNotContain(session.Dump(0), l => l.StartsWith("Root/Permission"));
            // The output shows the Log component was loaded by the tap before the second back.
            Assert.Contains("/Components/Log\n", session.Output);
            Assert.DoesNotContain(session.Dump(1), l => l.StartsWith("Root/Log"));
            Assert.Contains(session.Dump(1), l => l.StartsWith("Root/Menu ["));
            // Only two dump headers: the last back, on the Menu, quits before the third dump runs.
            Assert.Equal(2, session.Output.Split("== dump").Length - 1);
            Assert.Contains("\nquit\n", session.Output);
        }

        [Fact]
        public void BackClosesTheTopDialogOfEveryOtherPage()
        {
            using var backend = new Backend();
            // Shared script fragments: item opens the first plugin row's item on Home, subscribe
            // taps the Publish intro's subscribe button and waits two steps.
            const string item = "tap Root/Menu/Scroll/Content/Home/Scroll/Content/PluginRow(Clone)/Item(Clone)", subscribe = "tap Root/Publish/Dialog/Intro/SubsButton; wait 1; wait 1";
            // Each step opens a dialog on top of Root from where the last one left; back then closes it.
            var steps = new (string open, string top)[] {
                ("wait 3; wait 2", "ContentWarning"), ("tap 532 1100; wait 1; wait 1", "Download"), ("wait 1; wait 1; tap 106 583; wait 1", "MorePlugins"),
                (item, "Create"), ("hold 530 800", "Delete"),
                (item + "; tap Root/Create/Dialog/Body/Field/Field_~/InputCanvas/InputField; type Card; tap Root/Create/Dialog/Footer/Next; wait 1; tap Root/Editor_/PageLefts", "Tree"),
                ("tap Root/Editor_/PageBars; tap Root/Settings/Dialog/Help", "Gestures"), ("", "Settings"),
                ("tap Root/Editor_/PageBars; tap Root/Settings/Dialog/Publish; wait 1; " + subscribe, "Pricing"),
                (subscribe + "; tap Root/Pricing/Dialog/Footer/Cash; wait 1", "Invoice"),
                (subscribe + "; tap Root/Pricing/Dialog/Footer/Cash; wait 1; tap Root/Invoice/Dialog/Button; wait 1; wait 1", "Error"), ("", "Publish") };
            var session = new Session();
            File.WriteAllText(Path.Combine(session.Folder, "PlayerPrefs.json"), "{\"CopyRight\":1}");
            // Each step becomes its opener followed by "dump; back; dump"; an empty opener adds no
            // separator, so the first step reads "wait 3; wait 2; dump; back; dump" and the
            // Settings step is just "dump; back; dump", checking the dialog left under the one
            // just closed.
            session.Run(string.Join("; ", steps.Select(s => s.open + (s.open == "" ? "" : "; ") + "dump; back; dump")), server: backend.Url);
            for (int i = 0; i < steps.Length; i++)
            {
                // Dump 2i is taken after step i opens, so its top child must be the expected
                // dialog; dump 2i+1 follows the back.
                Assert.Equal(steps[i].top, Tops(session.Dump(2 * i)).Last());
                Assert.DoesNotContain(steps[i].top, Tops(session.Dump(2 * i + 1)));
            }
            // After the last back only the two editor pages remain on Root.
            Assert.Equal(new[] { "Editor_", "Editors" }, Tops(session.Dump()));
        }
    }
}
