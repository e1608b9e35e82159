using UnityEngine;
using System;

namespace FlowerGarden
{
    public class ServerUtils
    {
        /// <summary>
        /// Computes a 16-bit CRC over the data, starting from 0xFFFF and
        /// processing one byte at a time with shifts and XORs.
        /// </summary>
        public static UInt16 CRC16(byte[] data)
        {
            int count = data.Length;
            UInt16 crc = 0xFFFF;
            for (int i = 0; i < count; ++i)
            {
                // One step of a table-free 16-bit CRC: the high byte of the running CRC is mixed
                // with the next data byte.
                UInt16 temp = (UInt16)((crc >> 8 ^ data[i]) & 0xFF);
                temp ^= (UInt16)(temp >> 4);
                // The casts to UInt16 drop the bits shifted past 16, so the mask on the next line
                // changes nothing further.
                crc = (UInt16)(((crc << 8) ^ (temp << 12)) ^ (temp << 5) ^ temp);
                crc &= 0xFFFF;
            }
            return crc;
        }

        /// <summary>
        /// Even offsets are XORed with the mask's low byte and odd offsets with its high byte, e.g.
        /// mask 0x1234 uses 0x34 then 0x12. Applying it twice with the same mask restores the data.
        /// </summary>
        public static void XorData16(byte[] dst, byte[] src, int length, UInt16 mask)
        {
            byte low = (byte)(mask & 0xFF);
            byte hi = (byte)((mask>>8) & 0xFF);
            int dstIndex = 0;
            for (int count = 0; count < length; count += 2)
            {
                dst[dstIndex] = (byte)(src[dstIndex] ^ low);
                ++dstIndex;
                // Handles an odd length: the last byte gets only the low-byte mask.
                if ((count + 1) < length)
                {
                    dst[dstIndex] = (byte)(src[dstIndex] ^ hi);
                    ++dstIndex;
                }
            }
        }

        public static bool IsEmailValid( string emailAddress )
        {
            // Only checks for non-blank text, an @, and a dot with text after it.
            var regEx = new System.Text.RegularExpressions.Regex( "^\\S+@\\S+\\.\\S+$" );
            return regEx.IsMatch( emailAddress );
        }

        /// <summary>
        /// Environment variable that, when set (e.g. http://127.0.0.1:8765), replaces the scheme, host
        /// and port of every game server address; unset, the addresses in the code stand.
        /// </summary>
        public const string ServerSetting = "FLOWERGARDEN_SERVER";

        /// <summary>
        /// The address to call for a server address written in the code: the path and query are kept,
        /// the base is taken from ServerSetting when it is set.
        /// </summary>
        public static string ServerUrl(string url)
        {
            string server = Environment.GetEnvironmentVariable(ServerSetting);
            int hostStart = url.IndexOf("://");
            if (String.IsNullOrEmpty(server) || hostStart < 0)
                return url;
            int pathStart = url.IndexOf('/', hostStart + 3);
            return server.TrimEnd('/') + (pathStart < 0 ? String.Empty : url.Substring(pathStart));
        }

        public static string GetCacheBuster()
        {
            DateTime time = DateTime.Now;
            // Month, day and hour with no padding or separators, so 1/12 at 3 and 11/2 at 3 both
            // give "1123"; the value changes at most once an hour.
            return string.Format("{0}{1}{2}", time.Month, time.Day, time.Hour);
        }
    }
}
