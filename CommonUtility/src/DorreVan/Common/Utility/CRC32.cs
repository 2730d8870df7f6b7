/*
 * Computes the standard reflected CRC-32 of a stream, a file or a byte array. The constructor
 * builds a 256-entry lookup table once. Each getCRC32 overload starts the register at 0xFFFFFFFF,
 * feeds every byte through CalcCrc32, complements the register and widens it to long, so results
 * lie in 0..4294967295. An empty input gives 0, and the ASCII bytes "123456789" give 0xCBF43926.
 */
using System;
using System.IO;

namespace DorreVan.Common.Utility
{
    /// <summary>
    /// Summary description for CRC.
    /// </summary>
    public class CRC32
    {
        /// <summary>
        /// Entry n holds the register after eight shift steps on byte value n; entry 0 is 0 and
        /// entry 1 is 0x77073096.
        /// </summary>
        protected uint[] tableCRC32_;
        public CRC32()
        {
            unchecked
            {
                // This is the official polynomial used by CRC32 in PKZip.
                const uint dwPolynomial = 0xEDB88320;
                uint i, j;

                tableCRC32_ = new uint[256];

                for(i=0;i<256;i++)
                {
                    uint dwCrc=i;
                    for(j=8; j>0; j--)
                    {
                        if ((dwCrc & 1)==1)
                        {
                            dwCrc = (dwCrc >> 1) ^ dwPolynomial;
                        }
                        else
                        {
                            dwCrc >>= 1;
                        }
                    }
                    tableCRC32_[i] = dwCrc;
                }
            }
        }

        /// <summary>
        /// Reads from the stream's current position to its end, and the stream is left open for the
        /// caller.
        /// </summary>
        public long getCRC32(System.IO.BufferedStream _obj_buff_stream)
        {
            unchecked
            {
                int  byte_read = 0;
                uint dwCrc32 = 0xFFFFFFFF;

                while((byte_read=_obj_buff_stream.ReadByte()) != -1)
                {
                    this.CalcCrc32((byte)byte_read,ref dwCrc32);
                }
                dwCrc32 = ~dwCrc32;
                return (long)dwCrc32;
            }
        }

        /// <summary>
        /// Exceptions from opening or reading are caught. If the file cannot be opened, the
        /// register is still 0xFFFFFFFF and the method returns 0, the same as for an empty file.
        /// </summary>
        public long getCRC32(String _str_file)
        {
            uint dwCrc32 = 0xFFFFFFFF;
            _str_file = System.Environment.ExpandEnvironmentVariables(_str_file);
            try
            {
                FileStream   obj_file_stream   = new FileStream(_str_file,FileMode.Open,FileAccess.Read,FileShare.Read);
                BufferedStream obj_buff_stream = new BufferedStream(obj_file_stream);
                obj_buff_stream.Seek(0,SeekOrigin.Begin);

                int  byte_read = 0;
                unchecked
                {
                    while((byte_read = obj_buff_stream.ReadByte()) != -1)
                    {
                        this.CalcCrc32((byte)byte_read, ref dwCrc32);
                    }
                }
                obj_file_stream.Close();
            }
            catch(Exception)
            {
            }
            unchecked
            {
                dwCrc32 = ~dwCrc32;
            }
            return (long)dwCrc32;
        }

        public long getCRC32(byte[] _buffer)
        {
            unchecked
            {
                uint dwCrc32 = 0xFFFFFFFF;
                for(int i=0; i<_buffer.Length; i++)
                {
                    CalcCrc32(_buffer[i], ref dwCrc32);
                }
                dwCrc32 = ~dwCrc32;
                return (long) dwCrc32;
            }
        }

        /// <summary>
        /// Because &amp; binds tighter than ^, the index is the byte XORed with the register's low
        /// eight bits, so it is always 0..255. The register then shifts right one byte and is XORed
        /// with that table entry.
        /// </summary>
        private void CalcCrc32(byte _byte_buff, ref uint _crc32_value)
        {
            unchecked
            {
                _crc32_value = (_crc32_value >> 8) ^ tableCRC32_[_byte_buff ^ _crc32_value & 0xff];
            }
        }
    }
}
