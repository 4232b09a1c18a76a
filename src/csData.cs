/*
 * Unpacks one 10-byte record into public fields: a big-endian sequence number, a six-hex-digit
 * card ID, a timestamp packed into four bytes, and a reader and an operator ID that share the last
 * byte. The reader ID is the top 2 bits (0-3) and the operator ID is the low 6 bits (0-63). The
 * class only reads buffers and has no encoder.
 */
using System;

namespace galvaRex
{
    public class csData
    {
        public int xSnr;
        public String xCardID = "";
        public int xReaderID;
        public int xOperID;
        public DateTime xDateTime = DateTime.Now;
        public String xOperInfo = "";

        /// <summary>
        /// Write-only; a buffer of any length but 10 leaves every field unchanged.
        /// </summary>
        public byte[] xDecodeBuff
        {
            set
            {
                try
                {
                    if (value.Length == 10)
                    {
                        xSnr = (value[0] << 8) + value[1];
                        xCardID = value[2].ToString("X2") +
                            value[3].ToString("X2") + value[4].ToString("X2");

                        // Bytes 5 to 8 form 32 bits read from high to low: 6 for the year after
                        // 2000, then 4 for month, 5 for day, 5 for hour, 6 for minute and 6 for
                        // second.
                        String Str = Convert.ToString(value[5], 2).PadLeft(8, '0') +
                            Convert.ToString(value[6], 2).PadLeft(8, '0');
                        Str += Convert.ToString(value[7], 2).PadLeft(8, '0') +
                            Convert.ToString(value[8], 2).PadLeft(8, '0');

                        String Times;
                        Times = "20" + Convert.ToInt32(Str.Substring(0, 6), 2).ToString().PadLeft(2, '0') + "-";
                        Times += Convert.ToInt32(Str.Substring(6, 4), 2).ToString() + "-";
                        Times += Convert.ToInt32(Str.Substring(10, 5), 2).ToString() + " ";
                        Times += Convert.ToInt32(Str.Substring(15, 5), 2).ToString() + ":";
                        Times += Convert.ToInt32(Str.Substring(20, 6), 2).ToString() + ":";
                        Times += Convert.ToInt32(Str.Substring(26), 2).ToString();
                        try
                        {
                            xDateTime = DateTime.Parse(Times);
                        }
                        catch
                        {
                            // A 4-bit month of 0 or 13 to 15, or a day that month lacks, fails
                            // parsing and gets this fixed value instead.
                            xDateTime = DateTime.Parse("2001-01-01 01:01:01");
                        }

                        Str = Convert.ToString(value[9], 2).PadLeft(8, '0');
                        xReaderID = Convert.ToInt32(Str.Substring(0, 2), 2);
                        xOperID = Convert.ToInt32(Str.Substring(2), 2);
                    }
                }
                catch
                {
                }
            }
        }
    }
}
