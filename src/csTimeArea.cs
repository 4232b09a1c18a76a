/*
 * Converts a time-zone record between its fields and a device buffer: a zone number, a day mask
 * for holiday and each weekday, and seven start/end windows held as "HH:MM" strings. xDecodeBuff
 * reads a 33-byte layout and xDataBuff writes a 32-byte one, and the two differ. Decoding skips
 * input bytes 1, 3 and 4, takes the mask from byte 2 and reads windows from byte 5. Encoding puts
 * the mask at index 1, zeros at 2 and 3, and windows from index 4. Hours and minutes travel as
 * bytes whose hex digits equal the decimal digits shown.
 */
using System;

namespace galvaRex
{
    public class csTimeArea
    {
        /// <summary>
        /// Copied unchanged to and from the first byte of each buffer.
        /// </summary>
        public byte xTimeAreaNum = 0;
        /// <summary>
        /// A fresh instance allows Monday to Friday only, not weekends or holidays.
        /// </summary>
        public bool xHoliday = false, xSaturday = false, xSunday = false;
        public bool xMonday = true, xTuesday = true, xWednesday = true, xThursday = true, xFriday = true;
        /// <summary>
        /// Each window is a two-element array, with the start at index 0 and the end at index 1.
        /// Decoding writes into these existing arrays rather than replacing them, so a held
        /// reference sees the new values.
        /// </summary>
        public String[] xAreaTime1 = new String[2] { "00:00", "00:00" };
        public String[] xAreaTime2 = new String[2] { "00:00", "00:00" };
        public String[] xAreaTime3 = new String[2] { "00:00", "00:00" };
        public String[] xAreaTime4 = new String[2] { "00:00", "00:00" };
        public String[] xAreaTime5 = new String[2] { "00:00", "00:00" };
        public String[] xAreaTime6 = new String[2] { "00:00", "00:00" };
        public String[] xAreaTime7 = new String[2] { "00:00", "00:00" };

