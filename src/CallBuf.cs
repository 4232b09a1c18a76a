/*
 * Converts between typed access-controller settings and the fixed-length byte blocks of the
 * controller's protocol, and turns controller replies into readable text. csWarrant, csKeep and
 * csHoliday each pair a write-only xDecodeBuff setter, which parses a block into public fields,
 * with an xDataBuff getter, which builds a block from those fields using the same byte layout.
 * Dates, times, card IDs and passwords travel as hex digits read like BCD, and per-door settings
 * are packed two bits per door. csTrade holds a transaction code and reply bytes, and its xRetData
 * checks the reply length against a per-code table before decoding by code, reusing the other
 * classes and also csData and csTimeArea. The three decoders swallow all exceptions and ignore
 * blocks of the wrong length, but the getters have no catch.
 */
using System;
using System.Windows.Forms;
using galvaRex;

namespace galvaRex
{
    /// <summary>
    /// Uses a 16-byte block: bytes 0-2 card ID, 3 active flag, 4-6 password, 7 always written as 0,
    /// 8-10 valid date, 11-14 time-area numbers for doors 1-4, and 15 the four door permissions
    /// packed two bits each.
    /// </summary>
    public class csWarrant    //写卡权限类
    {
        /// <summary>
        /// The defaults give an active record with card ID and password "000000", valid until ten
        /// years after the object is built.
        /// </summary>
        public int IsActive = 1;
        public string xCardID = "000000";
        public string xPassword = "000000";
        public DateTime xValidDate = DateTime.Now.AddYears(10);
        /// <summary>
        /// Time-area numbers are copied as raw bytes in both directions, with no hex-digit
        /// conversion.
        /// </summary>
        public byte xDoor1TimeArea;
        public byte xDoor2TimeArea;
        public byte xDoor3TimeArea;
        public byte xDoor4TimeArea;
        /// <summary>
        /// Each door permission occupies two bits of byte 15, so it only round-trips for values 0
        /// to 3.
        /// </summary>
        public byte xDoor1Warrant;
        public byte xDoor2Warrant;
        public byte xDoor3Warrant;
        public byte xDoor4Warrant;

