/*
 * Runs the built CopyLocContent and UpdateAdvisor executables as child processes under mono, each
 * against a fresh temporary folder, and checks their exit codes, the files they copy and the text
 * they print. The constructor creates each test's own work folder, and Dispose deletes it with
 * everything in it. RunMono is the only way these tests start a tool: it sets the working folder,
 * points MONO_CONFIG at the file MonoConfig finds, and sets the locale so the tool's choice of
 * language folder can be steered. SourceTree builds the language folders the copy tool reads.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace DorreVan.Tests
{
    /// <summary>CopyLocContent (004) and UpdateAdvisor (016), run under Mono as their users run them.</summary>
    public class ConsoleToolsTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name gives each test instance its own folder under the temp path.
        /// </summary>
        readonly string work = Path.Combine(Path.GetTempPath(), "dv-tools-" + Guid.NewGuid().ToString("N"));

        public ConsoleToolsTests() { Directory.CreateDirectory(work); }

        /// <summary>
        /// Deleted recursively, together with anything the tools wrote into it.
        /// </summary>
        public void Dispose() { Directory.Delete(work, true); }

        /// <summary>
        /// Built executables are looked up in the test assembly's own folder.
        /// </summary>
        static string Bin(string file) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file); }

        static string MonoConfig()
        {
            // Walks up from the test assembly's folder toward the filesystem root and takes the
            // first ancestor that holds stubs/out/mono-config; if no ancestor holds it, the
            // exception tells which build script to run.
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string config = Path.Combine(dir.FullName, "stubs", "out", "mono-config");
                if (File.Exists(config)) return config;
            }
            throw new FileNotFoundException("stubs/out/mono-config: run stubs/kernel32/build.sh first");
        }

        /// <summary>
        /// Quotes the executable path so a path with spaces stays one argument, but appends args as
        /// given, so callers quote their own paths; returns the exit code and hands back everything
        /// written to standard output.
        /// </summary>
        static int RunMono(string dir, string exe, string args, string lang, out string output)
        {
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + args);
            start.WorkingDirectory = dir;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            // Standard input is redirected and then closed at once, so a child that reads input
            // sees end of stream instead of waiting on the console.
            start.RedirectStandardInput = true;
            start.EnvironmentVariables["MONO_CONFIG"] = MonoConfig();
            // Both variables are set because LC_ALL overrides LANG, so an inherited LC_ALL could
            // otherwise decide the locale.
            start.EnvironmentVariables["LANG"] = lang;
            start.EnvironmentVariables["LC_ALL"] = lang;
            using (Process p = Process.Start(start))
            {
                p.StandardInput.Close();
                // Reading all output before WaitForExit keeps a child that fills the pipe buffer
                // from blocking while the test waits for it.
                output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        // the language folders lie in the business unit's folder, LangRes_CPC unless the registry names another
        string SourceTree(params string[] folders)
        {
            string root = Path.Combine(work, "LangRes");
            foreach (string folder in folders)
            {
                // A name with the LangRes_ prefix is placed directly under root, and any other
                // name goes under LangRes_CPC; sub/from.txt holds the name given, so a test can
                // tell which folder was copied. Example: "es" gives
                // root/LangRes_CPC/es/sub/from.txt containing "es".
                string unit = folder.StartsWith("LangRes_") ? "" : "LangRes_CPC";
                Directory.CreateDirectory(Path.Combine(root, unit, folder, "sub"));
                File.WriteAllText(Path.Combine(root, unit, folder, "sub", "from.txt"), folder);
            }
            return root;
        }

        /// <summary>
        /// The locale picks the folder: es_MX has an exact match; es_AR has none, so the expected
        /// result is the language-only es; fr_FR matches neither and ends at en_us.
        /// </summary>
        [Theory]
        [InlineData("es_MX.UTF-8", "es_MX")]
        [InlineData("es_AR.UTF-8", "es")]
        [InlineData("fr_FR.UTF-8", "en_us")]
        public void CopyLocContent_CopiesTheBestFittingFolder(string lang, string expected)
        {
            string root = SourceTree("es_MX", "es", "en_us");
            string dest = Path.Combine(work, "dest");
            string output;
            Assert.Equal(0, RunMono(work, Bin("CopyLocContent.exe"), "\"" + root + "\" \"" + dest + "\"", lang, out output));
            Assert.Equal(expected, File.ReadAllText(Path.Combine(dest, "sub", "from.txt")));
        }

        [Fact]
        public void CopyLocContent_ExitsOneWhenNoFolderFitsAndTwoWhenTheCopyFails()
        {
            string output;
            string dest = Path.Combine(work, "dest");
            // With only a de folder and a French locale nothing fits, so the expected exit code is
            // 1 and the destination must not be created.
            Assert.Equal(1, RunMono(work, Bin("CopyLocContent.exe"), "\"" + SourceTree("de") + "\" \"" + dest + "\"", "fr_FR.UTF-8", out output));
            Assert.False(Directory.Exists(dest));

            // A plain file already sitting at the destination path makes the copy fail, which the
            // tool is expected to report with exit code 2.
            File.WriteAllText(dest, "a file where the folder should go");
            Assert.Equal(2, RunMono(work, Bin("CopyLocContent.exe"), "\"" + SourceTree("en_us") + "\" \"" + dest + "\"", "fr_FR.UTF-8", out output));
        }

        [Fact]
        public void CopyLocContent_TakesTheBusinessUnitFromTheRegistry()
        {
            // The finally block removes only the GBU value set here; the key itself stays.
            const string systemProperties = @"Software\Velvito-Calmelix\System Properties";
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(systemProperties))
                key.SetValue("GBU", "BNB");
            try
            {
                // An en_us folder exists both under the default LangRes_CPC and under LangRes_BNB,
                // so the copied from.txt shows which business unit the tool chose.
                string root = SourceTree("en_us", Path.Combine("LangRes_BNB", "en_us"));
                string dest = Path.Combine(work, "dest");
                string output;
                Assert.Equal(0, RunMono(work, Bin("CopyLocContent.exe"), "\"" + root + "\" \"" + dest + "\"", "en_US.UTF-8", out output));
                Assert.Equal(Path.Combine("LangRes_BNB", "en_us"), File.ReadAllText(Path.Combine(dest, "sub", "from.txt")));
            }
            finally
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(systemProperties, true))
                    key.DeleteValue("GBU");
            }
        }

        [Fact]
        public void UpdateAdvisor_RunsSetupThenCopyLocContent()
        {
            // All three executables are copied into work, which is the folder UpdateAdvisor runs
            // in, and marked executable so they can be started directly.
            foreach (string exe in new[] { "UpdateAdvisor.exe", "setup.exe", "CopyLocContent.exe" })
            {
                File.Copy(Bin(exe), Path.Combine(work, exe));
                Process.Start("chmod", "+x \"" + Path.Combine(work, exe) + "\"").WaitForExit();
            }
            string output;
            Assert.Equal(0, RunMono(work, Path.Combine(work, "UpdateAdvisor.exe"), "", "en_US.UTF-8", out output));
            // Checks the order: both markers must be present and the copy tool's line must come
            // after setup's line; the full output is the failure message.
            int setup = output.IndexOf("setup.exe stand-in: nothing installed (arguments: /s /v/qn)");
            int copy = output.IndexOf("Should return 1 - no subdir");
            Assert.True(setup >= 0 && copy > setup, output);
            Assert.Contains("Update complete.", output);

            // a setup that fails fails the update
            File.WriteAllText(Path.Combine(work, "setup.exe"), "#!/bin/sh\nexit 3\n");
            // setup.exe is now a shell script that exits with 3, and UpdateAdvisor is expected to
            // exit with 1 and print that the update failed.
            Assert.Equal(1, RunMono(work, Path.Combine(work, "UpdateAdvisor.exe"), "", "en_US.UTF-8", out output));
            Assert.Contains("Update failed", output);
        }
    }
}
