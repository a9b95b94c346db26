/*
 * Runs MideTix.exe end to end, with each test in a fresh temporary folder. The Setup folder holds
 * a copy of the built program and three copies of Installer.exe under the installer names, and the
 * Registry folder stands in for the registry. A test seeds values with Record, launches the
 * program with Start, which also picks each installer's outcome, answers dialogs with
 * WaitForWindow and Press, then checks the exit code, printed output, EnvLog files and registry
 * values. Record must come before Start so the values exist when the program checks them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace MideTix.Tests
{
    // Runs the built MideTix.exe under Mono as a user does, from a setup folder of its own, with a
    // registry folder of its own and stubs/ first on PATH. xdotool reads and answers the dialogs.
    public class InstallTests : IDisposable
    {
        /// <summary>
        /// These paths match the keys RegeditHelper reads and the installers write.
        /// </summary>
        private const string VC86Key = @"SOFTWARE\Microsoft\VisualStudio\12.0\VC\Runtimes\x86";
        private const string VC64Key = @"SOFTWARE\Microsoft\VisualStudio\12.0\VC\Runtimes\x64";
        private const string NetKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";

        private static readonly string Built = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// This goes five levels up from the test output folder, so it depends on the build output
        /// layout.
        /// </summary>
        private static readonly string Stubs = Path.GetFullPath(Path.Combine(Built, "../../../../../stubs"));

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder and sees no
        /// other test's files or registry values.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "MideTix." + Guid.NewGuid().ToString("N"));
        private string Setup { get { return Path.Combine(root, "Setup"); } }
        private string Registry { get { return Path.Combine(root, "Registry"); } }
        /// <summary>
        /// Tests expect the program to write one log here per installer it runs, and no folder at
        /// all when nothing is installed.
        /// </summary>
        private string EnvLog { get { return Path.Combine(root, "EnvLog"); } }

        private Process process;

        public InstallTests()
        {
            Directory.CreateDirectory(Setup);
            Directory.CreateDirectory(Registry);
            // The MideTix.exe* pattern also copies files named after the program, such as its
            // config.
            foreach (string file in Directory.GetFiles(Built, "*.dll").Concat(Directory.GetFiles(Built, "MideTix.exe*")))
            {
                File.Copy(file, Path.Combine(Setup, Path.GetFileName(file)));
            }
            foreach (string name in new[] { "VC_2013.86", "VC_2013.64", "NDP452" })
            {
                // Each installer takes its package from its own file name, so one build serves all
                // three names.
                File.Copy(Path.Combine(Built, "Installer.exe"), Path.Combine(Setup, name + ".exe"));
            }
        }

        public void Dispose()
        {
            // A test that fails before AssertExits leaves the program open, and its windows would
            // otherwise show up in later window searches.
            if (process != null && !process.HasExited)
            {
                process.Kill();
            }
            Directory.Delete(root, true);
        }

        // Mono keeps each key as a lower-case folder below LocalMachine, its values in values.xml.
        private string ValuesFile(string key)
        {
            // For example, VC86Key maps to
            // Registry/LocalMachine/software/microsoft/visualstudio/12.0/vc/runtimes/x86/values.xml.
            return Path.Combine(Registry, "LocalMachine", key.ToLowerInvariant().Replace('\\', '/'), "values.xml");
        }

        private void Record(string key, string name, int value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ValuesFile(key)));
            // This overwrites values.xml, so each key holds only the one value. The int type is
            // what ReadDword needs to see an int.
            File.WriteAllText(ValuesFile(key), string.Format("<values><value name=\"{0}\" type=\"int\">{1}</value></values>", name, value));
        }

        private void Start(string outcomes)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "MideTix.exe");
            info.WorkingDirectory = Setup;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            // This lets Mono resolve the program's backslash, case-insensitive paths on a Unix
            // file system.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Registry;
            // A program of the same name in stubs/ takes precedence over the system one.
            info.EnvironmentVariables["PATH"] = Stubs + ":" + Environment.GetEnvironmentVariable("PATH");
            info.EnvironmentVariables["STUB_INSTALLER_OUTCOMES"] = outcomes;
            process = Process.Start(info);
        }

        // Returns what the program and the programs it started printed.
        private string AssertExits(int milliseconds = 15000)
        {
            // The 15 second default leaves time for installers to run; AllPresent allows 5 seconds
            // because nothing installs.
            Assert.True(process.WaitForExit(milliseconds), "MideTix did not close");
            Assert.Equal(0, process.ExitCode);
            return process.StandardOutput.ReadToEnd();
        }

        private static string[] WindowNames()
        {
            // %@ applies getwindowname to every matched window, which prints one name per line.
            ProcessStartInfo info = new ProcessStartInfo("xdotool", "search --onlyvisible --name .* getwindowname %@");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process xdotool = Process.Start(info))
            {
                string names = xdotool.StandardOutput.ReadToEnd();
                xdotool.WaitForExit();
                return names.Split('\n');
            }
        }

        // Polls the open windows until one is named `name`, then returns all their names.
        private static string[] WaitForWindow(string name)
        {
            // 80 polls of 250 ms give about 20 seconds before timing out.
            for (int i = 0; i < 80; i++)
            {
                string[] names = WindowNames();
                if (names.Contains(name))
                {
                    return names;
                }
                Thread.Sleep(250);
            }
            throw new TimeoutException("no window named " + name);
        }

        private static void Press(string keys)
        {
            // Return presses the focused dialog's default button.
            Process.Start("xdotool", "key " + keys).WaitForExit();
        }

        [Fact]
        public void AllPresent_ClosesWithoutInstalling()
        {
            Record(VC86Key, "Installed", 1);
            Record(VC64Key, "Installed", 1);
            // 528040 is at least 379893, so .NET counts as present.
            Record(NetKey, "Release", 528040);
            Start("");
            AssertExits(5000);
            Assert.False(Directory.Exists(EnvLog));
        }

        [Fact]
        public void NetMissing_InstallsOnlyItAndCloses()
        {
            Record(VC86Key, "Installed", 1);
            Record(VC64Key, "Installed", 1);
            // 378675 is below 379893, so only NDP452 runs; a successful run writes 379893, which
            // is checked below.
            Record(NetKey, "Release", 378675);
            Start("");
            AssertExits();
            Assert.Equal(new[] { "NetLog.txt" }, Directory.GetFiles(EnvLog).Select(Path.GetFileName));
            Assert.Contains(">379893<", File.ReadAllText(ValuesFile(NetKey)));
        }

        [Fact]
        public void RestartNeeded_YesRunsShutdown()
        {
            // With nothing recorded, all three installers run, and only VC_2013.64 asks for a
            // restart.
            Start("VC_2013.64=restart");
            WaitForWindow("系统重启");
            Press("Return");
            Assert.Contains("shutdown /r /t 5", AssertExits());
            // One log per installer.
            Assert.Equal(3, Directory.GetFiles(EnvLog).Length);
        }

        [Fact]
        public void Failure_ShowsMessageWithoutRestart()
        {
            Record(VC86Key, "Installed", 1);
            Record(VC64Key, "Installed", 1);
            Start("NDP452=fail");
            // No restart window may be open when the failure message appears.
            Assert.DoesNotContain("系统重启", WaitForWindow("OK"));
            Press("Return");
            Assert.DoesNotContain("shutdown", AssertExits());
        }

        [Fact]
        public void Unsupported_SkipsRestartPrompt()
        {
            Record(VC64Key, "Installed", 1);
            // The x86 VC package reports itself unsupported while NDP452 asks for a restart, yet
            // no restart prompt is expected.
            Start("VC_2013.86=unsupported,NDP452=restart");
            Assert.DoesNotContain("系统重启", WaitForWindow("OK"));
            Press("Return");
            AssertExits();
        }
    }
}