        /// <summary>
        /// Write-only; a buffer whose length is not 33 is ignored and leaves all fields as they
        /// were.
        /// </summary>
        public byte[] xDecodeBuff
        {
            set
            {
                try
                {
                    if (value.Length == 33)
                    {
                        xTimeAreaNum = value[0];

                        // The mask is read from the most significant bit: holiday, Sunday,
                        // Saturday, then Friday down to Monday in bit 0. For example, 0x1F sets
                        // Monday to Friday and clears the rest.
                        String Str = Convert.ToString(value[2], 2).PadLeft(8, '0');

                        xHoliday = Str.Substring(0, 1).Equals("1") ? true : false;
                        xSunday = Str.Substring(1, 1).Equals("1") ? true : false;
                        xSaturday = Str.Substring(2, 1).Equals("1") ? true : false;
                        xFriday = Str.Substring(3, 1).Equals("1") ? true : false;
                        xThursday = Str.Substring(4, 1).Equals("1") ? true : false;
                        xWednesday = Str.Substring(5, 1).Equals("1") ? true : false;
                        xTuesday = Str.Substring(6, 1).Equals("1") ? true : false;
                        xMonday = Str.Substring(7, 1).Equals("1") ? true : false;

                        // Each byte is shown as hex and padded to two digits, so 0x08 and 0x30
                        // become "08:30", while a byte such as 0x3C would show as "3C".
                        xAreaTime1[0] = value[5].ToString("X").PadLeft(2, '0') + ":" +
                            value[6].ToString("X").PadLeft(2, '0');
                        xAreaTime1[1] = value[7].ToString("X").PadLeft(2, '0') + ":" +
                            value[8].ToString("X").PadLeft(2, '0');
                        xAreaTime2[0] = value[9].ToString("X").PadLeft(2, '0') + ":" +
                            value[10].ToString("X").PadLeft(2, '0');
                        xAreaTime2[1] = value[11].ToString("X").PadLeft(2, '0') + ":" +
                            value[12].ToString("X").PadLeft(2, '0');
                        xAreaTime3[0] = value[13].ToString("X").PadLeft(2, '0') + ":" +
                            value[14].ToString("X").PadLeft(2, '0');
                        xAreaTime3[1] = value[15].ToString("X").PadLeft(2, '0') + ":" +
                            value[16].ToString("X").PadLeft(2, '0');
                        xAreaTime4[0] = value[17].ToString("X").PadLeft(2, '0') + ":" +
                            value[18].ToString("X").PadLeft(2, '0');
                        xAreaTime4[1] = value[19].ToString("X").PadLeft(2, '0') + ":" +
                            value[20].ToString("X").PadLeft(2, '0');
                        xAreaTime5[0] = value[21].ToString("X").PadLeft(2, '0') + ":" +
                            value[22].ToString("X").PadLeft(2, '0');
                        xAreaTime5[1] = value[23].ToString("X").PadLeft(2, '0') + ":" +
                            value[24].ToString("X").PadLeft(2, '0');
                        xAreaTime6[0] = value[25].ToString("X").PadLeft(2, '0') + ":" +
                            value[26].ToString("X").PadLeft(2, '0');
                        xAreaTime6[1] = value[27].ToString("X").PadLeft(2, '0') + ":" +
                            value[28].ToString("X").PadLeft(2, '0');
                        xAreaTime7[0] = value[29].ToString("X").PadLeft(2, '0') + ":" +
                            value[30].ToString("X").PadLeft(2, '0');
                        xAreaTime7[1] = value[31].ToString("X").PadLeft(2, '0') + ":" +
                            value[32].ToString("X").PadLeft(2, '0');
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Builds a new 32-byte array on each read without changing any field.
        /// </summary>
        public byte[] xDataBuff
        {
            get
            {
                byte[] Buff = new byte[32];

                Buff[0] = xTimeAreaNum;

                String Tmp;
                // Bits are joined in the same order decoding reads them, holiday first, so
                // Convert.ToByte with base 2 puts holiday in the top bit.
                Tmp = (xHoliday ? "1" : "0") + (xSunday ? "1" : "0") + (xSaturday ? "1" : "0") +
                   (xFriday ? "1" : "0") + (xThursday ? "1" : "0") + (xWednesday ? "1" : "0") +
                   (xTuesday ? "1" : "0") + (xMonday ? "1" : "0");
                Buff[1] = Convert.ToByte(Tmp, 2);
                Buff[2] = 0;
                Buff[3] = 0;
                // Each hour and minute string is parsed as base 16, so "23:59" yields 0x23 and
                // 0x59, the reverse of decoding. Unlike the decoder, nothing here catches errors,
                // so a missing colon or a part that is not a hex value up to FF throws to the
                // caller.
                Buff[4] = Convert.ToByte(xAreaTime1[0].Split(':')[0], 16);
                Buff[5] = Convert.ToByte(xAreaTime1[0].Split(':')[1], 16);
                Buff[6] = Convert.ToByte(xAreaTime1[1].Split(':')[0], 16);
                Buff[7] = Convert.ToByte(xAreaTime1[1].Split(':')[1], 16);
                Buff[8] = Convert.ToByte(xAreaTime2[0].Split(':')[0], 16);
                Buff[9] = Convert.ToByte(xAreaTime2[0].Split(':')[1], 16);
                Buff[10] = Convert.ToByte(xAreaTime2[1].Split(':')[0], 16);
                Buff[11] = Convert.ToByte(xAreaTime2[1].Split(':')[1], 16);
                Buff[12] = Convert.ToByte(xAreaTime3[0].Split(':')[0], 16);
                Buff[13] = Convert.ToByte(xAreaTime3[0].Split(':')[1], 16);
                Buff[14] = Convert.ToByte(xAreaTime3[1].Split(':')[0], 16);
                Buff[15] = Convert.ToByte(xAreaTime3[1].Split(':')[1], 16);
                Buff[16] = Convert.ToByte(xAreaTime4[0].Split(':')[0], 16);
                Buff[17] = Convert.ToByte(xAreaTime4[0].Split(':')[1], 16);
                Buff[18] = Convert.ToByte(xAreaTime4[1].Split(':')[0], 16);
                Buff[19] = Convert.ToByte(xAreaTime4[1].Split(':')[1], 16);
                Buff[20] = Convert.ToByte(xAreaTime5[0].Split(':')[0], 16);
                Buff[21] = Convert.ToByte(xAreaTime5[0].Split(':')[1], 16);
                Buff[22] = Convert.ToByte(xAreaTime5[1].Split(':')[0], 16);
                Buff[23] = Convert.ToByte(xAreaTime5[1].Split(':')[1], 16);
                Buff[24] = Convert.ToByte(xAreaTime6[0].Split(':')[0], 16);
                Buff[25] = Convert.ToByte(xAreaTime6[0].Split(':')[1], 16);
                Buff[26] = Convert.ToByte(xAreaTime6[1].Split(':')[0], 16);
                Buff[27] = Convert.ToByte(xAreaTime6[1].Split(':')[1], 16);
                Buff[28] = Convert.ToByte(xAreaTime7[0].Split(':')[0], 16);
                Buff[29] = Convert.ToByte(xAreaTime7[0].Split(':')[1], 16);
                Buff[30] = Convert.ToByte(xAreaTime7[1].Split(':')[0], 16);
                Buff[31] = Convert.ToByte(xAreaTime7[1].Split(':')[1], 16);

                return Buff;
            }
        }
    }
}
