using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One scripted run of the player in a working folder of its own, as the start command makes it.
    /// </summary>
    public class Session
    {
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../.."));
        public readonly string Folder = Directory.CreateTempSubdirectory("appche").FullName;
        public string External => Path.Combine(Folder, "D:/GraphicProjects/NewAppche/External");
        public string Output = "";
        public int ExitCode;

        public Session()
        {
            Directory.CreateDirectory(Path.Combine(External, "Projects"));
            Directory.CreateDirectory(Path.Combine(External, "Plugins"));
        }

        /// <summary>
        /// Runs the script; with onPause, a line "pause" after a dump holds the rest back until the player has
        /// printed that dump, then onPause runs (a test's own call while the app waits) and the rest goes on.
        /// </summary>
        public Session Run(string script, string size = null, string server = null, Action onPause = null)
        {
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = Folder, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(Path.Combine(Root, "build/Player/Player.dll"));
            if (size != null) { start.ArgumentList.Add("--size"); start.ArgumentList.Add(size); }
            start.Environment["APPCHE_SERVER_ROOT"] = server ?? "http://127.0.0.1:9/";
            using var process = Process.Start(start);
            var error = process.StandardError.ReadToEndAsync();
            var parts = (script.Replace("; ", "\n") + "\nquit\n").Split("\npause\n", 2);
            process.StandardInput.Write(parts[0] + "\n");
            process.StandardInput.Flush();
            Output = "";
            if (parts.Length > 1)
            {
                for (int dumps = parts[0].Split('\n').Count(l => l == "dump"); dumps > 0;)
                {
                    var line = process.StandardOutput.ReadLine() ?? throw new Exception("the player ended before the pause");
                    Output += line + "\n";
                    if (line == "== dump") dumps--;
                }
                onPause();
                process.StandardInput.Write(parts[1]);
            }
            process.StandardInput.Close();
            Output += process.StandardOutput.ReadToEndAsync().Result;
            Assert.True(process.WaitForExit(120000), "the player did not end");
            ExitCode = process.ExitCode;
            Output += error.Result;
            return this;
        }

        /// <summary>The lines of the n-th dump (from 0), or of the last with n = -1.</summary>
        public string[] Dump(int n = -1)
        {
            var dumps = Output.Split("== dump\n").Skip(1).ToArray();
            return dumps[n < 0 ? dumps.Length + n : n].Split('\n').TakeWhile(l => l.Length > 0 && !l.StartsWith("==")).ToArray();
        }

        /// <summary>The screen rect [x,y,w,h] of the object at that path in a dump.</summary>
        public static int[] Rect(string[] dump, string path)
        {
            var line = dump.First(l => l.StartsWith(path + " ["));
            var rect = line.Substring(path.Length + 2, line.IndexOf(']') - path.Length - 2);
            return rect.Split(',').Select(int.Parse).ToArray();
        }
    }
}
