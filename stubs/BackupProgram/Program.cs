// Stand-in for the machine's backup program, whose state the backup monitor (014 BackupManager)
// reports. It copies nothing: it keeps a backup program's state where the monitor reads it,
// HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsBackup.
//   BackupProgram.exe /install     the program is there: its backup command (RunCommand), not configured
//   BackupProgram.exe /configure   a backup is set up (Configured), the next one is due in a week
//   BackupProgram.exe /backup      a backup runs and succeeds now
//   BackupProgram.exe              prints the state
using System;
using System.Globalization;
using Microsoft.Win32;

namespace BackupProgramStandIn
{
    class Program
    {
        const string StateKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsBackup";

        static int Main(string[] args)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(StateKey))
            {
                string now = DateTime.Now.ToString("o", CultureInfo.InvariantCulture);
                string nextWeek = DateTime.Now.AddDays(7).ToString("o", CultureInfo.InvariantCulture);
                switch (args.Length == 0 ? string.Empty : args[0].ToLowerInvariant())
                {
                    case "/install":
                        key.SetValue("RunCommand", "\"" + typeof(Program).Assembly.Location + "\" /backup");
                        key.SetValue("Configured", 0, RegistryValueKind.DWord);
                        break;
                    case "/configure":
                        key.SetValue("Configured", 1, RegistryValueKind.DWord);
                        key.SetValue("NextScheduledBackup", nextWeek);
                        break;
                    case "/backup":
                        key.SetValue("LastBackupDate", now);
                        key.SetValue("LastSuccessfulBackup", now);
                        key.SetValue("NextScheduledBackup", nextWeek);
                        break;
                    case "":
                        break;
                    default:
                        Console.WriteLine("usage: BackupProgram.exe [/install | /configure | /backup]");
                        return 1;
                }
                foreach (string name in key.GetValueNames())
                {
                    Console.WriteLine(name + "=" + key.GetValue(name));
                }
            }
            return 0;
        }
    }
}
