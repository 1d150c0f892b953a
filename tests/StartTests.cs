/*
 * Checks the app's start: the Splash and its layout on a small screen, the Menu pager, the home
 * retry gesture and DataManager's change notifications. The first four drive a scripted Session
 * and read its dumps, Rect values and output, and the retry test counts connections on a local
 * listener that drops each one. The last loads the Main assembly alone in a collectible
 * AssemblyLoadContext and works on DataManager purely through reflection and dynamic, with no
 * engine running.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Loader;
using System.Threading;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsSplashThenMenuWithProjectsAndHomeAndBackQuits()
        {
            // The final back on the Menu quits, so the third dump never prints; two dump headers
            // and exit code 0 confirm it.
            var session = new Session().Run("wait 1; dump; wait 3; dump; back; dump");
            var splash = session.Dump(0);
            foreach (var child in new[] { "Bg", "Header", "Texts", "Signs", "Footer" })
                Assert.Contains(splash, l => l.StartsWith("Root/Splash/" + child + " ["));
            var menu = session.Dump(1);
            Assert.DoesNotContain(menu, l => l.StartsWith("Root/Splash"));
            // Exactly two tab items in the Menu header.
            Assert.Equal(2, menu.Count(l => l.StartsWith("Root/Menu/Header/Tabs/Items/")));
            Assert.Contains(menu, l => l.StartsWith("Root/Menu/Scroll/Content/Projects/Scroll/Empty ["));
            // Home lands in its error view, whose description carries SMR-12.
            Assert.Contains(menu, l => l.StartsWith("Root/Menu/Scroll/Content/Home/Progress/Error/Desc [") && l.Contains("SMR-12"));
            // Home is shown first; Projects waits one page to the left.
            Assert.Equal(0, Session.Rect(menu, "Root/Menu/Scroll/Content/Home")[0]);
            // One page width of 720 to the left of Home.
            Assert.Equal(-720, Session.Rect(menu, "Root/Menu/Scroll/Content/Projects")[0]);
            Assert.Equal(2, session.Output.Split("== dump").Length - 1);
            Assert.Equal(0, session.ExitCode);
        }

        [Fact]
        public void SplashOnASmallScreenShrinksTowardItsAnchoredCorners()
        {
            // At 540 wide the page scale is 0.75: Texts keeps its bottom-right corner, Signs its
            // top-left and Footer its bottom centre, each then following the page's resize.
            var splash = new Session().Run("wait 1; dump", "540x960").Dump();
            // Rects read x, y, width, height, as the full-screen Splash's 0, 0, 540, 960 shows;
            // Footer's 300 width centred gives x = (540 − 300) / 2 = 120.
            Assert.Equal(new[] { 80, 345, 300, 75 }, Session.Rect(splash, "Root/Splash/Texts"));
            Assert.Equal(new[] { 30, 30, 90, 45 }, Session.Rect(splash, "Root/Splash/Signs"));
            Assert.Equal(new[] { 120, 875, 300, 45 }, Session.Rect(splash, "Root/Splash/Footer"));
            Assert.Equal(new[] { 0, 0, 540, 960 }, Session.Rect(splash, "Root/Splash"));
        }

        [Fact]
        public void MenuPagerFollowsADragAndSnapsToTheNearestPage()
        {
            // The first drag moves 100 left, too little, so the pager snaps back to Home at x 0;
            // the second moves 600 right and snaps to Projects.
            var session = new Session().Run("wait 3; drag 600 700 500 700; dump; drag 100 700 700 700; dump");
            Assert.Equal(0, Session.Rect(session.Dump(0), "Root/Menu/Scroll/Content/Home")[0]);
            Assert.Equal(0, Session.Rect(session.Dump(1), "Root/Menu/Scroll/Content/Projects")[0]);
        }

        [Fact]
        public void RetryIsAClickOnlyOnAShortReleaseWithoutDrag()
        {
            // A server that closes every connection at once: each home request is one connection
            // and fails into the error view.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system choose a free port, read back from LocalEndpoint below.
            listener.Start();
            int connections = 0;
            // Accepts and closes each connection, counting it; Stop makes AcceptTcpClient throw
            // SocketException, which ends the loop, and IsBackground keeps the thread from holding
            // the process open.
            var counter = new Thread(() => { try { while (true) { listener.AcceptTcpClient().Close(); Interlocked.Increment(ref connections); } } catch (SocketException) { } }) { IsBackground = true };
            counter.Start();
            var circle = "Root/Menu/Scroll/Content/Home/Progress/Error/Circle";
            var server = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            // The first home request is one connection; the drag from inside the error view and
            // the long hold are not clicks, while the tap on the circle retries once, giving two.
            var session = new Session().Run($"wait 3; dump; drag 330 640 390 720; wait 1; tap {circle}; wait 1; hold 360 670; wait 1; dump", server: server);
            listener.Stop();
            Assert.Equal(2, connections);
            // The error view is still up after the failed retry.
            Assert.Contains(session.Dump(), l => l.StartsWith(circle + " ["));
        }

        [Fact]
        public void DataManagerTellsListenersOnAndAroundTheChangedPath()
        {
            // DataManager needs no engine: Main is loaded alone in a context of its own.
            var context = new AssemblyLoadContext("main", true);
            var main = context.LoadFromAssemblyPath(Session.Root + "/build/Data/StreamingAssets/Unity/Main/Dist/ir.mirenor.appche2.Main.dll");
            var dataManager = main.GetType("Main.Managers.AppcheManager.DataManager");
            var heard = new System.Collections.Generic.List<string>();
            // Invokes the static listen with the path, a handler recording the path and the
            // changed property name, and null for its third parameter.
            void listen(string path) => dataManager.GetMethod("listen").Invoke(null, new object[] { path, (Action<object, PropertyChangedEventArgs>)((s, e) => heard.Add(path + ":" + e.PropertyName)), null });
            listen("editor/current/page/selections");
            listen("/editor/current");
            listen("editor/other");
            // Drops anything heard while registering, so only the two writes below count.
            heard.Clear();
            // dynamic lets the nested editor.current.page objects be reached without compile-time
            // types.
            dynamic data = dataManager.GetField("appcheData").GetValue(null);
            data.editor.current.page.selections = 1;
            data.editor.current.page._hidden = 2;
            // The selections write reaches the listener on its own path and the one on its
            // ancestor, written with a leading slash; editor/other hears nothing, and the _hidden
            // write is heard by no one.
            Assert.Equal(new[] { "editor/current/page/selections:selections", "/editor/current:selections" }, heard);
            context.Unload();
        }
    }
}
