/*
 * Runs a configured tool workflow through one shared launcher instance and records failure status
 * in static fields. Both Launch overloads reject null command data: they set exit code 8002, put a
 * message in front of the existing exit info, and throw. Otherwise they clear the exit code and
 * info and pass the command data by reference to a new ULWorkflowManager. The three-argument
 * overload also stores its wait flag and time limit in static fields while the workflow runs, then
 * sets them back to false and -1, also when the workflow fails. All of this state is static, so every caller shares the same
 * exit status and wait settings.
 */
using System;

namespace IXVEVO.DALRITO.DorreVan.Utility
{
    /// <summary>
    /// Generic tools runner that can be used in other tools and wrapper API
    /// </summary>
    public class UniversalLauncher
    {
        #region Private members
        /// <summary>
        /// Stays null until the first read of Instance creates it.
        /// </summary>
        private static UniversalLauncher instance = null;

        /// <summary>
        /// prevent user to public create a new instance
        /// </summary>
        private UniversalLauncher()
        {
        }
        #endregion

        #region Public methods
        /// <summary>
        /// return unique static global instance
        /// </summary>
        public static UniversalLauncher Instance
        {
            get
            {
                if (instance == null)
                {
                    // Only the first access builds the instance, and every later access returns
                    // that same object.
                    instance = new UniversalLauncher();
                }
                return instance;
            }
        }

        /// <summary>
        /// The tools runner exit code if failed
        /// EXIT CODE
        /// </summary>
        public static int ExitCode
        {
            get { return exitCode; }
            set { exitCode = value; }
        }
        #endregion

        /// <summary>
        /// The tools runner exit information if failure
        /// </summary>
        public static string ExitInfo
        {
            get { return exitInfo; }
            set { exitInfo = value; }
        }

        #region Public static values
        /// <summary>
        /// The default exit code
        /// </summary>
        public static int exitCode = 0;

        /// <summary>
        /// The exit information
        /// </summary>
        public static string exitInfo = null;
        #endregion

        #region public methods
        /// <summary>
        /// Launch the tools
        /// </summary>
        /// <param name="commandData">Command data defined in config file.</param>
        public void Launch(object commandData)
        {
            if (commandData != null)
            {
                // Initialize to no failure
                ExitCode = 0;
                // A successful launch leaves ExitInfo as an empty string, not null.
                ExitInfo = "";

                new ULWorkflowManager().ExecuteWorkflow(ref commandData);
            }
            else
            {
                ExitCode = 8002;
                // ExitInfo is not cleared on this path, so the message goes in front of whatever
                // the last launch left. After a successful launch that is the empty string, so the
                // result is the message plus a newline.
                ExitInfo = Constants.NullArgumentMessage + Environment.NewLine + ExitInfo;
                // The exception message joins the code and the info, so it starts with 8002, then
                // the colon string, then the info text.
                throw new ArgumentNullException(ExitCode + Constants.ColonString + ExitInfo);
            }
        }

        /// <summary>
        /// Launch the tools
        /// </summary>
        /// <param name="commandData">Command data defined in config file.</param>
        /// <param name="waitForExit">Whether wait for the application to exit</param>
        /// <param name="timeToWait">Time to wait for the application exit, only when waitForExit is true</param>
        public void Launch(object commandData, bool waitForExit, int timeToWait)
        {
            if (commandData != null)
            {
                // Initialize to no failure
                ExitCode = 0;
                ExitInfo = "";
                UniversalLauncher.waitForExit = waitForExit;
                // When not waiting, the limit is forced to -1 whatever was passed, so Launch(data,
                // false, 5000) stores -1.
                UniversalLauncher.timeToWait = waitForExit ? timeToWait : -1;

                try
                {
                    new ULWorkflowManager().ExecuteWorkflow(ref commandData);
                }
                finally
                {
                    // Reset to default, don't waitForExit
                    UniversalLauncher.waitForExit = false;
                    // Restores the starting defaults, so a later one-argument launch sees no wait
                    // setting, whether or not this one succeeded.
                    UniversalLauncher.timeToWait = -1;
                }
            }
            else
            {
                ExitCode = 8002;
                ExitInfo = Constants.NullArgumentMessage + Environment.NewLine + ExitInfo;
                throw new ArgumentNullException(ExitCode + Constants.ColonString + ExitInfo);
            }
        }
        #endregion

        #region Public static values
        /// <summary>
        /// Starts as false, and only the three-argument Launch changes it.
        /// </summary>
        public static bool waitForExit = false;

        /// <summary>
        /// Holds -1 whenever no wait is requested.
        /// </summary>
        public static int timeToWait = -1;
        #endregion
    }
}
