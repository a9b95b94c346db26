// Stand-in for the redistributable installers (VC_2013.86.exe, VC_2013.64.exe, NDP452.exe), which
// can't be had here. Laid beside MideTix.exe under those names, it takes its package from its own
// file name, writes the /log file and records the package in the registry as the real one does.
// STUB_INSTALLER_OUTCOMES picks the outcome per installer, e.g. "VC_2013.86=unsupported,NDP452=restart";
// an installer it doesn't name succeeds. Outcomes: success, restart, unsupported (VC only), fail.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

static class Installer
{
    static int Main(string[] args)
    {
        string name = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
        string outcome = (Environment.GetEnvironmentVariable("STUB_INSTALLER_OUTCOMES") ?? "").Split(',')
            .Select(pair => pair.Split('='))
            .Where(pair => pair.Length == 2 && pair[0] == name)
            .Select(pair => pair[1]).FirstOrDefault() ?? "success";
        bool vc = name.StartsWith("VC_2013");

        int exitCode;
        string result;
        switch (outcome)
        {
            case "success":
                exitCode = 0;
                result = vc ? "Exit code: 0x0, restarting: No"
                    : "Final Result: Installation completed successfully with success code: (0x00000000), \"Success\"";
                break;
            case "restart":
                exitCode = 3010;
                result = vc ? "Exit code: 0xbc2, restarting: Yes"
                    : "Final Result: Installation completed successfully with success code: (0x80070BC2), \"The requested operation is successful. Changes will not be effective until the system is rebooted.\"";
                break;
            case "unsupported":
                exitCode = 0x17;
                result = "Exit code: 0x17, restarting: No";
                break;
            default:
                exitCode = 1603;
                result = vc ? "Exit code: 0x643, restarting: No"
                    : "Final Result: Installation failed with error code: (0x80070643)";
                break;
        }

        if (exitCode == 0 || exitCode == 3010)
        {
            string keyName = vc ? @"SOFTWARE\Microsoft\VisualStudio\12.0\VC\Runtimes\" + (name.EndsWith("64") ? "x64" : "x86")
                : @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (RegistryKey key = baseKey.CreateSubKey(keyName))
            {
                key.SetValue(vc ? "Installed" : "Release", vc ? 1 : 379893, RegistryValueKind.DWord);
            }
        }

        string logFile = args[Array.IndexOf(args, "/log") + 1];
        Directory.CreateDirectory(Path.GetDirectoryName(logFile));
        File.WriteAllLines(logFile, new[]
        {
            name + " stand-in: " + string.Join(" ", args),
            "Applying " + name + " as " + outcome,
            "Apply complete, exit code " + exitCode,
            result
        });
        return exitCode;
    }
}
