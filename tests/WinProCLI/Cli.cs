using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Tests.WinProCLI
{
    // Starts a WinPro command-line program from its own build folder (with its .config) under mono,
    // a fresh process per run as the programs are used, and returns what it printed and its exit code.
    static class Cli
    {
        public static int Run(string part, string exe, out string output, params string[] args)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, part)))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            StringBuilder line = new StringBuilder("\"" + Path.Combine(dir, part, "bin", "Debug", exe) + "\"");
            foreach (string a in args)
                line.Append(" \"").Append(a.Replace("\"", "\\\"")).Append('"');

            ProcessStartInfo psi = new ProcessStartInfo("mono", line.ToString());
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            using (Process p = Process.Start(psi))
            {
                var err = p.StandardError.ReadToEndAsync();
                output = p.StandardOutput.ReadToEnd() + err.Result;
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        // A lower-case temp file name holding "xml": Operation lower-cases the -f name before opening it.
        public static string XmlFile(string xml)
        {
            string path = Path.Combine(Path.GetTempPath(), "winprocli-" + Guid.NewGuid().ToString("N") + ".xml").ToLower();
            File.WriteAllText(path, xml);
            return path;
        }
    }
}
