namespace IXVEVO.DALRITO.DorreVan.Utility
{
    /// <summary>
    /// Texts and codes the launcher reports through UniversalLauncher.ExitCode and ExitInfo.
    /// </summary>
    public static class Constants
    {
        public const string ColonString = ":";

        public const string NullArgumentMessage = "The command data is null.";

        public const string BadArgumentMessage = "The command data is neither a command line, nor a program with its arguments.";

        /// <summary>Set when the command data has no form the workflow knows.</summary>
        public const int BadArgumentExitCode = 8001;

        /// <summary>Set when the program cannot be started.</summary>
        public const int LaunchFailedExitCode = 8003;

        /// <summary>Set when the program did not exit in the time waited for.</summary>
        public const int TimeoutExitCode = 8004;
    }
}
