using System;
using System.IO;

namespace MacMBoxExport.Tests
{
    /// <summary>
    /// Points HOME (and so Desktop and the application-data folder) at a temp folder with a
    /// Desktop folder, so logs, the report and the licence file stay inside it.
    /// </summary>
    static class TestHome
    {
        static readonly object Gate = new object();
        static string home;

        public static string Use()
        {
            lock (Gate)
            {
                if (home == null)
                {
                    home = NewHome();
                    Environment.SetEnvironmentVariable("HOME", home);
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
                }
                return home;
            }
        }

        public static string NewHome()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mbxtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "Desktop"));
            return dir;
        }
    }
}
