// Stand-in for the usage-report uploader (CeeAppPath, HPCee.exe) that the usage log writer (001)
// starts with its application id once a report (*.cee) is written, and asks "<app> isenabled".
// It sends nothing anywhere: it says so, and answers that uploading is not enabled (exit code 0).
using System;

namespace CeeUploaderStandIn
{
    class Program
    {
        static int Main(string[] args)
        {
            Console.WriteLine("Usage-report uploader stand-in: nothing sent (arguments: " + string.Join(" ", args) + ")");
            return 0;
        }
    }
}
