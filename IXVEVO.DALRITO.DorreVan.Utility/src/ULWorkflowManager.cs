using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace IXVEVO.DALRITO.DorreVan.Utility
{
    /// <summary>
    /// Runs the command data of one launch: a command line (string), or a program and its
    /// arguments (string[] or List&lt;string&gt;). Waits when UniversalLauncher.waitForExit asks it
    /// to, for UniversalLauncher.timeToWait milliseconds (-1: until the program exits). A failure
    /// sets UniversalLauncher.ExitCode and ExitInfo, and is thrown to the caller.
    /// </summary>
    internal class ULWorkflowManager
    {
        public void ExecuteWorkflow(ref object commandData)
        {
            ProcessStartInfo start = GetStartInfo(commandData);
            if (start == null)
            {
                Fail(Constants.BadArgumentExitCode, Constants.BadArgumentMessage, null);
            }

            start.FileName = Environment.ExpandEnvironmentVariables(start.FileName);
            start.Arguments = Environment.ExpandEnvironmentVariables(start.Arguments);
            // through the shell: documents and shortcuts open, and programs may ask for elevation
            start.UseShellExecute = true;

            Process process = null;
            try
            {
                process = Process.Start(start);
            }
            catch (Exception ex)
            {
                Fail(Constants.LaunchFailedExitCode, start.FileName + " " + ex.Message, ex);
            }

            if (process != null && UniversalLauncher.waitForExit)
            {
                using (process)
                {
                    if (!process.WaitForExit(UniversalLauncher.timeToWait))
                    {
                        Fail(Constants.TimeoutExitCode, start.FileName + " did not exit in " + UniversalLauncher.timeToWait + " ms", null);
                    }
                    UniversalLauncher.ExitCode = process.ExitCode;
                }
            }
        }

        private static ProcessStartInfo GetStartInfo(object commandData)
        {
            IList<string> programAndArgs = commandData as string[];
            if (programAndArgs == null)
            {
                programAndArgs = commandData as List<string>;
            }
            if (programAndArgs != null)
            {
                if (programAndArgs.Count == 0 || string.IsNullOrEmpty(programAndArgs[0]))
                {
                    return null;
                }
                string[] args = new string[programAndArgs.Count - 1];
                for (int i = 1; i < programAndArgs.Count; i++)
                {
                    args[i - 1] = programAndArgs[i];
                }
                return new ProcessStartInfo(programAndArgs[0], string.Join(" ", args));
            }

            string commandLine = commandData as string;
            if (commandLine == null || commandLine.Trim().Length == 0)
            {
                return null;
            }

            // "program with spaces" args, or program args
            commandLine = commandLine.Trim();
            int end = commandLine.StartsWith("\"") ? commandLine.IndexOf('"', 1) : UnquotedProgramEnd(commandLine);
            if (end < 0)
            {
                return new ProcessStartInfo(commandLine.Trim('"'), string.Empty);
            }
            string program = commandLine.Substring(0, end).Trim('"');
            return new ProcessStartInfo(program, commandLine.Substring(end + 1).Trim());
        }

        /// <summary>
        /// Where the program of an unquoted command line ends: at the first space before which the
        /// line names an existing file, -1 when the whole line does, else at its first space.
        /// </summary>
        private static int UnquotedProgramEnd(string commandLine)
        {
            for (int end = commandLine.IndexOf(' '); end >= 0; end = commandLine.IndexOf(' ', end + 1))
            {
                if (File.Exists(Environment.ExpandEnvironmentVariables(commandLine.Substring(0, end))))
                {
                    return end;
                }
            }
            return File.Exists(Environment.ExpandEnvironmentVariables(commandLine)) ? -1 : commandLine.IndexOf(' ');
        }

        private static void Fail(int exitCode, string exitInfo, Exception inner)
        {
            UniversalLauncher.ExitCode = exitCode;
            UniversalLauncher.ExitInfo = exitInfo;
            throw new InvalidOperationException(exitCode + Constants.ColonString + exitInfo, inner);
        }
    }
}
