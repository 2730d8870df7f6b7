// Stand-in for setup.exe, the outside installer that UpdateAdvisor (016) runs with "/s /v/qn".
// It installs nothing: it says that it stands in, with the arguments it was given, and exits 0.
using System;

namespace SetupStandIn
{
    class Program
    {
        static int Main(string[] args)
        {
            Console.WriteLine("setup.exe stand-in: nothing installed (arguments: " + string.Join(" ", args) + ")");
            return 0;
        }
    }
}
