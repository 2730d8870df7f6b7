/*
 * Asks the security status COM server to run a command, then tries to bring the resulting program
 * window to the front. The outcome depends on the transaction value the server returns and on
 * whether a marker file exists under a folder read from the registry. A static check also queries
 * two server properties to decide whether the product answers at all.
 */
using System;
using DorreVan.Common.Utility;
using DorreVan.Common.ActionHandler;
using SecurityStatusServer;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Win32;

namespace DorreVan.Common.SystemStatus
{
    /// <summary>
    /// Class to handle the symantec action
    /// </summary>
    public class SymantecActionHandler : ActionHandlerBase
    {
        /// <summary>
        /// Key under which the SecurityManager constructor registers this handler when none is
        /// configured.
        /// </summary>
        public const string ACTION_TYPE = "symantec";

        /// <summary>
        /// Constructor
        /// </summary>
        public SymantecActionHandler() { }

        /// <summary>
        /// Execute command. Brings up the Symantec-provided GUI.
        /// 
        /// The _parameter argument needs to be a List object whose items are:
        ///   index 0:  a HPInternetSecurityStatus object,
        ///   index 1:  a StatusCommand (integer),
        ///   index 2:  the guid of this package (from the Descriptor node).
        /// </summary>
        /// <param name="_parameter"></param>
        public override void Execute(object _parameter)
        {

            String nameOfExecutable = null;
            object returnObject;
            int ServiceTransaction;

            // The casts throw InvalidCastException, and the indexer ArgumentOutOfRangeException,
            // when the parameter list does not match the documented layout.
            List<object> parameterList = (List<object>)_parameter;
            HPInternetSecurityStatus isStatusObject = (HPInternetSecurityStatus)parameterList[0];
            int StatusCommand = (int)parameterList[1];
            Guid guid = (Guid)parameterList[2];

            ((IHPOnlineProtectionStatus)isStatusObject).StatusRequest(StatusCommand, 0, null, ref guid, out returnObject, out ServiceTransaction);
            // When the transaction value is nonzero, the handler looks for the marker file. If the
            // path is known and the file is absent, it opens a shortcut through the exe handler
            // and then waits for the InstStub process. If the path is unknown or the file exists,
            // it waits for nothing. A zero transaction waits for ccSvcHst instead.
            if (ServiceTransaction != 0)
            {
                string tPath = getFinalizedFilePath();
                if (tPath != null)
                {
                    System.IO.FileInfo targetFile = new System.IO.FileInfo(tPath);
                    if (!targetFile.Exists)
                    {
                        // GetActionHandler can throw ActionHandlerNotRegistered when no exe
                        // handler is configured, as the SecurityManager constructor also allows
                        // for.
                        IActionHandler exeActionHandler = ActionManager.GetActionHandler("exe");
                        exeActionHandler.Execute(@"c:\programdata\Microsoft\Windows\Start Menu\Programs\Norton Internet Security\Norton Internet Security.lnk");
                        nameOfExecutable = "InstStub";
                    }
                }
            }
            else
            {
                nameOfExecutable = "ccSvcHst";
            }

            if (nameOfExecutable != null)
            {
                // Release the thread for a while to allow Foreground program to take focus.
                for (int tryCount = 0; tryCount < 30; tryCount++ )
                {
                    // Polls up to 30 times at 300 ms each, about 9 seconds in all. The first
                    // process with that name whose main window title is non-empty is brought
                    // forward, and the method returns. If none appears, the method returns without
                    // doing anything more.
                    System.Threading.Thread.Sleep(300);
                    Process[] candidates = Process.GetProcessesByName(nameOfExecutable);
                    foreach (Process candidate in candidates)
                    {
                        IntPtr upperWindow = candidate.MainWindowHandle;
                        if (!String.IsNullOrEmpty(candidate.MainWindowTitle))
                        {
                            CInteropServices.SetForegroundWindow(upperWindow);
                            return;
                        }
                    }
                }
            }
        }

        public override string ActionType
        {
            get { return ACTION_TYPE; }
        }

        /// <summary>
        /// Returns the path of the Norton install marker file, or null if the install cache folder is unknown.
        /// </summary>
        /// <returns></returns>
        private static string getFinalizedFilePath()
        {
            string finalizedFilePath = null;
            string installCacheDir = null;

            // A missing key or value leaves the directory null.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Norton\{0C55C096-0F1D-4F28-AAA2-85EF591126E7}\Common Client\PathExpansionMap"))
            {
                if (key != null)
                {
                    installCacheDir = (string)key.GetValue("INSTALLCACHEDIR");
                }
            }

            // Fall back to the 32-bit view on 64-bit systems
            if (installCacheDir == null)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Norton\{0C55C096-0F1D-4F28-AAA2-85EF591126E7}\Common Client\PathExpansionMap"))
                {
                    if (key != null)
                    {
                        installCacheDir = (string)key.GetValue("INSTALLCACHEDIR");
                    }
                }
            }

            if (installCacheDir != null)
            {
                // When neither registry view yields a directory, the result is null and Execute
                // skips the file check.
                finalizedFilePath = installCacheDir + @"\finalzed.dat";
            }
            return finalizedFilePath;
        }

        /// <summary>
        /// Determine if Symantec actually is active on this machine...
        /// </summary>
        /// <returns></returns>
        public static bool IsSymantecProductInstalled(HPInternetSecurityStatus symantecServer)
        {
            // Either of the two property queries returning SYM_OK counts as installed; any other
            // result, or any exception thrown during the queries, gives false.
            try
            {
                IS_ERROR_CODES errorCode;
                IS_STATUS_CODES propertyValue;

                errorCode = SecurityApplication.GetSymantecProperty(symantecServer, (IS_STATUS_COMMANDS)515, out propertyValue);

                    if (errorCode == IS_ERROR_CODES.SYM_OK)
                        return true;

                // The first check returned an error, try the second property.
                errorCode = SecurityApplication.GetSymantecProperty(symantecServer, (IS_STATUS_COMMANDS)522, out propertyValue);

                    if (errorCode == IS_ERROR_CODES.SYM_OK)
                        return true;

                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
