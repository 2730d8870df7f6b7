/*
 * Installs the updated advisor by running setup.exe and then CopyLocContent.exe, each with a
 * hidden window, waiting for each to exit before going on. Main catches any exception from either
 * step and turns the outcome into the process exit code: 0 for success, 1 for any failure. Console
 * messages and the Enter prompt appear only when no command-line arguments are given.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace UpdateAdvisor
{
    class Program
    {
        static void Main(string[] args)
        {
            // Any argument at all makes the run silent, whatever its value, because only the
            // argument count is read.
            bool runSilent = true;
            if (args.Length < 1)
            {
                runSilent = false;
            }

            try
            {
                // Setup runs first. A non-zero exit from it throws, so CopyLocContent is skipped
                // and the exit code becomes 1.
                LaunchSetup(runSilent);
                LaunchCopyLocContent(false);

                if (!runSilent)
                {
                    Console.WriteLine("Update complete.");
                    Console.WriteLine("Press Enter to close.");
                    Console.ReadLine();
                }

                // Main returns void, so the result goes through Environment.ExitCode, which the
                // process reports when Main ends.
                System.Environment.ExitCode = 0;
            }
            catch (Exception e)
            {
                // Only display results to the screen if no parameters passed in ... if run by Visual Studio, not if called by Updater
                if (!runSilent)
                {
                    Console.WriteLine("Update failed with exception " + e.Message);
                    Console.WriteLine("Update will terminate.");

                    if (args.Length < 1)
                    {
                        Console.WriteLine("Press Enter to close.");
                        Console.ReadLine();
                    }
                }

                // Any exception from either launch ends up here. This includes Process.Start
                // throwing when setup.exe cannot be started.
                System.Environment.ExitCode = 1;
            }
        }


        private static void LaunchUninstall(bool runSilent)
        {
            if (!runSilent)
            {
                Console.WriteLine("Removing Old Advisor (if present)...");
            }

            ProcessStartInfo start = new ProcessStartInfo("AdvisorUninstaller.exe", "/MODE=nonui /LOGLEVEL=silent");
            start.CreateNoWindow = true;
            start.WindowStyle = ProcessWindowStyle.Hidden;
            start.RedirectStandardOutput = true;
            // Redirecting standard output requires UseShellExecute to be false. Otherwise
            // Process.Start throws.
            start.UseShellExecute = false;

            Process process = Process.Start(start);

            // if the process fails to run, skip it.
            if (process == null)
            {
                return;
            }

            if (!runSilent)
            {
                Console.WriteLine(process.StandardOutput.ReadToEnd());
            }
            // This waits with no timeout, so a child process that never exits keeps this method
            // blocked.
            process.WaitForExit();
        }

        private static void LaunchSetup(bool runSilent)
        {
            if (!runSilent)
            {
                Console.WriteLine("Installing Updated Advisor...");
            }

            ProcessStartInfo start = new ProcessStartInfo("setup.exe", "/s /v/qn");
            start.CreateNoWindow = true;
            start.WindowStyle = ProcessWindowStyle.Hidden;
            start.RedirectStandardOutput = true;
            start.UseShellExecute = false;

            Process process = Process.Start(start);

            // if the process fails to run, skip it.
            if (process == null)
            {
                return;
            }

            if (!runSilent)
            {
                // ReadToEnd returns only once the child closes its output, and it drains the pipe
                // first. Because of that, the child cannot stall on a full output buffer before
                // WaitForExit is reached.
                Console.WriteLine(process.StandardOutput.ReadToEnd());
            }
            process.WaitForExit();

            // a setup that fails fails the update
            if (process.ExitCode != 0)
            {
                // ExitCode can be read only after the process has exited, which is why WaitForExit
                // comes first.
                throw new Exception("setup.exe exited with code " + process.ExitCode);
            }
        }

        private static void LaunchCopyLocContent(bool runSilent)
        {
            if (!runSilent)
            {
                Console.WriteLine("Launching CopyLocContent ...");
            }

            // File.Exists resolves the relative name against the current directory. A missing tool
            // is only reported, not treated as an error, so the update can still succeed.
            if (!File.Exists("CopyLocContent.exe"))
            {
                if (!runSilent)
                {
                    Console.WriteLine("CopyLocContent.exe does not exist");
                }

                return;
            }

            ProcessStartInfo start = new ProcessStartInfo("CopyLocContent.exe");
            start.CreateNoWindow = true;
            start.WindowStyle = ProcessWindowStyle.Hidden;
            start.RedirectStandardOutput = true;
            start.UseShellExecute = false;

            Process process = Process.Start(start);

            // if the process fails to run, skip it.
            if (process == null)
            {
                return;
            }

            if (!runSilent)
            {
                Console.WriteLine(process.StandardOutput.ReadToEnd());
            }
            process.WaitForExit();
        }
    }
}
