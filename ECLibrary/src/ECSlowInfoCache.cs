using System;
using System.Text;

namespace DorreVan.ECenter.ECLibrary
{
    /// <summary>
    /// What Windows' Add/Remove Programs cache (the SlowInfoCache value of ARPCache\&lt;program&gt;)
    /// knows of a program: its size and the program file. The record holds: its size (4 bytes),
    /// whether it has a name (4), the installed size (8), the last use (8), the use count (4), and
    /// the program file's path in UTF-16, ended by a zero.
    /// </summary>
    public class ECSlowInfoCache
    {
        private const int SizeOffset = 8;
        private const int NameOffset = 28;

        public ECSlowInfoCache(byte[] record)
        {
            if (record == null || record.Length < NameOffset)
            {
                return;
            }
            Size = BitConverter.ToInt64(record, SizeOffset);
            if (BitConverter.ToInt32(record, 4) != 0)
            {
                string name = Encoding.Unicode.GetString(record, NameOffset, record.Length - NameOffset);
                int end = name.IndexOf('\0');
                Name = end < 0 ? name : name.Substring(0, end);
            }
        }

        /// <summary>The program file's path; null when the cache has none.</summary>
        public string Name { get; private set; }

        /// <summary>The installed size in bytes.</summary>
        public long Size { get; private set; }
    }
}
