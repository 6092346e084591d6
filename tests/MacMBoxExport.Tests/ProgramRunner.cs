using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using MacMBoxExport;

namespace MacMBoxExport.Tests
{
    /// <summary>
    /// Starts the built program as its users run it, with HOME at a temp folder with a Desktop
    /// folder, writes the console commands to it and returns what it printed.
    /// </summary>
    public sealed class ProgramRunner
    {
        public readonly string Home = TestHome.NewHome();

        public ProgramRunner()
        {
            // The run report's loop steps by a number of the hidden table, which reads as 0 here,
            // so it never ends: its file is pointed at /dev/null to keep the disk.
            string productDir = Path.Combine(Desktop, ConstantsDll.PRODUCTROOTDIR, ConstantsDll.PRODUCTNAMEDIR);
            Directory.CreateDirectory(productDir);
            File.CreateSymbolicLink(Path.Combine(productDir, "SavingLog.txt"), "/dev/null");
        }

        public string Desktop => Path.Combine(Home, "Desktop");

        /// <summary>
        /// A folder put before PATH for the program (one holding a recording opener), or null.
        /// </summary>
        public string PathPrefix;

        public static string ProgramDll
        {
            get
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                string tfm = dir.Name, config = dir.Parent.Name;
                while (!File.Exists(Path.Combine(dir.FullName, "MacMBoxExport.sln")))
                    dir = dir.Parent;
                return Path.Combine(dir.FullName, "002_MacMBoxExport", "bin", config, tfm, "MacMBoxExport.dll");
            }
        }

        public string Run(params string[] commands)
        {
            var info = new ProcessStartInfo("dotnet", "\"" + ProgramDll + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = Home
            };
            info.Environment["HOME"] = Home;
            info.Environment.Remove("XDG_CONFIG_HOME");
            if (PathPrefix != null)
                info.Environment["PATH"] = PathPrefix + Path.PathSeparator + info.Environment["PATH"];
            using (var process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                process.StandardInput.Write(string.Join("\n", commands) + "\n");
                process.StandardInput.Close();
                var output = process.StandardOutput.ReadToEndAsync();
                if (!process.WaitForExit(240000))
                {
                    process.Kill(true);
                    throw new TimeoutException("The program did not end:\n" + output.Result);
                }
                return output.Result + error.Result;
            }
        }

        /// <summary>
        /// Every line of the error logs the program wrote under Desktop.
        /// </summary>
        public string ErrorLog()
        {
            return string.Join("\n", Directory.GetFiles(Desktop, "*.txt", SearchOption.AllDirectories)
                .Where(f => !f.EndsWith("SavingLog.txt")).Select(File.ReadAllText));
        }
    }
}
