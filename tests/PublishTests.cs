/*
 * Runs the subscription and export flow from the Publish page against a Backend test server and
 * checks dialogs, rendered output and device calls. Every test goes through Run, which starts a
 * fresh Session with both one-time notices marked seen in PlayerPrefs.json, walks to the Publish
 * page and appends the test's script. Shows and Text read dump lines made of a path, a space, '['
 * and the node's attributes. The checks then follow the dumps by index across the pricing, credit
 * guide, invoice, guarantee and error dialogs, and one test marks an invoice paid through the
 * backend midway, using the pause hook Run passes through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class PublishTests
    {
        /// <summary>
        /// Prefixes of the Publish dialog's intro and footer; child names are appended directly.
        /// </summary>
        const string Intro = "Root/Publish/Dialog/Intro/", Footer = "Root/Publish/Dialog/Footer/";

        /// <summary>
        /// From the start to the Publish page: downloads Rose Card, makes a project of it in the editor and takes
        /// Settings > Publish; then the script given. Home's warning and the CopyRight notice were seen before.
        /// </summary>
        static Session Run(Backend backend, string script, Action onPause = null)
        {
            var session = new Session();
            File.WriteAllText(Path.Combine(session.Folder, "PlayerPrefs.json"), "{\"ContentWarning\":1,\"CopyRight\":1}");
            // The walk cancels the Download dialog, creates a project named Card from the first
            // plugin item and opens Publish from Settings; onPause is handed on to Session.Run
            // with the script.
            return session.Run("wait 4; wait 1; tap 532 1100; wait 1; wait 1; tap Root/Download/Dialog/Footer/Cancel; wait 1; wait 1; " +
                "tap Root/Menu/Scroll/Content/Home/Scroll/Content/PluginRow(Clone)/Item(Clone); " +
                "tap Root/Create/Dialog/Body/Field/Field_~/InputCanvas/InputField; type Card; tap Root/Create/Dialog/Footer/Next; wait 1; " +
                "tap Root/Editor_/PageBars; tap Root/Settings/Dialog/Publish; wait 1; " + script, server: backend.Url, onPause: onPause);
        }

        /// <summary>
        /// Matching the path followed by " [" picks that exact node, not a sibling whose name
        /// merely begins with the same text.
        /// </summary>
        static bool Shows(string[] dump, string path) => dump.Any(l => l.StartsWith(path + " ["));

        /// <summary>
        /// Returns everything after " text=" on the node's line, quotes included, which is why the
        /// assertions compare against quoted strings; First throws when the node is not in the
        /// dump.
        /// </summary>
        static string Text(string[] dump, string path) => dump.First(l => l.StartsWith(path + " [")).Split(" text=")[1];

        [Fact]
        public void NextCapturesThePageWithTheWatermarkAndEachShareButtonReachesTheDevice()
        {
            using var backend = new Backend();
            // Dump 0 comes before Next, dump 1 right after it while the capture is in progress,
            // dump 2 one wait later when the share buttons are up.
            var session = Run(backend, $"dump; tap {Footer}Next; dump; wait 1; dump; " +
                "tap Root/Publish/Dialog/Share/ShareBg; tap Root/Publish/Dialog/Share/TelegramBg; tap Root/Publish/Dialog/Share/InstagramBg");
            // Not subscribed: the intro offers the subscription and the capture carries the watermark.
            Assert.True(Shows(session.Dump(0), Intro + "SubsButton"));
            Assert.Contains("render Camera: CopyRight Pic\n", session.Output);
            Assert.True(Shows(session.Dump(1), "Root/Publish/Dialog/Progress"));
            Assert.False(Shows(session.Dump(2), "Root/Publish/Dialog/Progress"));
            Assert.True(Shows(session.Dump(2), "Root/Publish/Dialog/Share/ShareBg"));
            // A PNG of the page's size (the template's 720x1280).
            var png = File.ReadAllBytes(Path.Combine(session.External, "Export/Pic/Page.png"));
            // A PNG starts with byte 0x89 followed by the ASCII letters P, N, G, so bytes 1 to 3
            // spell PNG.
            Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(png, 1, 3));
            // Bytes 16 to 23 are the IHDR width and height as big-endian 32-bit integers:
            // 2·256+208 = 720 and 5·256 = 1280.
            Assert.Equal(new byte[] { 0, 0, 2, 208, 0, 0, 5, 0 }, png.Skip(16).Take(8));
            var file = "file://D:/GraphicProjects/NewAppche/External/Export/Pic/Page.png";
            // Each share button sends its own device call with the same exported file.
            foreach (var share in new[] { "shareImage", "shareImageTelegram", "shareImageInstagram" })
                Assert.Contains($"device: {share} {file}\n", session.Output);
        }

        [Fact]
        public void ACreditInvoicePaidWhileTheFlowWaitsEndsInGuaranteeThenDaysLeftAndNoWatermark()
        {
            using var backend = new Backend();
            // Filled by the pause callback with the backend's reply to marking invoice 1 paid.
            string paid = null;
            // Dumps in order: 0 Pricing, 1 CreditGuide, 2 Invoice before payment, 3 Guarantee
            // after the pause paid it, 4 the intro once the flow ends, 5 the intro after leaving
            // and reopening Publish.
            var session = Run(backend, $"tap {Intro}SubsButton; wait 1; wait 1; dump; tap Root/Pricing/Dialog/Footer/Credit; wait 1; dump; " +
                "tap Root/CreditGuide/Dialog/Footer/Confirm; wait 1; dump; pause; tap Root/Invoice/Dialog/Button; wait 1; dump; " +
                $"tap Root/Guarantee/Dialog/Footer/Confirm; wait 1; wait 1; dump; tap {Footer}Next; wait 1; " +
                $"tap {Footer}Prev; tap Root/Editor_/PageBars; tap Root/Settings/Dialog/Publish; wait 1; dump",
                () => paid = backend.Post("/Test/MarkPaid.php", new Dictionary<string, string> { ["invoiceId"] = "1" }));
            Assert.Contains("success", paid);
            Assert.Equal("\"۱۵,۰۰۰\"", Text(session.Dump(0), "Root/Pricing/Dialog/Body/List/Designer/Price/Val"));
            Assert.True(Shows(session.Dump(1), "Root/CreditGuide/Dialog/Footer/Confirm"));
            // The invoice total must show the same text as the Designer price picked in dump 0.
            Assert.Equal("\"۱۵,۰۰۰\"", Text(session.Dump(2), "Root/Invoice/Dialog/Bill/Total/Val"));
            // Dump 2 is taken before the pause, so the backend still reports the invoice unpaid.
            Assert.Equal("\"unpaid\"", Text(session.Dump(2), "Root/Invoice/Dialog/Setting/Status/Val"));
            Assert.True(Shows(session.Dump(3), "Root/Guarantee/Dialog/Footer/Confirm"));
            var after = session.Dump(4);
            // With the guarantee confirmed, the SubscribeProcess overlay is gone and the intro no
            // longer offers a subscription.
            Assert.False(Shows(after, "Root/SubscribeProcess"));
            Assert.False(Shows(after, Intro + "SubsButton"));
            Assert.Contains("۳۰", Text(after, Intro + "Details"));
            // Segment 5 of the output begins at the fifth dump header, so it covers the Next tap
            // after paying; its render line carries no watermark name.
            Assert.Contains("render Camera:\n", session.Output.Split("== dump")[5]);
            // Opened again, the intro answers offline from what the online check saved.
            Assert.Contains("۳۰", Text(session.Dump(5), Intro + "Details"));
            Assert.False(Shows(session.Dump(5), Intro + "SubsButton"));
        }

        [Fact]
        public void CancelInPricingEndsTheFlowAndAnUnpaidCashInvoiceOpensItsLinkThenTheErrorDialog()
        {
            using var backend = new Backend();
            // The first pass cancels Pricing; the second picks Cash, opens the invoice link and
            // fails the unpaid check; the last tap closes the Error dialog.
            var session = Run(backend, $"tap {Intro}SubsButton; wait 1; wait 1; tap Root/Pricing/Dialog/Footer/Cancel; dump; " +
                $"tap {Intro}SubsButton; wait 1; wait 1; tap Root/Pricing/Dialog/Footer/Cash; wait 1; dump; " +
                "tap Root/Invoice/Dialog/Button; wait 1; wait 1; dump; tap Root/Error/Dialog/Footer/Cancel; dump");
            Assert.False(Shows(session.Dump(0), "Root/Pricing"));
            Assert.False(Shows(session.Dump(0), "Root/SubscribeProcess"));
            // Cash needs no guide: the invoice comes at once.
            Assert.True(Shows(session.Dump(1), "Root/Invoice/Dialog/Button"));
            // Invoice 1's payment link is the backend's /Pay/1, handed to the device to open.
            Assert.Contains($"device: openLink {backend.Url}/Pay/1\n", session.Output);
            Assert.Equal("\"the invoice is not paid\"", Text(session.Dump(2), "Root/Error/Dialog/Body/Desc1"));
            // Desc2 carries the error code PAY-03 among its text.
            Assert.Contains("PAY-03", Text(session.Dump(2), "Root/Error/Dialog/Body/Desc2"));
            Assert.False(Shows(session.Dump(3), "Root/Error"));
            Assert.False(Shows(session.Dump(3), "Root/SubscribeProcess"));
            // After the error the flow is over and the intro offers subscribing again.
            Assert.True(Shows(session.Dump(3), Intro + "SubsButton"));
        }

        [Fact]
        public void BackFromTheInvoiceEndsTheFlowTheCreditGuideComesOnlyOnceAndAnUnpaidCreditShowsTheError()
        {
            using var backend = new Backend();
            // back while the invoice is shown ends the flow; the second Credit tap goes straight
            // to the invoice.
            var session = Run(backend, $"tap {Intro}SubsButton; wait 1; wait 1; tap Root/Pricing/Dialog/Footer/Credit; wait 1; " +
                "tap Root/CreditGuide/Dialog/Footer/Confirm; wait 1; back; dump; " +
                $"tap {Intro}SubsButton; wait 1; wait 1; tap Root/Pricing/Dialog/Footer/Credit; wait 1; dump; tap Root/Invoice/Dialog/Button; wait 1; dump");
            Assert.False(Shows(session.Dump(0), "Root/Invoice"));
            Assert.False(Shows(session.Dump(0), "Root/SubscribeProcess"));
            // The credit guide, confirmed once in the first pass, is skipped on the second.
            Assert.False(Shows(session.Dump(1), "Root/CreditGuide"));
            Assert.True(Shows(session.Dump(1), "Root/Invoice/Dialog/Button"));
            Assert.Equal("\"the invoice is not paid\"", Text(session.Dump(2), "Root/Error/Dialog/Body/Desc1"));
            // An unpaid invoice never reaches the guarantee.
            Assert.False(Shows(session.Dump(2), "Root/Guarantee"));
        }
    }
}
