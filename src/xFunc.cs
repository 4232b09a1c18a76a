/*
 * Builds and parses byte frames delimited by 0xB7. Encoder lays out a flag byte, terminal number,
 * length, command code and data, appends a 16-bit additive checksum from CheckSum, then escapes
 * any 0xB7 or 0xBE inside the frame. The two Decoder overloads undo that escaping in place and
 * check the markers, flag and checksum; one overload also checks the terminal number. Both return
 * the code-plus-data bytes through RetBuff along with a space-separated hex string, and report
 * failures as strings starting with "Err:" instead of throwing.
 */
using System;
using System.Windows.Forms;

namespace galvaRex
{
    public class xFunc
    {
        /// <summary>
        /// Static, so it is shared by all instances: changing it alters byte 1 of every frame
        /// Encoder builds afterwards. Decoder never compares against it and accepts only 0x02 or
        /// 0x12 there.
        /// </summary>
        public static Byte EncoderFlag = 1;

        public Byte[] Encoder(int TerminalNum, Byte Txcode, Byte[] DataBuff)
        {
            int i = 0;

            // Fixed working buffer: the frame plus one extra byte per escaped 0xB7 or 0xBE must
            // fit in 1024 bytes.
            Byte[] rBuff = new Byte[1024];
            rBuff[i++] = 0xB7;

            rBuff[i++] = EncoderFlag;        //版本标记Encoder

            rBuff[i++] = Convert.ToByte(TerminalNum >> 8);
            rBuff[i++] = Convert.ToByte(TerminalNum % 256);
            // The length byte counts Txcode plus the data, kept modulo 256, so with null data it
            // is 1.
            if (DataBuff == null)
                rBuff[i++] = 0x01;
            else
                rBuff[i++] = Convert.ToByte((DataBuff.Length + 1) % 256);
            rBuff[i++] = Txcode;

            if (DataBuff != null)
            {
                for (int i1 = 0; i1 < DataBuff.Length; i1++)
                {
                    rBuff[i++] = DataBuff[i1];
                }
            }
            // Sums index 1 (the flag) through the last data byte. Example: flag 1, terminal
            // 0x0102, no data, Txcode 0x05 gives 1+1+2+1+5 = 10, stored as 00 0A.
            int TxCheckSum = CheckSum(rBuff, 1, i - 1);
            // Only the low 16 bits are kept, high byte first, matching the % 65536 comparison in
            // Decoder.
            rBuff[i++] = Convert.ToByte((TxCheckSum >> 8) % 256);
            rBuff[i++] = Convert.ToByte(TxCheckSum % 256);
            rBuff[i++] = 0xB7;

            //转义
            for (int i1 = 1; i1 < i - 1; i1++)
            {
                // Escaping shifts the tail right by one and inserts BF (for B7) or BD (for BE)
                // after a BE. The next pass then sees that inserted byte, which is never B7 or BE,
                // so nothing is escaped twice. The loop bound grows with i, so the end marker is
                // always excluded.
                if (rBuff[i1] == 0xB7)  //B7->BE BF
                {
                    rBuff[i1] = 0xBE;
                    for (int k = i; k > i1; k--)
                    {
                        rBuff[k] = rBuff[k - 1];
                    }
                    rBuff[i1 + 1] = 0xBF;
                    i++;
                }
                else if (rBuff[i1] == 0xBE)
                {
                    for (int k = i; k > i1; k--)
                    {
                        rBuff[k] = rBuff[k - 1];
                    }
                    rBuff[i1 + 1] = 0xBD;
                    i++;
                }
            }
            // Trims the result to the final escaped length.
            Byte[] rBuff1 = new Byte[i];
            for (int k = 0; k < i; k++)
            {
                rBuff1[k] = rBuff[k];
            }

            return rBuff1;
        }//发送封装   EncoderFlag  Encoder

        /// <summary>
        /// Both bounds are inclusive.
        /// </summary>
        public int CheckSum(Byte[] Buffer, int StartP, int EndP)
        {
            int CheckSum = 0;
            for (int i = StartP; i <= EndP; i++)
            {
                CheckSum = CheckSum + Convert.ToInt32(Buffer[i]);
            }
            return CheckSum;
        }

