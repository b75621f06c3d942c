using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Tests
{
    // A phone for one test: its own HOME, a microphone clip, and the runner that plays the phone.
    public sealed class Phone
    {
        public const int Block = 16000; // bytes of one 500 ms block at 16 kHz, 16-bit mono

        public readonly string Home = Directory.CreateTempSubdirectory("phone").FullName;
        public readonly byte[] Clip = Enumerable.Range(0, 6 * Block).Select(i => (byte)(i * 7 % 251)).ToArray();

        public Phone() { File.WriteAllBytes(Path.Combine(Home, "mic.raw"), Clip); }

        public string SpeakerPath => Path.Combine(Home, "speaker.raw");

        // Records a little over a second and saves it under the title.
        public static string Recorded(string title) =>
            $"wait 300\ntap butRecord\nwait 1200\ntap butStop\ntype txtTitle {title}\ntype txtComment about {title}\ntap save\nwait 300\n";

        public string Run(string input, string args = "")
        {
            var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "PhoneHost.dll") + "\" " + args)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            info.Environment["HOME"] = Home;
            info.Environment.Remove("XDG_DATA_HOME");
            info.Environment["PHONE_MICROPHONE"] = Path.Combine(Home, "mic.raw");
            info.Environment["PHONE_SPEAKER"] = SpeakerPath;
            using var process = Process.Start(info);
            process.StandardInput.Write(input);
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            if (process.ExitCode != 0) throw new Exception("The runner failed:\n" + output);
            return output;
        }

        // A file of the app's isolated storage.
        public string Stored(string name) =>
            Directory.GetFiles(Home, name, SearchOption.AllDirectories).SingleOrDefault(p => p.Contains("IsolatedStorage"));

        // The last `show`'s line for the element, with the item lines below it.
        public static string Shown(string output, string name)
        {
            var page = output.Substring(output.LastIndexOf("page: "));
            var lines = page.Split('\n');
            var at = Array.FindIndex(lines, l => l.StartsWith("  " + name + " "));
            return string.Join("\n", lines.Skip(at).TakeWhile((l, i) => i == 0 || l.StartsWith("    ")));
        }
    }
}
