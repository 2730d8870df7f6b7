/*
 * Declares Windows kernel32 bindings for looking up the user's geographic location, plus enums
 * holding the numeric codes those calls take; a caller gets an ID from GetUserGeoID and passes it
 * to GetGeoInfo.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace CopyLocContent
{
    public class CInteropServices
    {
        public enum SYSGEOCLASS : uint
        {
            GEOCLASS_NATION = 16,
            GEOCLASS_REGION = 14
        }

        public enum SYSGEOTYPE : uint
        {
            GEO_NATION = 0x0001,
            GEO_LATITUDE = 0x0002,
            GEO_LONGITUDE = 0x0003,
            GEO_ISO2 = 0x0004,
            GEO_ISO3 = 0x0005,
            GEO_RFC1766 = 0x0006,
            GEO_LCID = 0x0007,
            GEO_FRIENDLYNAME = 0x0008,
            GEO_OFFICIALNAME = 0x0009,
            GEO_TIMEZONES = 0x000A,
            GEO_OFFICIALLANGUAGES = 0x000B
        }

        /// <summary>
        /// GetGeoInfo's language parameter is Int32, so these values need a cast when passed;
        /// NEUTRAL (0) lets Windows choose the language.
        /// </summary>
        public enum LANGID: ushort
        {
            NEUTRAL = 0x0000,
            en_US = 1033,
        }

        /// <summary>
        /// Auto marshals as Unicode on current Windows; cchData is the StringBuilder capacity in
        /// characters, and a return of 0 means failure.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public extern static int GetGeoInfo(
                                int GeoId,
                                SYSGEOTYPE GeoType,
                                [MarshalAs(UnmanagedType.LPTStr)]StringBuilder lpGeoData,
                                int cchData,
                                Int32 language);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public extern static int GetUserGeoID(
                                SYSGEOCLASS GeoClass);
    }
}
