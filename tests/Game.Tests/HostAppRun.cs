using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace Game.Tests
{
    // Runs HostApp as a child process (`dotnet HostApp.dll args`) with input lines on its standard input
    // and returns what it printed, ending with "[exit N]". Used by the tests that run HostApp.
    public static class HostAppRun
    {
        public static string Run(string args, params string[] lines) => Run(args, lines, 120);

        public static string Run(string args, string[] lines, int timeoutSeconds)
        {
            var start = new ProcessStartInfo("dotnet", $"\"{HostAppDll()}\" {args}")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                UseShellExecute = false, StandardOutputEncoding = Encoding.UTF8, StandardErrorEncoding = Encoding.UTF8,
            };
            using var process = Process.Start(start);
            var output = new StringBuilder();
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine("[stderr] " + e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            process.StandardInput.NewLine = "\n";
            foreach (var line in lines) process.StandardInput.WriteLine(line);
            process.StandardInput.Close();
            if (!process.WaitForExit(timeoutSeconds * 1000))
            {
                process.Kill(true);
                throw new TimeoutException($"HostApp {args} ran over {timeoutSeconds} s:\n{output}");
            }
            process.WaitForExit();
            lock (output) return output.AppendLine($"[exit {process.ExitCode}]").ToString();
        }

        // HostApp.dll beside the tests when its runtime config was copied too, else in HostApp's own output folder.
        static string HostAppDll()
        {
            string here = AppContext.BaseDirectory;
            if (File.Exists(Path.Combine(here, "HostApp.runtimeconfig.json"))) return Path.Combine(here, "HostApp.dll");
            var dir = new DirectoryInfo(here.TrimEnd(Path.DirectorySeparatorChar));
            string framework = dir.Name, configuration = dir.Parent.Name;
            var root = dir;
            while (root != null && !File.Exists(Path.Combine(root.FullName, "Game.sln"))) root = root.Parent;
            return Path.Combine(root.FullName, "stubs", "HostApp", "bin", configuration, framework, "HostApp.dll");
        }

        /// <summary>The lines of the output that contain text.</summary>
        public static string[] Lines(string output, string text) =>
            output.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Contains(text)).ToArray();

        /// <summary>What each `look PATH` line of the output tells of the object at path: shown, hidden or none.</summary>
        public static string[] Looks(string output, string path) =>
            Lines(output, "[Look] " + path + ":").Select(l => l.Split(": ")[1].Split(' ')[0]).ToArray();

        /// <summary>How many lines of the output contain text.</summary>
        public static int Count(string output, string text) => Lines(output, text).Length;
    }
}
