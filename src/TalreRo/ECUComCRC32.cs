using Android.OS;
using Android.Widget;
using Java.Util;
using System;
using Xamarin.Forms;

namespace TalreRo
{
    public class ECUComCRC32
    {
        /**
        * Fast Table-lookup CRC32
        */
        static uint[] CrcTable = {
    0x00000000, 0x04C11DB7, 0x09823B6E, 0x0D4326D9,
    0x130476DC, 0x17C56B6B, 0x1A864DB2, 0x1E475005,
    0x2608EDB8, 0x22C9F00F, 0x2F8AD6D6, 0x2B4BCB61,
    0x350C9B64, 0x31CD86D3, 0x3C8EA00A, 0x384FBDBD
    };

        /**
        * Calculates the CRC32 used in the checksum calculation.
        *
        * @param data The data over which the CRC is calculated.
        * @param length The length in bytes over which the CRC is calculated.
        * @return The calculated CRC (only the lower 16 bits are used) 
        */

        public static UInt16 Get_CRC_Lower16(byte[] data, int length)
        {
            return (UInt16)(ECUComCRC32.Get_CRC(data, length) & 0xffff);
        }


        public static uint Get_CRC(byte[] data, int length)
        {
            uint result = 0xffffffff;
            int end = length / 4;
            for (int i = 0; i < end; ++i)
                result = CRCWORD(BitConverter.ToUInt32(data, i * 4), result);

            int rest = length % 4;
            if (rest != 0)
            {
                byte[] dataarray = new byte[4];
                int startindex = (length / 4) * 4;

                for (int i = 0; i < 4; i++)
                {
                    if (rest > i)
                    {
                        dataarray[i] = data[startindex + i];
                    }
                    else
                    {
                        dataarray[i] = 0;
                    }
                }
                result = CRCWORD(BitConverter.ToUInt32(dataarray, 0), result);
            }
            return result;
        }

        /* Calculates CRC on 4 data bytes */
        private static uint CRCWORD(uint Data, uint Crc)
        {

            /* XOR in the Data into the CRC bits */
            Crc ^= Data;

            /* Process 32-bits, 4 at a time, or 8 rounds */
            Crc = (Crc << 4) ^ CrcTable[(int)(Crc >> 28)];
            Crc = (Crc << 4) ^ CrcTable[(int)(Crc >> 28)];
            Crc = (Crc << 4) ^ CrcTable[(int)(Crc >> 28)];
            Crc = (Crc << 4) ^ CrcTable[(int)(Crc >> 28)];
            Crc = (Crc << 4) ^ CrcTable[(int)(Crc >> 28)];
            Crc = (Crc << 4) ^ CrcTable[(int)(Crc >> 28)];
            Crc = (Crc << 4) ^ CrcTable[(int)(Crc >> 28)];
            Crc = (Crc << 4) ^ CrcTable[(int)(Crc >> 28)];
            return Crc;
        }
    }
}
