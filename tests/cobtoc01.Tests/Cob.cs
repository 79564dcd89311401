using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace cobtoc01.Tests
{
    //runs the built translator and the Perl it writes, each as a process in a new folder
    public static class Cob
    {
        public static readonly string Root = FindRoot(AppContext.BaseDirectory);

        static string FindRoot(string d)
        {
            while (!Directory.Exists(Path.Combine(d, "stubs"))) d = Path.GetDirectoryName(d);
            return d;
        }

        public static string Exec(string dir, string exe, string args, string outfile = null)
        {
            var p = new ProcessStartInfo(exe, args) { WorkingDirectory = dir, RedirectStandardOutput = true };
            if (outfile != null) p.Environment["OUTFILE"] = outfile;
            using var proc = Process.Start(p);
            var o = proc.StandardOutput.ReadToEndAsync();
            if (!proc.WaitForExit(60000)) proc.Kill();
            return o.Result.Replace("\r", "");
        }

        //translates NAME.txt in dir to NAME.pl and returns what the translator printed
        public static string Translate(string dir, string name)
        {
            string dll = Path.Combine(AppContext.BaseDirectory, "cobtoc01.dll");
            return Exec(dir, "dotnet", $"{dll} {name}.txt {name}.pl");
        }

        public static string Perl(string dir, string name, string outfile = null)
        {
            return Exec(dir, "perl", $"-I. -I{Path.Combine(Root, "stubs")} {name}.pl", outfile);
        }

        //a new folder holding t.txt (data lines, procedure division, procedure lines) and an empty t_dd.pl
        public static string Write(string data, string proc)
        {
            string dir = Directory.CreateTempSubdirectory("cobtoc01").FullName;
            File.WriteAllText(Path.Combine(dir, "t.txt"), data + "procedure division\n" + proc);
            File.WriteAllText(Path.Combine(dir, "t_dd.pl"), "1;\n");
            return dir;
        }

        //translates and runs the program, returns what the Perl printed
        public static string Run(string data, string proc)
        {
            string dir = Write(data, proc);
            Assert.Equal("", Translate(dir, "t"));
            return Perl(dir, "t");
        }
    }
}
