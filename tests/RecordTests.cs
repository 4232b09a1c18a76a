/*
 * Checks how the record classes pack their fields into xDataBuff and unpack xDecodeBuff, and how
 * csTrade.xRetData renders a reply's xRetBuff as text for each transaction code. The expected
 * bytes are worked by hand from BCD digits and bit-packed fields. Text() builds a bare csTrade, so
 * each case depends only on the code and the bytes passed in.
 */
using System;
using galvaRex;
using Xunit;

namespace galvaRex.Tests
{
    public class RecordTests
    {
        static string Text(byte xTxcode, params byte[] xRetBuff)
        {
            csTrade t = new csTrade();
            t.xTxcode = xTxcode;
            // params turns the trailing bytes into xRetBuff; passing a lone null gives a null
            // array instead.
            t.xRetBuff = xRetBuff;
            return t.xRetData;
        }

        [Fact]
        public void DataDecodesASwipeRecord()
        {
            // Serial 258, card 123456, 2025-12-13 08:30:15 packed 6/4/5/5/6/6, reader 2, event 5.
            byte[] record = { 0x01, 0x02, 0x12, 0x34, 0x56, 0x67, 0x1A, 0x87, 0x8F, 0x85 };
            csData d = new csData();
            d.xDecodeBuff = record;
            Assert.Equal(258, d.xSnr);
            Assert.Equal("123456", d.xCardID);
            Assert.Equal(new DateTime(2025, 12, 13, 8, 30, 15), d.xDateTime);
            Assert.Equal(2, d.xReaderID);
            Assert.Equal(5, d.xOperID);
            // The serial is right-aligned to five characters, so 258 appears with two leading
            // spaces.
            Assert.Equal("序号:  258,卡号:123456,发生时间:" + d.xDateTime + ",读头号:2,事件编号:5", Text(0x32, record));

            // Month 13 cannot be a date.
            record[6] = 0x5A;
            d.xDecodeBuff = record;
            Assert.Equal(new DateTime(2001, 1, 1, 1, 1, 1), d.xDateTime);
        }

        [Fact]
        public void SuperPwdRoundTrips()
        {
            csSuperPwd p = new csSuperPwd();
            p.xDoor2Flag = false;
            p.xDoor4Flag = false;
            p.xSuperPwd = "1234";
            // The first byte holds one 2-bit field per door, door 4 in the top bits: the flags set
            // false give 00, and doors 1 and 3, left alone, give 01, which makes 0x11. The
            // password fills three BCD bytes right-aligned, so "1234" becomes 00 12 34.
            Assert.Equal(new byte[] { 0x11, 0x00, 0x12, 0x34 }, p.xDataBuff);

            // A door field of 10 or 11 is not set.
            p.xDecodeBuff = new byte[] { 0x9E, 0x12, 0x34, 0x56 };
            Assert.False(p.xDoor4Flag);
            Assert.True(p.xDoor3Flag);
            Assert.False(p.xDoor2Flag);
            Assert.False(p.xDoor1Flag);
            Assert.Equal("123456", p.xSuperPwd);
        }

        [Fact]
        public void TimeAreaWritesThirtyTwoAndReadsThirtyThreeBytes()
        {
            csTimeArea a = new csTimeArea();
            a.xTimeAreaNum = 3;
            a.xAreaTime1 = new string[] { "08:30", "17:45" };
            a.xAreaTime7 = new string[] { "20:00", "23:59" };
            byte[] data = a.xDataBuff;
            // Four header bytes plus seven slots of four BCD bytes (hh mm hh mm) give 32; slot 7
            // starts at offset 4 + 6*4 = 28.
            Assert.Equal(32, data.Length);
            Assert.Equal(new byte[] { 3, 0x1F, 0, 0, 0x08, 0x30, 0x17, 0x45 }, new ArraySegment<byte>(data, 0, 8));
            Assert.Equal(new byte[] { 0x20, 0x00, 0x23, 0x59 }, new ArraySegment<byte>(data, 28, 4));

            byte[] read = new byte[33];
            read[0] = 3;
            // In 0xC1 = 1100 0001, bit 7 is holiday, bit 6 is Sunday and bit 0 is Monday, matching
            // the text below.
            read[2] = 0xC1;    // holiday, Sunday, Monday
            // The reply layout has one more header byte than the written one, so the same slots
            // start at offset 5 in the 33-byte buffer.
            Array.Copy(data, 4, read, 5, 28);
            Assert.Equal("时段编号:3,周一:有效,周二:无效,周三:无效,周四:无效,周五:无效,周六:无效,周天:有效,节假日:有效," +
                "时段1:08:30-17:45,时段2:00:00-00:00,时段3:00:00-00:00,时段4:00:00-00:00,时段5:00:00-00:00," +
                "时段6:00:00-00:00,时段7:20:00-23:59", Text(0x34, read));
        }

