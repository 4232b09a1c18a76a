/*
 * Converts between a 4-byte buffer and four door flags plus a six-hex-digit password; xDecodeBuff
 * reads the buffer and xDataBuff builds one in the same layout.
 */
using System;

namespace galvaRex
{
    public class csSuperPwd
    {
        public bool xDoor1Flag = true;
        public bool xDoor2Flag = true;
        public bool xDoor3Flag = true;
        public bool xDoor4Flag = true;
        public String xSuperPwd = "000000";
        
        public byte[] xDecodeBuff
        {
            set
            {
                try
                {
                    if (value.Length == 4)
                    {
                        String Str = Convert.ToString(value[0], 2).PadLeft(8, '0');

                        // Byte 0 holds four 2-bit fields, door 4 in the top pair down to door 1 in
                        // the bottom; only the pattern 01 reads as true, so 10 and 11 both give
                        // false.
                        xDoor4Flag = Str.Substring(0, 2).Equals("01") ? true : false;
                        xDoor3Flag = Str.Substring(2, 2).Equals("01") ? true : false;
                        xDoor2Flag = Str.Substring(4, 2).Equals("01") ? true : false;
                        xDoor1Flag = Str.Substring(6, 2).Equals("01") ? true : false;

                        xSuperPwd = value[1].ToString("X2") + value[2].ToString("X2") + value[3].ToString("X2");
                    }
                }
                catch { }
            }
        }

        public byte[] xDataBuff
        {
            get
            {
                // This pads the stored field itself, not a copy. Each pair of characters must be
                // hex digits, and only the first six characters are sent.
                xSuperPwd = xSuperPwd.PadLeft(6, '0');

                byte[] Buff = new byte[4];

                // All four flags true gives 01010101, which is 0x55.
                Buff[0] = Convert.ToByte(
                    (xDoor4Flag ? "01" : "00")
                    + (xDoor3Flag ? "01" : "00")
                    + (xDoor2Flag ? "01" : "00")
                    + (xDoor1Flag ? "01" : "00")
                    , 2);
                Buff[1] = Convert.ToByte(xSuperPwd.Substring(0, 2), 16);
                Buff[2] = Convert.ToByte(xSuperPwd.Substring(2, 2), 16);
                Buff[3] = Convert.ToByte(xSuperPwd.Substring(4, 2), 16);

                return Buff;
            }
        }
    }
}
