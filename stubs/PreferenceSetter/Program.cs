// Stand-in for the usage-report preference tool (PrefSetterPath, PreferenceExecutable.exe) that
// CeeManager.launchPrefSetter runs. "PreferenceExecutable.exe 1" opts the user in to usage reports
// and "PreferenceExecutable.exe 0" out: it writes Track=1 or Track=0 into the opt-in file
// %programfiles%\MellaDor\SDP\ceement.ini that CeeManager reads. Anything else exits -1.
using System;
using System.IO;

namespace PreferenceSetterStandIn
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1 || (args[0] != "0" && args[0] != "1"))
            {
                Console.WriteLine("usage: PreferenceExecutable.exe 0|1");
                return -1;
            }
            string optInFile = Environment.ExpandEnvironmentVariables(@"%programfiles%\MellaDor\SDP\ceement.ini");
            Directory.CreateDirectory(Path.GetDirectoryName(optInFile));
            File.WriteAllText(optInFile, "[Preferences]" + Environment.NewLine + "Track=" + args[0] + Environment.NewLine);
            return 0;
        }
    }
}
