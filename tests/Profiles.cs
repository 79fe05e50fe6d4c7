using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Points the application data folder (XDG_CONFIG_HOME under Mono) at a temporary directory
    /// for the whole run, and writes or removes the driver's profile there.
    /// </summary>
    public static class Profiles
    {
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "ns5000z-tests-" + Guid.NewGuid().ToString("N"));

        static Profiles()
        {
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Dir);
        }

        public static string IniFile
        {
            get { return Path.Combine(Dir, "Aries", "NS5000Z.ini"); }
        }

        /// <summary>Writes the profile with the given elements; null removes the file.</summary>
        public static void Write(string elements)
        {
            if (File.Exists(IniFile)) File.Delete(IniFile);
            if (elements == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(IniFile));
            File.WriteAllText(IniFile, "<?xml version=\"1.0\"?>\n<MyProfile>" + elements + "</MyProfile>\n");
        }
    }
}
