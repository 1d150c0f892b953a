/*
 * Runs the Home menu, the More plugins list and template downloads end to end, either against a
 * `Backend` or through a `Gate` that fails one chosen request. Scripts are built from `Load` and
 * `Start` plus taps at screen points, and tests assert on the numbered dumps. They also check
 * files the app writes under `Session.Folder` and `External/Plugins`. `WithRoseCard` seeds a
 * finished download, so tests can start from a non-empty downloaded row. `BadStore` starts a
 * server with a catalog made to fail.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Text.Json.Nodes;
using Xunit;

namespace Tests
{
    public class HomeTests
    {
        /// <summary>
        /// Dump paths of the Home page, its rows and its error view; `Rows` ends at the row
        /// element, so "/Item(Clone)/..." can be appended.
        /// </summary>
        const string Home = "Root/Menu/Scroll/Content/Home", Rows = Home + "/Scroll/Content/PluginRow(Clone)", Error = Home + "/Progress/Error";
        const string More = "Root/MorePlugins", Items = More + "/Scroll/Content/Item(Clone)", Download = "Root/Download/Dialog";
        // To the Home with its data and thumbnails (registration, home data, pictures: a wait each), the first load's warning
        // closed; Cards' More and Rose Card sit below the empty downloaded row.
        const string Load = "wait 3; wait 1; wait 1; ", Start = Load + "tap Root/ContentWarning/Dialog/Footer/Confirm; ", CardsMore = "tap 106 866; ", Rose = "tap 530 1100; ";
        // A downloaded item's price text ("downloaded"), shaped as the dump shows it.
        const string Downloaded = "ﻩﺪـﺷ ﺩﻮﻠﻧﺍﺩ";
        /// <summary>
        /// Relative to `session.External`; this is where a Sample1 download is unpacked.
        /// </summary>
        const string Sample1 = "Plugins/ir.mirenor.appche2.templates.Sample1";

        /// <summary>
        /// Counts lines for exactly this element, not its children, because of the " [" that
        /// follows the path in a dump line.
        /// </summary>
        static int Count(string[] dump, string path) => dump.Count(l => l.StartsWith(path + " ["));

        /// <summary>Rose Card as a download leaves it: the template's thumb and its store item as info.publish.</summary>
        static Session WithRoseCard(Session session)
        {
            // `CreateDirectory` also makes the missing `Plugins/<package>` parents.
            var publish = Directory.CreateDirectory(Path.Combine(session.External, Sample1, "Publish")).FullName;
            File.Copy(Path.Combine(Session.Root, "build/Server/Templates/Sample1/Publish/Thumb.png"), Path.Combine(publish, "Thumb.png"));
            File.WriteAllText(Path.Combine(publish, "info.publish"), "{\"title\":\"Rose Card\",\"price\":0,\"package\":\"ir.mirenor.appche2.templates.Sample1\"}");
            return session;
        }

        /// <summary>
        /// Stands between the app and the server: the first request whose path ends with `path` gets `answer`; the
        /// rest are passed on with the app's Host, so the URLs the server makes lead back through the gate.
        /// </summary>
        class Gate : IDisposable
        {
            public readonly string Url;
            /// <summary>
            /// Listens on the free port found below; each request is answered either with `answer`
            /// or with the server's reply.
            /// </summary>
            readonly HttpListener listener = new HttpListener();
            readonly HttpClient client = new HttpClient();
            readonly string server, path;
            readonly Action<HttpListenerResponse> answer;
            /// <summary>
            /// Which matching request (1-based) gets `answer`; `hits` counts only requests whose
            /// path matches.
            /// </summary>
            readonly int hit;
            int hits;

            public Gate(string server, string path, Action<HttpListenerResponse> answer, int hit = 1)
            {
                (this.server, this.path, this.answer, this.hit) = (server, path, answer, hit);
                var free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                // Same free-port trick as `Backend`: bind to port 0, read the port and release it
                // for the listener.
                Url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
                listener.Prefixes.Add(Url + "/");
                listener.Start();
                // Each request is handled on its own task, so an answer that never closes its
                // response (as in the half-download test) does not block later requests; the loop
                // has no exit of its own.
                Task.Run(async () => { while (true) { var c = await listener.GetContextAsync(); _ = Task.Run(() => Pass(c)); } });
            }

            async Task Pass(HttpListenerContext c)
            {
                // `Interlocked` keeps the count right when requests arrive at once. With hit 2,
                // the first MoreData.php goes to the server, the second gets `answer`, and any
                // later one goes to the server again. `RawUrl` keeps any query string, so a
                // request with one does not match.
                if (c.Request.RawUrl.EndsWith(path) && Interlocked.Increment(ref hits) == hit) { answer(c.Response); return; }
                // Forwards with the same method, path and query to the real server.
                var request = new HttpRequestMessage(new HttpMethod(c.Request.HttpMethod), server + c.Request.RawUrl);
                request.Headers.Host = c.Request.UserHostName;
                // The body is streamed on unchanged, with its content type, for POSTs such as
                // registration.
                if (c.Request.HasEntityBody)
                    request.Content = new StreamContent(c.Request.InputStream) { Headers = { ContentType = MediaTypeHeaderValue.Parse(c.Request.ContentType) } };
                var reply = await client.SendAsync(request);
                // Only the status and body come back; the server's response headers are not
                // copied.
                c.Response.StatusCode = (int)reply.StatusCode;
                await reply.Content.CopyToAsync(c.Response.OutputStream);
                c.Response.Close();
            }

            public void Dispose() => listener.Close();
        }

        /// <summary>
        /// A bare 503 with an empty body; the app's error view is expected to show its code for
        /// this.
        /// </summary>
        static void Unavailable(HttpListenerResponse response)
        {
            response.StatusCode = 503;
            response.Close();
        }

        [Fact]
        public void HomeRegistersTheDeviceAndShowsSlideshowDotsRowsThumbnailsAndTheDownloadedRow()
        {
            using var backend = new Backend();
            var session = WithRoseCard(new Session());
            // No warning is confirmed here, since only the Home rows and images are checked.
            var home = session.Run(Load + "dump", server: backend.Url).Dump();
            // After registration the saved prefs contain "1001".
            Assert.Contains("\"1001\"", File.ReadAllText(Path.Combine(session.Folder, "PlayerPrefs.json")));
            var slideShow = Home + "/Scroll/Content/SlideShow(Clone)";
            // Two slides are loaded with 720x400 pictures, and there are two inactive dots.
            Assert.Equal(2, home.Count(l => l.StartsWith(slideShow + "/Content/Item(Clone)/Pic [") && l.EndsWith("sprite=720x400")));
            Assert.Equal(2, Count(home, slideShow + "/Indics/DeactiveInc(Clone)"));
            // The downloaded row, then Cards and Posters with two items each; every thumbnail has replaced its placeholder.
            Assert.Equal(3, Count(home, Rows));
            // 5 = the one downloaded item plus two items each in Cards and Posters.
            Assert.Equal(5, home.Count(l => l.StartsWith(Rows + "/Item(Clone)/Pic [") && l.EndsWith("sprite=324x324")));
            Assert.DoesNotContain(home, l => l.Contains("PlaceHolder"));
            // Only the seeded Rose Card is marked as downloaded.
            Assert.Single(home, l => l.StartsWith(Rows + "/Item(Clone)/PriceCount [") && l.Contains(Downloaded));
        }

        [Fact]
        public void ContentWarningOpensOnTheFirstLoadOnlyAndConfirmClosesIt()
        {
            using var backend = new Backend();
            var session = new Session().Run(Load + "dump; tap Root/ContentWarning/Dialog/Footer/Confirm; dump", server: backend.Url);
            Assert.Equal(1, Count(session.Dump(0), "Root/ContentWarning/Dialog/Body/Desc"));
            Assert.Equal(0, Count(session.Dump(1), "Root/ContentWarning"));
            // The second `Run` uses the same session folder, so the confirmed warning stays saved
            // and does not come back.
            var again = session.Run(Load + "dump", server: backend.Url).Dump();
            Assert.Equal(3, Count(again, Rows));
            Assert.Equal(0, Count(again, "Root/ContentWarning"));
        }

        [Fact]
        public void WhenTheServerFailsTheErrorViewLinksToTheDownloadedListAndRetryLoadsTheHome()
        {
            using var backend = new Backend();
            // Only the first CheckUser.php call fails, so the retry gets a real answer.
            using var gate = new Gate(backend.Url, "CheckUser.php", Unavailable);
            // Dumps: 0 the error view, 1 the downloaded list opened from it, 2 Home after Return
            // and the retry.
            var session = new Session().Run($"wait 3; dump; tap {Error}/Downloaded; wait 1; dump; tap {More}/Header/Return; tap {Error}/Circle; wait 2; wait 2; dump", server: gate.Url);
            Assert.Contains(session.Dump(0), l => l.StartsWith(Error + "/Desc [") && l.Contains("SMR-12"));
            // Nothing downloaded yet: the list shows its empty view.
            Assert.Equal(1, Count(session.Dump(1), More + "/Empty"));
            Assert.Equal(0, Count(session.Dump(1), Items));
            var home = session.Dump(2);
            // The progress view, with its error, is gone after a successful retry.
            Assert.Equal(0, Count(home, Home + "/Progress"));
            Assert.Equal(3, Count(home, Rows));
        }

        [Fact]
        public void SlideshowLinkReachesTheDeviceAndCategoryOpensMorePlugins()
        {
            using var backend = new Backend();
            // The first tap opens the first slide's link. The drag moves to the next slide, whose
            // tap opens a category.
            var session = new Session().Run(Start + "tap 360 320; wait 1; drag 600 320 100 320; tap 360 320; wait 1; wait 1; dump", server: backend.Url);
            // Link opening is left to the device, which shows up as a line in the app's output.
            Assert.Contains("device: openLink https://example.com/news\n", session.Output);
            var more = session.Dump();
            Assert.Contains(more, l => l.StartsWith(More + "/Header/Title [") && l.EndsWith("text=\"Posters\""));
            // The first page of Posters holds four items.
            Assert.Equal(4, Count(more, Items));
        }

        [Fact]
        public void MorePluginsPagesOnAtTheEndOfItsListAndADownloadThereReloadsHomeOnClose()
        {
            using var backend = new Backend();
            var drag = "drag 360 1000 360 400; wait 1; wait 1; dump; ";
            // A tap in the list opens an item's download, and Cancel closes it after the download
            // finishes. Each `drag` scrolls to the list's end and dumps.
            var session = new Session().Run(Start + CardsMore + "wait 1; wait 1; dump; tap 530 400; wait 1; wait 1; " +
                $"tap {Download}/Footer/Cancel; " + drag + drag + $"tap {More}/Header/Return; wait 2; wait 1; dump", server: backend.Url);
            // Home hides while the list is open; a page of four, then the other two, then the end.
            Assert.Equal(0, Count(session.Dump(0), Home));
            // 4 after the first page and 6 after the second. A third drag at the end adds nothing.
            Assert.Equal(new[] { 4, 6, 6 }, new[] { 0, 1, 2 }.Select(i => Count(session.Dump(i), Items)));
            var home = session.Dump(3);
            // Return reloads Home, which now lists the item downloaded from the list.
            Assert.Single(home, l => l.StartsWith(Rows + "/Item(Clone)/PriceCount [") && l.Contains(Downloaded));
        }

        [Fact]
        public void MorePluginsErrorViewRetriesTheCategory()
        {
            using var backend = new Backend();
            using var gate = new Gate(backend.Url, "MoreData.php", Unavailable);
            // The first MoreData.php fails, so the category opens on the error view, and the retry
            // loads the first page.
            var session = new Session().Run(Start + CardsMore + $"wait 1; dump; tap {More}/Progress/Error/Circle; wait 1; wait 1; dump", server: gate.Url);
            Assert.Contains(session.Dump(0), l => l.StartsWith(More + "/Progress/Error/Desc [") && l.Contains("SMR-31"));
            Assert.Equal(0, Count(session.Dump(1), More + "/Progress"));
            Assert.Equal(4, Count(session.Dump(1), Items));
            // A later page fails: the retry starts the list again, without the items already shown twice.
            using var later = new Gate(backend.Url, "MoreData.php", Unavailable, 2);
            // A new session and gate: here the first page loads and the request made by the drag
            // is the one that fails.
            session = new Session().Run(Start + CardsMore + $"wait 1; drag 360 1000 360 400; wait 1; dump; tap {More}/Progress/Error/Circle; wait 1; wait 1; dump", server: later.Url);
            Assert.Contains(session.Dump(0), l => l.StartsWith(More + "/Progress/Error/Desc [") && l.Contains("SMR-31"));
            Assert.Equal(4, Count(session.Dump(1), Items));
        }

        [Fact]
        public void DownloadShowsTheShotUnzipsIntoPluginsWritesItsInfoAndHomeListsIt()
        {
            using var backend = new Backend();
            // Dumps: 0 the Download dialog once the download is done, 1 Home after Cancel closed
            // it.
            var session = new Session().Run(Start + Rose + $"wait 1; wait 1; dump; tap {Download}/Footer/Cancel; wait 2; wait 1; dump", server: backend.Url);
            var done = session.Dump(0);
            // The screenshot replaced its placeholder at 360x640.
            Assert.Contains(done, l => l.StartsWith(Download + "/Body/Shot/Pic [") && l.EndsWith("sprite=360x640"));
            Assert.Equal(0, Count(done, Download + "/Body/Shot/PlaceHolder"));
            // No `Val` means the progress bar is gone once the download has finished.
            Assert.Equal(0, Count(done, Download + "/Body/Val"));
            Assert.Equal(1, Count(done, Download + "/Body/Desc"));
            var folder = Path.Combine(session.External, Sample1);
            Assert.True(File.Exists(Path.Combine(folder, "Ui/Fa.page")) && File.Exists(Path.Combine(folder, "Dist/ir.mirenor.appche2.templates.Sample1.dll")));
            // The downloaded zip is removed after unpacking.
            Assert.False(File.Exists(Path.Combine(folder, "Plugin.zip")));
            var info = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "Publish/info.publish")));
            Assert.Equal("Rose Card", (string)info["title"]);
            Assert.Single(session.Dump(1), l => l.StartsWith(Rows + "/Item(Clone)/PriceCount [") && l.Contains(Downloaded));
        }

        [Fact]
        public void DownloadShowsItsProgressAndCancelStopsIt()
        {
            using var backend = new Backend();
            // Set by the gate once half the zip is sent, so the script can wait for a download
            // that is really in progress.
            var half = new ManualResetEventSlim();
            // The zip comes half way and then waits.
            using var gate = new Gate(backend.Url, "Sample1.zip", r => { r.ContentLength64 = 2000; r.OutputStream.Write(new byte[1000]); r.OutputStream.Flush(); half.Set(); });
            // `pause` runs `onPause`: it waits up to 10 s for the half to be sent, then 500 ms
            // more so the app can show progress before dump 1.
            var session = new Session().Run(Start + Rose + $"dump; pause; hold 360 40; dump; tap {Download}/Footer/Cancel; wait 1; dump",
                server: gate.Url, onPause: () => { Assert.True(half.Wait(10000)); Thread.Sleep(500); });
            // The progress bar `Val` is visible with this rect while the download is stuck half
            // way.
            Assert.Equal(new[] { 80, 880, 280, 24 }, Session.Rect(session.Dump(1), Download + "/Body/Val"));
            Assert.Equal(0, Count(session.Dump(2), "Root/Download"));
            // Cancel leaves nothing of the partial download in Plugins.
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(session.External, "Plugins")));
        }

        /// <summary>A store of one row: an item whose zip the server lacks, and one whose package climbs out of Plugins.</summary>
        static Backend BadStore()
        {
            // Doubled braces are literal braces for `string.Format`; {0} to {2} are the title,
            // package and download path.
            var item = "{{\"title\":\"{0}\",\"price\":0,\"package\":\"{1}\",\"thumb\":\"/Pics/Shot.png\",\"shot\":\"/Pics/Shot.png\",\"download\":\"{2}\"}}";
            var catalog = Path.GetTempFileName();
            // Makes one row, "T", of category "c" holding the two items, with a page size of 4.
            File.WriteAllText(catalog, "{\"pageSize\":4,\"rowSize\":2,\"slideshows\":[],\"rows\":[{\"title\":\"T\",\"categoryId\":\"c\"}],\"categories\":{\"c\":[" +
                string.Format(item, "Lost", "ir.mirenor.appche2.templates.Lost", "/Templates/Lost.zip") + "," +
                string.Format(item, "Out", "../Out", "/Templates/Sample1.zip") + "]}}");
            var backend = new Backend(catalog);
            // The catalog is deleted only after the constructor returned, that is, after the
            // server wrote its first line.
            File.Delete(catalog);
            return backend;
        }

        [Fact]
        public void AFailedDownloadShowsItsErrorText()
        {
            using var backend = BadStore();
            // The item at 530 800 is Lost, whose zip path does not exist on the server.
            var session = new Session().Run(Start + "tap 530 800; wait 1; wait 1; dump", server: backend.Url);
            // The error text shows SMR-52 together with the HTTP status 404.
            Assert.Contains(session.Dump(), l => l.StartsWith(Download + "/Body/Desc [") && l.Contains("SMR-52") && l.Contains("404"));
            Assert.Equal(0, Count(session.Dump(), Download + "/Body/Val"));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(session.External, "Plugins")));
        }

        [Fact]
        public void APackageThatWouldLeaveThePluginsFolderIsRefused()
        {
            using var backend = BadStore();
            // The item at 190 800 is Out, with the "../Out" package.
            var session = new Session().Run(Start + "tap 190 800; wait 1; wait 1; dump", server: backend.Url);
            // The download stays unconfirmed and nothing is written, in Plugins or beside it.
            Assert.Equal(1, Count(session.Dump(), Download + "/Body/Val"));
            // Only Plugins and Projects exist in `External`, so no Out folder was made beside
            // Plugins; `Order` sorts the names so listing order doesn't matter.
            Assert.Equal(new[] { "Plugins", "Projects" }, Directory.GetFileSystemEntries(session.External).Select(Path.GetFileName).Order());
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(session.External, "Plugins")));
        }

        [Fact]
        public void OnlyALongPressOnADownloadedTemplateAsksToDeleteItCancelKeepsItConfirmRemovesItAndHomeReloads()
        {
            using var backend = new Backend();
            var session = WithRoseCard(new Session());
            // On the downloaded row's item (530 800) a tap opens Create (back closes it), a hold only Delete.
            var folder = Path.Combine(session.External, Sample1);
            // Dumps: 0 after a tap, 1 after a hold, 2 after Cancel, 3 after Confirm. `onPause`
            // checks that Cancel left the folder on disk.
            session.Run(Start + "tap 530 800; dump; back; hold 530 800; dump; tap Root/Delete/Dialog/Footer/Cancel; dump; pause; " +
                "hold 530 800; tap Root/Delete/Dialog/Footer/Confirm; wait 1; wait 1; dump", server: backend.Url, onPause: () => Assert.True(Directory.Exists(folder)));
            Assert.Equal(0, Count(session.Dump(0), "Root/Delete"));
            Assert.Equal(1, Count(session.Dump(1), "Root/Delete/Dialog/Body/Desc"));
            Assert.Equal(0, Count(session.Dump(1), "Root/Create"));
            // After Cancel the template is still listed as downloaded.
            Assert.Single(session.Dump(2), l => l.StartsWith(Rows + "/Item(Clone)/PriceCount [") && l.Contains(Downloaded));
            Assert.False(Directory.Exists(folder));
            Assert.Equal(0, session.Dump(3).Count(l => l.StartsWith(Rows + "/Item(Clone)/PriceCount [") && l.Contains(Downloaded)));
        }

        [Fact]
        public void DeletingInTheDownloadedListEmptiesItAndHomeReloadsOnClose()
        {
            using var backend = new Backend();
            var session = WithRoseCard(new Session());
            // The tap at 106 583 opens the downloaded list with the one seeded item, and the hold
            // at 530 400 asks to delete it. Return goes back to Home and waits for its reload.
            session.Run(Start + "tap 106 583; wait 1; dump; hold 530 400; tap Root/Delete/Dialog/Footer/Confirm; wait 1; dump; " +
                $"tap {More}/Header/Return; wait 2; wait 1; dump", server: backend.Url);
            Assert.Equal(1, Count(session.Dump(0), Items));
            Assert.Equal(0, Count(session.Dump(1), Items));
            Assert.Equal(1, Count(session.Dump(1), More + "/Empty"));
            Assert.Equal(0, session.Dump(2).Count(l => l.StartsWith(Rows + "/Item(Clone)/PriceCount [") && l.Contains(Downloaded)));
            // Home still has three rows, the downloaded row among them, though it has no
            // downloaded item now.
            Assert.Equal(3, Count(session.Dump(2), Rows));
        }
    }
}
