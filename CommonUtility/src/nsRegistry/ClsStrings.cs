/*
 * Shared registry path strings, including the backslash that MetOpenKey splits paths on.
 */
namespace nsRegistry
{
    public class ClsStrings
    {
        public ClsStrings()
        { }



        public static string strHPSP = @"HKEY_LOCAL_MACHINE\SOFTWARE\MellaDor\System Properties";

        public static string strPatBS = @"\";




    }

}
