/*
 * Computes a table-driven CRC-32 of a stream, string or byte array, processing bits least
 * significant first. The constructor builds a 256-entry lookup table once per instance. Each
 * public method starts from all ones, folds in one byte at a time through CalcCrc32, and
 * complements the result.
 */
using System;
using System.IO;


namespace DorreVan.Common.Ceement.CeeWriter
{
    /// <summary>
    /// CRC 32 calculation utility.
    /// </summary>
    public class CRC32Util
    {
        protected uint[] tableCRC32_;
        
        /// <summary>
        /// Constructor
        /// </summary>
        public CRC32Util()
        {
            tableCRC32_=new uint[256];                      
            
            uint cur;
            const uint POLYNOMIAL = 0xEDB88320;

            // Entry i is the result of shifting byte i right eight times, xoring in the polynomial
            // whenever a set low bit drops out.
            for (int i=0;i!=256;i++)
            {
                cur = (uint)i;
                for(int j=8;j>0;j--)
                {
                    if ((cur & 0x1)==0x1)
                    {
                        cur = (cur >> 1 ) ^ POLYNOMIAL;
                    }
                    else
                    {
                        cur >>= 1;
                    }
                }
                
                tableCRC32_[i]=cur;
            }
        }
        
        /// <summary>
        /// calculate CRC 32
        /// </summary>
        /// <param name="_obj_buff_stream"> a BufferedStream stream targer</param>
        /// <returns>crc 32 result</returns>
        public long getCRC32(BufferedStream _obj_buff_stream)
        {
            // Reads from the current position to the end, so callers rewind first, and the stream
            // is left at its end.
            int read = 0;
            uint _crc32_value=0xFFFFFFFF;
            
            //started calculate crc 32
            while((read=_obj_buff_stream.ReadByte())!=-1)
            {
                CalcCrc32((byte)read,ref _crc32_value);
            }            
            
            // The complement gives a value from 0 to 2^32 - 1, returned as a non-negative long;
            // empty input gives ~0xFFFFFFFF = 0.
            return ~_crc32_value;            
        }
        
        /// <summary>
        /// calculate CRC 32
        /// </summary>
        /// <param name="_str_buff">string target</param>
        /// <returns>CRC 32 value</returns>
        public long getCRC32(String _str_buff)
        {
            uint _crc32_value=0xFFFFFFFF;
            
            for(int i=0;i<_str_buff.Length;i++)
            {
                // Each char is cast to byte, so only its low 8 bits are used.
                CalcCrc32((byte)_str_buff[i],ref _crc32_value);
            }
            
            return ~_crc32_value;
        }
        
        
        /// <summary>
        /// calculate CRC 32
        /// </summary>
        /// <param name="_buffer">byte array target</param>
        /// <returns>CRC 32 value</returns>
        public long getCRC32(byte[] _buffer)
        {
            uint _crc32_value=0xFFFFFFFF;
            
            for(int i=0;i<_buffer.Length;i++)
            {
                CalcCrc32(_buffer[i],ref _crc32_value);
            }
            
            return ~_crc32_value;
        }
        /// <summary>
        /// calculate CRC 32
        /// </summary>
        /// <param name="_byte_buff">target value</param>
        /// <param name="_crc32_value">CRC 32 value</param>
        private void CalcCrc32(byte _byte_buff,ref uint _crc32_value)
        {
            // Xors the byte with the low 8 bits of the running value to pick a table entry, then
            // xors that entry with the value shifted right by 8.
            _crc32_value=(_crc32_value >> 8)^ tableCRC32_[(_byte_buff ^ _crc32_value) & 0xFF];
        }
    }
}