        /// <summary>
        /// Write-only. A block that is not exactly 16 bytes leaves every field unchanged. If a step
        /// throws, fields set before it keep their new values and the rest keep their old ones.
        /// </summary>
        public byte[] xDecodeBuff
        {
            set
            {
                try
                {
                    if (value.Length == 16)
                    {
                        // Each byte becomes two uppercase hex digits, so 0x12,0x34,0x56 gives
                        // "123456". PadLeft keeps 0x05 as "05" rather than "5".
                        xCardID = (value[0].ToString("X")).PadLeft(2, '0') + (value[1].ToString("X")).PadLeft(2, '0') + (value[2].ToString("X")).PadLeft(2, '0');
                        // Byte 3 is kept as is. csTrade shows 0 as deleted and any other value as
                        // valid.
                        IsActive = value[3];
                        // The password bytes are read the same way as the card ID bytes.
                        xPassword = (value[4].ToString("X")).PadLeft(2, '0') + (value[5].ToString("X")).PadLeft(2, '0') + (value[6].ToString("X")).PadLeft(2, '0');
                        // Date bytes are BCD with the century fixed at 20, so 0x34,0x12,0x31 gives
                        // 2034-12-31. Byte 7 is skipped. Bytes that make no date, such as unset
                        // ones, give DateTime.MinValue and the doors are still read.
                        DateTime.TryParse("20" + value[8].ToString("X").PadLeft(2, '0') + "-" + value[9].ToString("X") + "-" + value[10].ToString("X"), out xValidDate);
                        xDoor1TimeArea = value[11];
                        xDoor2TimeArea = value[12];
                        xDoor3TimeArea = value[13];
                        xDoor4TimeArea = value[14];
                        // The byte becomes an 8-character binary string, with bits 7-6 as the
                        // leftmost pair. For example, 0x9E gives "10011110", so door 4 is 2, door
                        // 3 is 1, door 2 is 3 and door 1 is 2.
                        string xTempStr = Convert.ToString(value[15], 2).PadLeft(8, '0');
                        xDoor4Warrant = Convert.ToByte(xTempStr.Substring(0, 2), 2);
                        xDoor3Warrant = Convert.ToByte(xTempStr.Substring(2, 2), 2);
                        xDoor2Warrant = Convert.ToByte(xTempStr.Substring(4, 2), 2);
                        xDoor1Warrant = Convert.ToByte(xTempStr.Substring(6, 2), 2);
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Builds a new array on each read. It also rewrites xCardID and xPassword with their
        /// normalised six-character forms. Non-hex characters or out-of-range numbers make Convert
        /// throw out of the getter.
        /// </summary>
        public byte[] xDataBuff
        {
            get
            {
                byte[] xTemp = new byte[16];
                // Padding and then keeping the last six characters always gives three hex pairs:
                // "1A" becomes "00001A", giving 0x00,0x00,0x1A, and "12345678" becomes "345678".
                this.xCardID = this.xCardID.PadLeft(6, '0');
                this.xCardID = this.xCardID.Substring(this.xCardID.Length - 6);
                xTemp[0] = Convert.ToByte(this.xCardID.Substring(0, 2), 16);
                xTemp[1] = Convert.ToByte(this.xCardID.Substring(2, 2), 16);
                xTemp[2] = Convert.ToByte(this.xCardID.Substring(4, 2), 16);

                // Convert.ToByte throws an OverflowException if IsActive is outside 0 to 255.
                xTemp[3] = Convert.ToByte(this.IsActive);

                this.xPassword = this.xPassword.PadLeft(6, '0');
                this.xPassword = this.xPassword.Substring(this.xPassword.Length - 6);
                xTemp[4] = Convert.ToByte(this.xPassword.Substring(0, 2), 16);
                xTemp[5] = Convert.ToByte(this.xPassword.Substring(2, 2), 16);
                xTemp[6] = Convert.ToByte(this.xPassword.Substring(4, 2), 16);

                xTemp[7] = 0;

                // Decimal digits are read back as hex so the decoder sees BCD: a year ending in 34
                // gives 0x34, month 12 gives 0x12 and day 31 gives 0x31. The century is dropped,
                // matching the "20" the decoder adds.
                xTemp[8] = Convert.ToByte(xValidDate.Year.ToString().Substring(2), 16);
                xTemp[9] = Convert.ToByte(xValidDate.Month.ToString(), 16);
                xTemp[10] = Convert.ToByte(xValidDate.Day.ToString(), 16);

                xTemp[11] = xDoor1TimeArea;
                xTemp[12] = xDoor2TimeArea;
                xTemp[13] = xDoor3TimeArea;
                xTemp[14] = xDoor4TimeArea;

                // Each permission is written as two binary digits, door 4 first. Values 2,1,3,2
                // for doors 4 down to 1 give "10011110", which is 0x9E, the reverse of the
                // decoder's split.
                xTemp[15] = Convert.ToByte(Convert.ToString(xDoor4Warrant, 2).PadLeft(2, '0') + Convert.ToString(xDoor3Warrant, 2).PadLeft(2, '0') + Convert.ToString(xDoor2Warrant, 2).PadLeft(2, '0') + Convert.ToString(xDoor1Warrant, 2).PadLeft(2, '0'), 2);
                return xTemp;
            }
        }
    }
    /// <summary>
    /// Uses a 6-byte block: byte 0 holds the door flags two bits each, bytes 1-2 the start hour and
    /// minute, bytes 3-4 the end hour and minute, and byte 5 one bit per weekday plus holiday.
    /// csTrade names flag values 0 to 3 through a four-entry list.
    /// </summary>
    public class csKeep         //时段类
    {
        /// <summary>
        /// The defaults span the whole day on Monday to Friday, with the weekend, the holiday and
        /// all door flags off.
        /// </summary>
        public string xStartTime = "00:00";
        public string xEndTime = "23:59";
        public bool xMonday = true;
        public bool xTuesday = true;
        public bool xWednesday = true;
        public bool xThursday = true;
        public bool xFriday = true;
        public int xDoor1Flag;
        public int xDoor2Flag;
        public int xDoor3Flag;
        public int xDoor4Flag;
        public bool xHoliday;
        public bool xSaturday;
        public bool xSunday;

        /// <summary>
        /// Write-only. Only 6-byte blocks are decoded. Exceptions are swallowed, so a partial
        /// decode can leave some fields changed.
        /// </summary>
        public byte[] xDecodeBuff
        {
            set
            {
                try
                {
                    if (value.Length == 6)
                    {
                        // Uses the same two-bit layout as csWarrant's byte 15, with door 4 in bits
                        // 7-6 and door 1 in bits 1-0.
                        string xTempStr = Convert.ToString(value[0], 2).PadLeft(8, '0');
                        xDoor4Flag = Convert.ToInt32(xTempStr.Substring(0, 2), 2);
                        xDoor3Flag = Convert.ToInt32(xTempStr.Substring(2, 2), 2);
                        xDoor2Flag = Convert.ToInt32(xTempStr.Substring(4, 2), 2);
                        xDoor1Flag = Convert.ToInt32(xTempStr.Substring(6, 2), 2);

                        // Hour and minute bytes are shown as hex digits, so 0x08,0x30 gives
                        // "08:30". There is no range check, so 0x25 shows as "25".
                        xStartTime = value[1].ToString("X").PadLeft(2, '0') + ":" + value[2].ToString("X").PadLeft(2, '0');
                        xEndTime = value[3].ToString("X").PadLeft(2, '0') + ":" + value[4].ToString("X").PadLeft(2, '0');

                        // Bit 7 is holiday, bit 6 Sunday, bit 5 Saturday, and so on down to bit 0
                        // Monday. For example, 0x1F sets Monday to Friday and clears the rest.
                        xTempStr = Convert.ToString(value[5], 2).PadLeft(8, '0');
                        xHoliday = xTempStr.Substring(0, 1).Equals("1") ? true : false;
                        xSunday = xTempStr.Substring(1, 1).Equals("1") ? true : false;
                        xSaturday = xTempStr.Substring(2, 1).Equals("1") ? true : false;
                        xFriday = xTempStr.Substring(3, 1).Equals("1") ? true : false;
                        xThursday = xTempStr.Substring(4, 1).Equals("1") ? true : false;
                        xWednesday = xTempStr.Substring(5, 1).Equals("1") ? true : false;
                        xTuesday = xTempStr.Substring(6, 1).Equals("1") ? true : false;
                        xMonday = xTempStr.Substring(7, 1).Equals("1") ? true : false;
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Mirrors the decoder with no catch. xStartTime and xEndTime must have the "HH:MM" form
        /// with hex-parsable parts, or Split or Convert throws.
        /// </summary>
        public byte[] xDataBuff
        {
            get
            {
                // Bits are written from bit 7 (holiday) down to bit 0 (Monday), so Monday to
                // Friday alone gives "00011111", which is 0x1F.
                string xTemp = (xHoliday ? "1" : "0") + (xSunday ? "1" : "0") + (xSaturday ? "1" : "0") + (xFriday ? "1" : "0") + (xThursday ? "1" : "0") + (xWednesday ? "1" : "0") + (xTuesday ? "1" : "0") + (xMonday ? "1" : "0");
                // Door 4 leads, so its digits land in the top bits. Flags 1,0,2,0 for doors 1 to 4
                // give "0100001", which is 0x21, and the decoder reads that back as the same
                // flags.
                string xTemp1 = Convert.ToString(xDoor4Flag, 2) + Convert.ToString(xDoor3Flag, 2).PadLeft(2, '0') + Convert.ToString(xDoor2Flag, 2).PadLeft(2, '0') + Convert.ToString(xDoor1Flag, 2).PadLeft(2, '0');
                byte[] xTemp2 = new byte[6];
                xTemp2[0] = Convert.ToByte(xTemp1, 2);
                // Each part of "HH:MM" is parsed as hex, so "08:30" gives 0x08 and 0x30, matching
                // how the decoder prints them.
                xTemp2[1] = Convert.ToByte(xStartTime.Split(':')[0], 16);
                xTemp2[2] = Convert.ToByte(xStartTime.Split(':')[1], 16);
                xTemp2[3] = Convert.ToByte(xEndTime.Split(':')[0], 16);
                xTemp2[4] = Convert.ToByte(xEndTime.Split(':')[1], 16);
                xTemp2[5] = Convert.ToByte(xTemp, 2);
                return xTemp2;
            }
        }

    }
    /// <summary>
    /// Uses a 4-byte block of start month, start day, end month and end day, each written as hex
    /// digits read like BCD. The year is not stored.
    /// </summary>
    public class csHoliday  //节假日类
    {
        /// <summary>
        /// Both dates default to the moment the object is built.
        /// </summary>
        public DateTime xStartDate = DateTime.Now;
        public DateTime xEndDate = DateTime.Now;

        public byte[] xDecodeBuff
        {
            set
            {
                try
                {
                    // Write-only. Only 4-byte blocks are decoded, and exceptions are swallowed.
                    if (value.Length == 4)
                    {
                        // The data holds no year, so the current year is used. "X2" keeps two
                        // digits, so 0x05,0x01 gives month 05, day 01. Bytes that make no date in
                        // that year, such as unset ones or 02-29 outside a leap year, give
                        // DateTime.MinValue.
                        DateTime.TryParse(DateTime.Now.Year + "-" + value[0].ToString("X2") + "-" + value[1].ToString("X2"), out xStartDate);
                        DateTime.TryParse(System.DateTime.Now.Year + "-" + value[2].ToString("X2") + "-" + value[3].ToString("X2"), out xEndDate);
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Month and day are turned into decimal strings and read as hex, so the 25th of month 12
        /// gives 0x12,0x25. The year is dropped.
        /// </summary>
        public byte[] xDataBuff
        {
            get
            {
                byte[] xTemp = new byte[4];
                xTemp[0] = Convert.ToByte(xStartDate.Month.ToString(), 16);
                xTemp[1] = Convert.ToByte(xStartDate.Day.ToString(), 16);
                xTemp[2] = Convert.ToByte(xEndDate.Month.ToString(), 16);
                xTemp[3] = Convert.ToByte(xEndDate.Day.ToString(), 16);
                return xTemp;
            }
        }
    }
    /// <summary>
    /// Holds one exchange with the controller. xRetData needs xTxcode and xRetBuff taken from the
    /// same exchange.
    /// </summary>
    public class csTrade    //通讯类
    {
        public string xIP;
        public int xPortNum;
        public int xBaudRate;
        public int xTimeOutMilliSeconds;
        public byte xTxcode;
        public byte[] xDataBuff;
        public byte[] xRetBuff;

        /// <summary>
        /// Works in a fixed order: a null reply gives a message, then two-byte status replies are
        /// checked, then the reply length is checked against a per-code minimum, and finally the
        /// reply is decoded by xTxcode.
        /// </summary>
        public string xRetData
        {
            get
            {
                if (xRetBuff == null)
                {
                    return "无返回包！";
                }
                // A two-byte reply of 0x05 followed by 0x33, 0x44 or 0x55 maps to a fixed message.
                // Any other two-byte reply goes on to be decoded under xTxcode.
                if (xRetBuff.Length == 2)
                {
                    if (xRetBuff[0].Equals(0x05) && xRetBuff[1].Equals(0x33))
                    {
                        return "交易成功！";
                    }
                    if (xRetBuff[0].Equals(0x05) && xRetBuff[1].Equals(0x44))
                    {
                        return "校验和错！";
                    }
                    if (xRetBuff[0].Equals(0x05) && xRetBuff[1].Equals(0x55))
                    {
                        return "报文错！";
                    }
                }
                // Each row pairs a transaction code with the fewest reply bytes its decoder needs.
                // If a listed code has a shorter reply, the getter returns the incomplete-length
                // message. Codes not in the table skip this check.
                byte[,] xretBuffLength = new byte[,] { { 0x3C, 1 }, { 0x3D, 1 }, { 0x36, 6 }, { 0x31, 2 }, { 0xD0, 10 }, { 0x32, 10 }, { 0x35, 4 }, { 0x34, 33 }, { 0x75, 16 }, { 0x33, 16 }, { 0xc0, 16 }, { 0xc1, 16 }, { 0x3b, 4 }, { 0x38, 2 }, { 0x30, 7 } };
                string xTemp = "";
                for (int i = 0; i < xretBuffLength.GetLength(0); i++)
                {
                    if (xretBuffLength[i, 0].Equals(this.xTxcode))
                    {
                        if (this.xRetBuff.Length >= Convert.ToInt16(xretBuffLength[i, 1]))
                        {
                            // The first matching row ends the search, and replies longer than the
                            // minimum are accepted.
                            break;
                        }
                        else
                        {
                            return "返回包长度不完整！";
                        }
                    }
                }
                switch (this.xTxcode)
                {
                    case 0x30: //Txcode=0x30	//查询控制器日期和时间
                        string[] xWeekDays = new string[] { "一", "二", "三", "四", "五", "六", "日" };
                        // Date and time bytes are shown as two hex digits each, with "20" added
                        // before the year, so 0x12 appears as "12".
                        xTemp = "20" + this.xRetBuff[0].ToString("X").PadLeft(2, '0') + "-" + this.xRetBuff[1].ToString("X").PadLeft(2, '0') + "-" + this.xRetBuff[2].ToString("X").PadLeft(2, '0');
                        xTemp = xTemp + " " + this.xRetBuff[4].ToString("X").PadLeft(2, '0') + ":" + this.xRetBuff[5].ToString("X").PadLeft(2, '0') + ":" + this.xRetBuff[6].ToString("X").PadLeft(2, '0');
                        // Byte 3 must be 1 to 7, which maps to 一 through 日. A 0 gives index -1,
                        // which throws, since this getter has no catch.
                        xTemp = xTemp + " " + xWeekDays[Convert.ToInt32(this.xRetBuff[3]) - 1];
                        break;
                    case 0x31:   //Txcode=0x31	//以10位卡号查询流水总数
                        // Bytes 0-1 form a big-endian count, so 0x01,0x02 gives 258.
                        xTemp = "流水总数:" + (this.xRetBuff[0] * 256 + this.xRetBuff[1]);
                        break;
                    case 0x32:   //Txcode=0x32	//查询指定序号的刷卡记录		
                        csData xData = new csData();
                        // The whole reply is handed to csData for decoding.
                        xData.xDecodeBuff = this.xRetBuff;
                        xTemp = "序号:" + xData.xSnr.ToString().PadLeft(5, ' ') + ",";
                        xTemp = xTemp + "卡号:" + xData.xCardID + ",";
                        xTemp = xTemp + "发生时间:" + xData.xDateTime + ",";
                        xTemp = xTemp + "读头号:" + xData.xReaderID + ",";
                        xTemp = xTemp + "事件编号:" + xData.xOperID;
                        break;
                    case 0xD0:   //Txcode=0xD0	//上传当前记录（10笔）
                        // The reply is a 2-byte header followed by 8-byte records, so an 82-byte
                        // reply counts 10 records.
                        xTemp = "共收取记录:" + ((this.xRetBuff.Length - 2) / 8) + "|";
                        xData = new csData();
                        for (int i = 2; i < this.xRetBuff.Length; i = i + 8)
                        {
                            byte[] bt = new byte[10];
                            // Each record's serial is the header's big-endian base plus the record
                            // index i/8. With i=2 the index is 0, and with i=10 it is 1. With a
                            // base of 0x0100, the second record gets 257, written as 0x01,0x01.
                            bt[0] = Convert.ToByte((i / 8 + (this.xRetBuff[0] * 256 + this.xRetBuff[1])) / 256);
                            bt[1] = Convert.ToByte((i / 8 + (this.xRetBuff[0] * 256 + this.xRetBuff[1])) % 256);
                            // Bytes 2-9 of bt take the record's 8 bytes, so csData sees the serial
                            // followed by the record, as in the 0x32 reply.
                            for (int j = 2; j < bt.Length; j++)
                            {
                                bt[j] = this.xRetBuff[j + i - 2];
                            }
                            // One csData instance is reused, and each assignment decodes the next
                            // record into it.
                            xData.xDecodeBuff = bt;
                            xTemp = xTemp + "序号:" + xData.xSnr.ToString().PadLeft(5, ' ') + ",";
                            xTemp = xTemp + "卡号:" + xData.xCardID + ",";
                            xTemp = xTemp + "发生时间:" + xData.xDateTime + ",";
                            xTemp = xTemp + "读头号:" + xData.xReaderID + ",";
                            xTemp = xTemp + "事件编号:" + xData.xOperID + "|";
                        }
                        break;

                    case 0x34:   //Txcode=0x34	//读时段
                        csTimeArea xTimeArea = new csTimeArea();
                        xTimeArea.xDecodeBuff = this.xRetBuff;
                        xTemp = "时段编号:" + xTimeArea.xTimeAreaNum + ",";
                        xTemp = xTemp + "周一:" + (xTimeArea.xMonday ? "有效" : "无效") + ",";
                        xTemp = xTemp + "周二:" + (xTimeArea.xTuesday ? "有效" : "无效") + ",";
                        xTemp = xTemp + "周三:" + (xTimeArea.xWednesday ? "有效" : "无效") + ",";
                        xTemp = xTemp + "周四:" + (xTimeArea.xThursday ? "有效" : "无效") + ",";
                        xTemp = xTemp + "周五:" + (xTimeArea.xFriday ? "有效" : "无效") + ",";
                        xTemp = xTemp + "周六:" + (xTimeArea.xSaturday ? "有效" : "无效") + ",";
                        xTemp = xTemp + "周天:" + (xTimeArea.xSunday ? "有效" : "无效") + ",";
                        xTemp = xTemp + "节假日:" + (xTimeArea.xHoliday ? "有效" : "无效") + ",";
                        xTemp = xTemp + "时段1:" + xTimeArea.xAreaTime1[0] + "-" + xTimeArea.xAreaTime1[1] + ",";
                        xTemp = xTemp + "时段2:" + xTimeArea.xAreaTime2[0] + "-" + xTimeArea.xAreaTime2[1] + ",";
                        xTemp = xTemp + "时段3:" + xTimeArea.xAreaTime3[0] + "-" + xTimeArea.xAreaTime3[1] + ",";
                        xTemp = xTemp + "时段4:" + xTimeArea.xAreaTime4[0] + "-" + xTimeArea.xAreaTime4[1] + ",";
                        xTemp = xTemp + "时段5:" + xTimeArea.xAreaTime5[0] + "-" + xTimeArea.xAreaTime5[1] + ",";
                        xTemp = xTemp + "时段6:" + xTimeArea.xAreaTime6[0] + "-" + xTimeArea.xAreaTime6[1] + ",";
                        xTemp = xTemp + "时段7:" + xTimeArea.xAreaTime7[0] + "-" + xTimeArea.xAreaTime7[1];
                        break;
                    case 0x35:   //Txcode=0x35	//读假日时段
                        csHoliday xHoliday = new csHoliday();
                        xHoliday.xDecodeBuff = this.xRetBuff;
                        // Both dates carry the current year, since the reply holds none. One that
                        // makes no date shows as 0001-01-01.
                        xTemp = "假日区间:" + xHoliday.xStartDate.ToString("yyyy-MM-dd") + " 至 " + xHoliday.xEndDate.ToString("yyyy-MM-dd");
                        break;
                    case 0x36:   //Txcode=0x36	//常开门或常闭门
                        csKeep xKeep = new csKeep();
                        xKeep.xDecodeBuff = this.xRetBuff;
                        // Flag values 0 to 3 index this list directly.
                        string[] xKeepFlags = new string[] { "无效", "常开", "常闭", "保留" };
                        xTemp = "作用时区:" + xKeep.xStartTime + " - " + xKeep.xEndTime + ",";
                        xTemp = xTemp + "1号门:" + xKeepFlags[xKeep.xDoor1Flag] + ",";
                        xTemp = xTemp + "2号门:" + xKeepFlags[xKeep.xDoor2Flag] + ",";
                        xTemp = xTemp + "3号门:" + xKeepFlags[xKeep.xDoor3Flag] + ",";
                        xTemp = xTemp + "4号门:" + xKeepFlags[xKeep.xDoor4Flag] + ",";
                        xTemp = xTemp + "周一:" + (xKeep.xMonday ? "√" : "×") + ",";
                        xTemp = xTemp + "周二:" + (xKeep.xTuesday ? "√" : "×") + ",";
                        xTemp = xTemp + "周三:" + (xKeep.xWednesday ? "√" : "×") + ",";
                        xTemp = xTemp + "周四:" + (xKeep.xThursday ? "√" : "×") + ",";
                        xTemp = xTemp + "周五:" + (xKeep.xFriday ? "√" : "×") + ",";
                        xTemp = xTemp + "周六:" + (xKeep.xSaturday ? "√" : "×") + ",";
                        xTemp = xTemp + "周天:" + (xKeep.xSunday ? "√" : "×") + ",";
                        xTemp = xTemp + "节假日:" + (xKeep.xHoliday ? "√" : "×");

                        break;
                    case 0x37:  //Txcode=0x37	//读指定门常开/常闭时区及节假日设置
                        // Bit 0 is door 1, up to bit 3 for door 4. For example, 0x05 gives door 1
                        // = 1, door 2 = 0, door 3 = 1, door 4 = 0.
                        xTemp = Convert.ToString(this.xRetBuff[0], 2).PadLeft(8, '0');
                        xTemp = "1号门:" + xTemp.Substring(7, 1) + ",2号门:" + xTemp.Substring(6, 1) + ",3号门:" + xTemp.Substring(5, 1) + ",4号门:" + xTemp.Substring(4, 1);
                        break;
                    case 0x38:  //Txcode=0x38	//使能读头工作模式
                        xTemp = "读头号:" + this.xRetBuff[0] + ",工作模式:" + this.xRetBuff[1];
                        break;
                    case 0x39:  //Txcode=0x39	//设定门禁系统使能参数
                        xTemp = "门号:" + this.xRetBuff[0] + ",防潜入标志:" + this.xRetBuff[1];
                        break;
                    case 0x3A:  //Txcode=0x3A	//设置门互锁方式
                        xTemp = "门互锁方式:" + this.xRetBuff[0];
                        break;
                    case 0x3B:  //Txcode=0x3B
                        // Bytes 0-1 and bytes 2-3 are two separate big-endian counts.
                        xTemp = "排序区权限数:" + (this.xRetBuff[0] * 256 + this.xRetBuff[1]) + ",";
                        xTemp = xTemp + "非排序区权限数:" + (this.xRetBuff[2] * 256 + this.xRetBuff[3]);
                        break;
                    case 0x3C:  //Txcode=0x3C
                        xTemp = xTemp + "节假日表记录总数:" + this.xRetBuff[0];
                        break;
                    case 0x3D:  //Txcode=0x3D	//设置常状态记录数目
                        xTemp = "常状态记录数:" + this.xRetBuff[0];
                        break;
                    case 0x3E:  //Txcode=0x3E	//设置报警延时时间
                        xTemp = "报警延时时间单位数:" + this.xRetBuff[0];
                        break;
                    case 0x3F:  //Txcode=0x3F	//设置读头防拆报警使能
                        xTemp = "读头号:" + this.xRetBuff[0] + ",防拆报警标志:" + this.xRetBuff[1];
                        break;
                    case 0x40:  //Txcode=0x40	//设置门延时报警时间
                        xTemp = "门号:" + this.xRetBuff[0] + ",延时时间单位数:" + this.xRetBuff[1];
                        break;
                    case 0x41:  //Txcode=0x41	//设置出门按钮流水记录标志
                        xTemp = "出门按钮流水记录标志:" + this.xRetBuff[0];
                        break;
                    case 0x42:  //Txcode=0x42	//设置门内没有读头的门的胁迫码工作方式
                        xTemp = "门号:" + this.xRetBuff[0] + ",胁迫码工作方式:" + this.xRetBuff[1];
                        break;
                    case 0x43:  //Txcode=0x43	//设置报警流水记录标志
                        xTemp = "报警流水记录标志:" + this.xRetBuff[0];
                        break;
                    case 0x51:  //Txcode=0x51//远程开门
                        xTemp = "远程开门返回码:" + this.xRetBuff[0];
                        break;
                    case 0xB0:      //Txcode=0xB0	//紧急闭锁状态
                        xTemp = "远程紧急闭锁返回码:" + this.xRetBuff[0];
                        break;

                    case 0xB1:      //Txcode=0xB1	//远程双开
                        xTemp = "远程双开返回码:" + this.xRetBuff[0];
                        break;
                    case 0x72:      //Txcode=0x72	//下载“门磁状态与是否报警逻辑关系”
                        xTemp = "门磁模式:" + this.xRetBuff[0];
                        break;
                    case 0x74:  //Txcode=0x74	//下载继电器输出模式
                        xTemp = "继电器输出模式:" + this.xRetBuff[0];
                        break;
                    case 0x75:  //Txcode=0x75
                        string xBits = "";
                        for (int i = 0; i < this.xRetBuff.Length; i++)
                        {
                            // Each byte is prepended, so the last byte ends up leftmost. For a
                            // 16-byte reply, position i holds bit number 127 - i, counted from bit
                            // 0 of byte 0.
                            xBits = Convert.ToString(this.xRetBuff[i], 2).PadLeft(8, '0') + xBits;
                        }
                        for (int i = 0; i < xBits.Length; i++)
                        {
                            if (xBits.Substring(i, 1).Equals("1"))
                            {
                                // Numbers are prepended as i rises, so the list comes out in
                                // ascending order. Byte 0 = 0x05 with the others zero gives
                                // "0,2,".
                                xTemp = Convert.ToString(127 - i) + "," + xTemp;
                            }
                        }
                        // The trailing comma is removed. With no bits set, xTemp stays empty and
                        // gets no label.
                        if (xTemp.Length > 0)
                        {
                            xTemp = "时段编号:" + xTemp.Substring(0, xTemp.Length - 1);
                        }
                        break;
                    case 0x94:			//设置是否启动记录上传
                        xTemp = "主动发起标志:" + this.xRetBuff[0];
                        break;
                    case 0x33:
                    case 0xC0:      //Txcode=0xC0	//查询一级用户权限
                    case 0xC1:      //Txcode=0xC1	//查询二级用户权限
                        // Three codes share the csWarrant decoding. A reply that is not 16 bytes
                        // leaves the decoder's defaults in place, so it shows card "000000", an
                        // active account and the ten-year validity.
                        csWarrant xWarrant = new csWarrant();
                        xWarrant.xDecodeBuff = this.xRetBuff;
                        xTemp = xTemp + "卡号:" + xWarrant.xCardID + ",";
                        xTemp = xTemp + "帐户状态:" + (xWarrant.IsActive.Equals(0) ? "已删除" : "有效") + ",";
                        xTemp = xTemp + "开门密码:" + xWarrant.xPassword + ",";
                        xTemp = xTemp + "有效期:" + xWarrant.xValidDate.ToString("yyyy-MM-dd") + ",";
                        xTemp = xTemp + "1号门时段标号:" + xWarrant.xDoor1TimeArea + ",";
                        xTemp = xTemp + "2号门时段标号:" + xWarrant.xDoor2TimeArea + ",";
                        xTemp = xTemp + "3号门时段标号:" + xWarrant.xDoor3TimeArea + ",";
                        xTemp = xTemp + "4号门时段标号:" + xWarrant.xDoor4TimeArea + ",";
                        // Value 2 defers to the door's time-area number, 1 allows passage, and 0
                        // or 3 deny it.
                        xTemp = xTemp + "1号门权限:" + (xWarrant.xDoor1Warrant.Equals(0x02) ? "由1号门的时段标号决定" : (xWarrant.xDoor1Warrant.Equals(0x01) ? "允许通行" : "禁止通行")) + ",";
                        xTemp = xTemp + "2号门权限:" + (xWarrant.xDoor2Warrant.Equals(0x02) ? "由2号门的时段标号决定" : (xWarrant.xDoor2Warrant.Equals(0x01) ? "允许通行" : "禁止通行")) + ",";
                        xTemp = xTemp + "3号门权限:" + (xWarrant.xDoor3Warrant.Equals(0x02) ? "由3号门的时段标号决定" : (xWarrant.xDoor3Warrant.Equals(0x01) ? "允许通行" : "禁止通行")) + ",";
                        xTemp = xTemp + "4号门权限:" + (xWarrant.xDoor4Warrant.Equals(0x02) ? "由4号门的时段标号决定" : (xWarrant.xDoor4Warrant.Equals(0x01) ? "允许通行" : "禁止通行"));
                        break;
                    case 0xE3:     //Txcode=0xE3 //查询禁止开门超时报警使能值	
                        xTemp = "门号:" + this.xRetBuff[0] + ",开门超时报警标志:" + this.xRetBuff[1];
                        break;
                    case 0xE4:     //Txcode=0xE4 //查询开门超时时间	
                        xTemp = "门号:" + this.xRetBuff[0] + ",开门超时时间单位数:" + this.xRetBuff[1];
                        break;
                    case 0xE5:     //Txcode=0xE5 //查询禁止非法开门报警使能值	
                        xTemp = "门号:" + this.xRetBuff[0] + ",非法开门报警标志:" + this.xRetBuff[1];
                        break;
                    case 0xF0:     //Txcode=0xF0 //查询控制器版本号
                        // The two bytes are shown as four hex digits, so 0x01,0x23 gives "0123".
                        xTemp = "版本号:" + this.xRetBuff[0].ToString("X2") + this.xRetBuff[1].ToString("X2");
                        break;
                    case 0xF2:     //Txcode=0xF2 //查询门锁状态  
                        xTemp = "门锁状态标志:" + this.xRetBuff[0];
                        break;
                }
                // Codes with no case return the empty string.
                return xTemp;
            }
        }
    }

}