        [Fact]
        public void WarrantRoundTrips()
        {
            csWarrant w = new csWarrant();
            w.xCardID = "ABC";
            w.xPassword = "123456";
            w.xValidDate = new DateTime(2034, 12, 31);
            w.xDoor1TimeArea = 1;
            w.xDoor2TimeArea = 2;
            w.xDoor3TimeArea = 3;
            w.xDoor4TimeArea = 4;
            w.xDoor1Warrant = 2;
            w.xDoor2Warrant = 1;
            w.xDoor4Warrant = 3;
            byte[] data = w.xDataBuff;
            // "ABC" is left-padded to the six hex digits 00 0A BC, 01 marks the account valid, and
            // the password is three BCD bytes. The last byte packs the door permissions in 2-bit
            // fields, door 4 highest: 11 00 01 10 = 0xC6 for doors 4, 3, 2, 1 = 3, 0, 1, 2.
            Assert.Equal(new byte[] { 0x00, 0x0A, 0xBC, 0x01, 0x12, 0x34, 0x56, 0x00, 0x34, 0x12, 0x31, 1, 2, 3, 4, 0xC6 }, data);
            // Permission 2 reads as governed by the door's time area and 1 as allowed; both 0
            // (door 3, never set) and 3 read as forbidden.
            Assert.Equal("卡号:000ABC,帐户状态:有效,开门密码:123456,有效期:2034-12-31," +
                "1号门时段标号:1,2号门时段标号:2,3号门时段标号:3,4号门时段标号:4," +
                "1号门权限:由1号门的时段标号决定,2号门权限:允许通行,3号门权限:禁止通行,4号门权限:禁止通行", Text(0xC0, data));

            // Byte 3 is the account-status byte, and 0 there reads as deleted.
            data[3] = 0;
            Assert.Contains("帐户状态:已删除", Text(0xC0, data));
        }

        [Fact]
        public void KeepRoundTrips()
        {
            csKeep k = new csKeep();
            k.xStartTime = "08:30";
            k.xDoor1Flag = 1;
            k.xDoor2Flag = 2;
            k.xDoor4Flag = 3;
            k.xHoliday = true;
            byte[] data = k.xDataBuff;
            // 0xC9 = 11 00 10 01 packs doors 4 to 1 as 3, 0, 2, 1. The end time was never set yet
            // comes out as 23:59. 0x9F = 1001 1111 sets holiday (bit 7) and Monday to Friday (bits
            // 0 to 4), with Saturday and Sunday clear.
            Assert.Equal(new byte[] { 0xC9, 0x08, 0x30, 0x23, 0x59, 0x9F }, data);
            Assert.Equal("作用时区:08:30 - 23:59,1号门:常开,2号门:常闭,3号门:无效,4号门:保留," +
                "周一:√,周二:√,周三:√,周四:√,周五:√,周六:×,周天:×,节假日:√", Text(0x36, data));
        }

        [Fact]
        public void HolidayRoundTripsInTheCurrentYear()
        {
            csHoliday h = new csHoliday();
            h.xStartDate = new DateTime(2020, 5, 1);
            h.xEndDate = new DateTime(2020, 10, 7);
            byte[] data = h.xDataBuff;
            // Only month and day are written as BCD, and the year is dropped, so reading the bytes
            // back gives dates in the current year.
            Assert.Equal(new byte[] { 0x05, 0x01, 0x10, 0x07 }, data);
            int y = DateTime.Now.Year;
            Assert.Equal("假日区间:" + y + "-05-01 至 " + y + "-10-07", Text(0x35, data));
        }

        [Fact]
        public void RetDataTexts()
        {
            // 05 33, 05 44 and 05 55 are the three status replies that the Controller's Answer
            // sends for success, a bad checksum and a bad frame.
            Assert.Equal("交易成功！", Text(0x1C, 0x05, 0x33));
            Assert.Equal("校验和错！", Text(0x1C, 0x05, 0x44));
            Assert.Equal("报文错！", Text(0x1C, 0x05, 0x55));
            Assert.Equal("无返回包！", Text(0x30, null));
            // A time reply needs seven bytes, yy mm dd weekday hh mm ss, so three bytes give the
            // incomplete-length text.
            Assert.Equal("返回包长度不完整！", Text(0x30, 0x26, 0x12, 0x13));

            // Weekday 07 renders as Sunday, written as 日 after the time.
            Assert.Equal("2026-12-13 16:30:05 日", Text(0x30, 0x26, 0x12, 0x13, 0x07, 0x16, 0x30, 0x05));
            // 0x012C = 300; the version bytes 12 05 print as their hex digits, "1205".
            Assert.Equal("流水总数:300", Text(0x31, 0x01, 0x2C));
            Assert.Equal("排序区权限数:10,非排序区权限数:3", Text(0x3B, 0x00, 0x0A, 0x00, 0x03));
            Assert.Equal("版本号:1205", Text(0xF0, 0x12, 0x05));

            byte[] bits = new byte[16];
            bits[0] = 0x01;
            bits[1] = 0x04;
            // The 16 bytes are a bitmap in which area n is bit n%8 of byte n/8: bit 0 of byte 0
            // gives 0, and 0x04 in byte 1 gives 8 + 2 = 10.
            Assert.Equal("时段编号:0,10", Text(0x75, bits));
            Assert.Equal("", Text(0x75, new byte[16]));

            // Start serial 100, then two 8-byte records: card, packed time, reader and event.
            string list = Text(0xD0, 0x00, 0x64,
                0x12, 0x34, 0x56, 0x67, 0x1A, 0x87, 0x8F, 0x85,
                0xAB, 0xCD, 0xEF, 0x67, 0x1A, 0x87, 0x8F, 0x41);
            DateTime at = new DateTime(2025, 12, 13, 8, 30, 15);
            // Records carry no serial of their own; they are numbered from the start value 0x0064
            // = 100. In the second record, 0x41 gives reader 1 (top bits 01) and event 1.
            Assert.Equal("共收取记录:2|序号:  100,卡号:123456,发生时间:" + at + ",读头号:2,事件编号:5|" +
                "序号:  101,卡号:ABCDEF,发生时间:" + at + ",读头号:1,事件编号:1|", list);
        }
    }
}
