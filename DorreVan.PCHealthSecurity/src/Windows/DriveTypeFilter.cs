/*
 * Tests a drive's type. Each method casts its untyped argument to DiskInformation and compares its
 * Type with one System.IO.DriveType value, so each method fits a Predicate<object> delegate.
 */
using System;
using System.IO;
using DorreVan.Common.SystemStatus;

namespace DorreVan.PCHealthSecurity.Windows
{
    public class DriveTypeFilter
    {

        /// <summary>
        /// The argument must be a DiskInformation. For any other object or null, the as-cast yields
        /// null and reading Type throws NullReferenceException. The same holds for every method
        /// below.
        /// </summary>
        public bool IsTypeUnknown(object o)
        {
            DiskInformation obj = o as DiskInformation;
            return (obj.Type == DriveType.Unknown);
        }

        public bool IsTypeNoRootDirectory(object o)
        {
            DiskInformation obj = o as DiskInformation;
            return (obj.Type == DriveType.NoRootDirectory);
        }

        public bool IsTypeRemovable(object o)
        {
            DiskInformation obj = o as DiskInformation;
            return (obj.Type == DriveType.Removable);
        }

        public bool IsTypeFixed(object o)
        {
            DiskInformation obj = o as DiskInformation;
            return (obj.Type == DriveType.Fixed);
        }

        public bool IsTypeNetwork(object o)
        {
            DiskInformation obj = o as DiskInformation;
            return (obj.Type == DriveType.Network);
        }

        public bool IsTypeCDRom(object o)
        {
            DiskInformation obj = o as DiskInformation;
            return (obj.Type == DriveType.CDRom);
        }

        public bool IsTypeRam(object o)
        {
            DiskInformation obj = o as DiskInformation;
            return (obj.Type == DriveType.Ram);
        }
    }
}
