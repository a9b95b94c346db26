using Microsoft.Win32;

namespace MideTix
{
    public static class RegeditHelper
    {
        public static bool ExistVC2013()
        {
            return ReadDword(@"SOFTWARE\Microsoft\VisualStudio\12.0\VC\Runtimes\x86", "Installed") == 1;
        }

        public static bool ExistVC201364()
        {
            return ReadDword(@"SOFTWARE\Microsoft\VisualStudio\12.0\VC\Runtimes\x64", "Installed") == 1;
        }

        public static bool ExistNet452()
        {
            // 379893 is .NET Framework 4.5.2; every later 4.x records a higher Release.
            return ReadDword(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release") >= 379893;
        }

        // The VC++ 2013 redistributables record themselves in the 32-bit view on 64-bit Windows.
        private static int ReadDword(string keyName, string valueName)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (RegistryKey key = baseKey.OpenSubKey(keyName))
            {
                object value = key == null ? null : key.GetValue(valueName);
                return value is int ? (int)value : -1;
            }
        }
    }
}