        public String Decoder(Byte[] DataBuff, int TerminalNum, ref Byte[] RetBuff)
        {
            try
            {
                if (DataBuff == null) return "Err:解码数组为NULL！";
                if (DataBuff.Length == 0) return "Err:设备无应答！";
                if (DataBuff.Length < 7) return "Err:非Castle应答包！";
                // i is the logical frame length. Each unescape shortens it by one, and bytes of
                // DataBuff past i are left as they were.
                int i = DataBuff.Length;

                //替换
                for (int j = 1; j < i - 1; j++)
                {
                    // BE BF becomes B7 and BE BD becomes BE. The rest is shifted left by one,
                    // which modifies the caller's array.
                    if (DataBuff[j] == 0xBE && DataBuff[j + 1] == 0xBF)
                    {
                        DataBuff[j] = 0xB7;
                        for (int l = j + 1; l < i - 1; l++)
                        {
                            DataBuff[l] = DataBuff[l + 1];
                        }
                        i--;
                    }
                    else if (DataBuff[j] == 0xBE && DataBuff[j + 1] == 0xBD)
                    {
                        for (int l = j + 1; l < i - 1; l++)
                        {
                            DataBuff[l] = DataBuff[l + 1];
                        }
                        i--;
                    }
                }

                // Markers are checked only after unescaping, because the escape step never touches
                // index 0.
                if (DataBuff[0] != 0xB7) return "Err:首标记错误！";

                if (DataBuff[1] != 0x02 && DataBuff[1] != 0x12) return "Err:非应答包！";
                if (DataBuff[i - 1] != 0xB7) return "Err:结束符错误！";

                // Bytes 2 and 3 hold the terminal number, high byte first.
                if (((DataBuff[2] << 8) + DataBuff[3]) != TerminalNum) return "Err:非请求终端的应答包！";

                int RxCheckSum = (DataBuff[i - 3] << 8) + DataBuff[i - 2];
                // The sum covers the flag byte through the last data byte, as in Encoder, and its
                // low 16 bits are stored high byte first before the end marker.
                if (CheckSum(DataBuff, 1, i - 4) % 65536 != RxCheckSum) return "Err:校验和错误！";

                String RetStr = "";
                // The length byte holds only the low 8 bits, so the rest comes from the frame
                // length, which is payload + 8. Example: 300 payload bytes give a length byte of
                // 44 and i = 308 ≥ 264, so len = 44 + 256 = 300.
                int len = DataBuff[4];
                if (i >= 520) len = len + 512;
                else if (i >= 264) len = len + 256;
                RetBuff = new Byte[len];
                // Copying starts at index 5, the command code, so RetBuff holds the code followed
                // by the data.
                for (int j = 0; j < len; j++)
                {
                    RetBuff[j] = DataBuff[5 + j];
                    RetStr += DataBuff[5 + j].ToString("X").PadLeft(2, '0') + " ";
                }
                return RetStr.Substring(0, RetStr.Length - 1);
            }
            catch (Exception ex)
            {
                // Any exception, such as an index past the array from an inconsistent length byte,
                // is returned as an Err string.
                return "Err:译码错误：" + ex.Message + "！";
            }
        }//数据包解码D 函数

        /// <summary>
        /// Same steps as the overload above, but without the terminal-number check.
        /// </summary>
        public String Decoder(Byte[] DataBuff, ref Byte[] RetBuff)
        {
            try
            {
                if (DataBuff == null) return "Err:解码数组为NULL！";
                if (DataBuff.Length == 0) return "Err:设备无应答！";
                if (DataBuff.Length < 7) return "Err:非Castle应答包！";
                int i = DataBuff.Length;

                //替换
                for (int j = 1; j < i - 1; j++)
                {
                    if (DataBuff[j] == 0xBE && DataBuff[j + 1] == 0xBF)
                    {
                        DataBuff[j] = 0xB7;
                        for (int l = j + 1; l < i - 1; l++)
                        {
                            DataBuff[l] = DataBuff[l + 1];
                        }
                        i--;
                    }
                    else if (DataBuff[j] == 0xBE && DataBuff[j + 1] == 0xBD)
                    {
                        for (int l = j + 1; l < i - 1; l++)
                        {
                            DataBuff[l] = DataBuff[l + 1];
                        }
                        i--;
                    }
                }

                if (DataBuff[0] != 0xB7) return "Err:首标记错误！";

                if (DataBuff[1] != 0x02 && DataBuff[1] != 0x12) return "Err:非应答包！";
                if (DataBuff[i - 1] != 0xB7) return "Err:结束符错误！";

                int RxCheckSum = (DataBuff[i - 3] << 8) + DataBuff[i - 2];
                if (CheckSum(DataBuff, 1, i - 4) % 65536 != RxCheckSum) return "Err:校验和错误！";

                String RetStr = "";
                int len = DataBuff[4];
                if (i >= 520) len = len + 512;
                else if (i >= 264) len = len + 256;
                RetBuff = new Byte[len];
                for (int j = 0; j < len; j++)
                {
                    RetBuff[j] = DataBuff[5 + j];
                    RetStr += DataBuff[5 + j].ToString("X").PadLeft(2, '0') + " ";
                }
                return RetStr.Substring(0, RetStr.Length - 1);
            }
            catch (Exception ex)
            {
                return "Err:译码错误：" + ex.Message + "！";
            }
        }//数据包解码D 函数

        /// <summary>
        /// Returns true for any character that is neither '0'–'9' nor backspace (0x08).
        /// </summary>
        public static bool IsNumber(Char xKeyCode)
            {
                return ((xKeyCode < '0' || xKeyCode > '9') && (xKeyCode != 0x08));
            }
    }//xFunc
}
