/*
 * Drives xTrans end to end against the Controller class, over TCP directly and over the socat
 * pseudo-terminal COM41, set up by LineFixture. Each test then checks both what the caller got
 * back and what the device logged in Requests. Every test uses its own terminal numbers, so
 * Received can pick that test's requests out of the one shared log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using galvaRex;
using Xunit;

namespace galvaRex.Tests
{
    // Starts the controller stand-in on a free port, and socat giving it a serial line COM41 in
    // the folder the tests run in (ComOpen opens "COM" + number there).
    public class LineFixture : IDisposable
    {
        public Controller.Controller Device;
        public int Port;
        private Process socat;

        public LineFixture()
        {
            Dictionary<byte, byte[]> replies = new Dictionary<byte, byte[]>();
            replies[0x30] = new byte[] { 0x26, 0x12, 0x13, 0x07, 0x16, 0x30, 0x05 };
            replies[0xF0] = new byte[] { 0x12, 0x05 };
            // Port 0 lets the system choose a free port, so Port is read back after Start.
            Device = new Controller.Controller(0, replies);
            Device.Start();
            Port = Device.Port;

            string link = Path.Combine(Directory.GetCurrentDirectory(), "COM41");
            socat = Process.Start(new ProcessStartInfo("socat", "pty,link=" + link + ",raw,echo=0 tcp:127.0.0.1:" + Port) { UseShellExecute = false });
            // Waits up to 50 × 100 ms = 5 s for socat to create the link, and goes on either way.
            for (int i = 0; i < 50 && !File.Exists(link); i++) Thread.Sleep(100);
        }

        public void Dispose()
        {
            socat.Kill();
            Device.Stop();
        }
    }

    // xTrans keeps its receive buffer in a static field, so these tests stay in one class and
    // never run in parallel with each other.
    public class TransTests : IClassFixture<LineFixture>
    {
        private readonly LineFixture line;

        public TransTests(LineFixture line)
        {
            this.line = line;
        }

        csTrade[] Batch(string xIP, int xPortNum)
        {
            // The Controller has no reply for 0x1C or 0x38, so it answers both with the default 05
            // 33; 0x30 gets the stored time bytes.
            byte[] xTxcodes = { 0x1C, 0x30, 0x38 };
            csTrade[] xTrade = new csTrade[3];
            for (int i = 0; i < 3; i++)
            {
                xTrade[i] = new csTrade();
                xTrade[i].xIP = xIP;
                xTrade[i].xPortNum = xPortNum;
                xTrade[i].xBaudRate = 9600;
                xTrade[i].xTxcode = xTxcodes[i];
                xTrade[i].xTimeOutMilliSeconds = 1000;
            }
            xTrade[2].xDataBuff = new byte[] { 0x01, 0x02 };
            return xTrade;
        }

        List<Controller.Request> Received(int xTerminalNum)
        {
            // Answer adds to Requests on the device's per-client threads, so reading the list
            // takes the same lock.
            lock (line.Device.Requests)
                return line.Device.Requests.FindAll(r => r.TerminalNum == xTerminalNum);
        }

        // Nothing listens on a port just freed.
        static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int free = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return free;
        }

        static int Bcd(byte b)
        {
            // Reads a byte's two hex digits as decimal, so 0x26 gives "26" and then 26.
            return Convert.ToInt32(b.ToString("X2"));
        }

        void AssertBatchAnswered(csTrade[] xTrade, int xTerminalNum)
        {
            Assert.Equal(new byte[] { 0x05, 0x33 }, xTrade[0].xRetBuff);
            Assert.Equal("2026-12-13 16:30:05 日", xTrade[1].xRetData);
            Assert.Equal(new byte[] { 0x05, 0x33 }, xTrade[2].xRetBuff);

            List<Controller.Request> got = Received(xTerminalNum);
            Assert.Equal(new byte[] { 0x1C, 0x30, 0x38 }, got.ConvertAll(r => r.Txcode));
            Assert.Equal(new byte[] { 0x01, 0x02 }, got[2].Data);
            // The clock went out as BCD yy mm dd weekday hh mm ss, Sunday as 7.
            byte[] d = got[0].Data;
            // d[3] is the weekday byte, so it is skipped when building the date; the two-digit
            // year is taken as 20yy.
            DateTime sent = new DateTime(2000 + Bcd(d[0]), Bcd(d[1]), Bcd(d[2]), Bcd(d[4]), Bcd(d[5]), Bcd(d[6]));
            // The window of -1 to 10 s allows for the clock being read before the send and for a
            // slow run.
            Assert.InRange((DateTime.Now - sent).TotalSeconds, -1, 10);
            Assert.Equal(sent.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)sent.DayOfWeek, d[3]);
        }

        [Fact]
        public void NetTransBatch()
        {
            csTrade[] xTrade = Batch("127.0.0.1", line.Port);
            Assert.True(new xTrans().NetTrans(11, xTrade, true));
            AssertBatchAnswered(xTrade, 11);

            // Undecoded, xRetBuff is the whole reply frame.
            xTrade = Batch("127.0.0.1", line.Port);
            new xTrans().NetTrans(12, xTrade, false);
            // Terminal 12 = 0x0C and length 2 are followed by the status bytes and the checksum
            // 02+00+0C+02+05+33 = 0x48, unescaped because no byte is B7 or BE.
            Assert.Equal(new byte[] { 0xB7, 0x02, 0x00, 0x0C, 0x02, 0x05, 0x33, 0x00, 0x48, 0xB7 }, xTrade[0].xRetBuff);

            // With nothing listening, the batch is expected to fail and leave xRetBuff of the
            // middle trade null.
            xTrade = Batch("127.0.0.1", FreePort());
            Assert.False(new xTrans().NetTrans(13, xTrade, true));
            Assert.Null(xTrade[1].xRetBuff);
        }

        [Fact]
        public void NetTransOneTrade()
        {
            // This overload is expected to return the decoded data bytes directly rather than fill
            // a csTrade.
            byte[] ret = new xTrans().NetTrans(14, "127.0.0.1", 0xF0, null, line.Port, 1000, true);
            Assert.Equal(new byte[] { 0x12, 0x05 }, ret);
        }

        [Fact]
        public void SocketSession()
        {
            xTrans t = new xTrans();
            Assert.False(t.SocketOpen("127.0.0.1", FreePort(), 3000));
            // A failed open is expected to leave the same xTrans usable for the next SocketOpen.
            Assert.True(t.SocketOpen("127.0.0.1", line.Port, 3000));
            Assert.Equal(new byte[] { 0x12, 0x05 }, t.SocketComm(0xF0, 15, null, 1000, true));
            Assert.Equal(new byte[] { 0x05, 0x33 }, t.SocketComm(0x38, 15, new byte[] { 0x01 }, 1000, true));

            // Encoder escapes the B7 in the data, so the device's B7-delimited framing sees a
            // single frame and logs the unescaped byte. No reply is read here, so the loop polls
            // the log for up to 5 s.
            t.SocketDirectComm(new xFunc().Encoder(16, 0x51, new byte[] { 0xB7 }));
            for (int i = 0; i < 50 && Received(16).Count == 0; i++) Thread.Sleep(100);
            t.SocketClose();
            Assert.Equal(new byte[] { 0xB7 }, Received(16)[0].Data);
            // Exactly two requests carry terminal 15: the two SocketComm calls above.
            Assert.Equal(2, Received(15).Count);
        }

        [Fact]
        public void ComTransBatch()
        {
            // With no IP, xPortNum 41 is used as the serial number, which matches the COM41 link
            // the fixture creates.
            csTrade[] xTrade = Batch(null, 41);
            Assert.True(new xTrans().ComTrans(21, xTrade, true));
            AssertBatchAnswered(xTrade, 21);
        }

        [Fact]
        public void CommitComTransWithSleepTime()
        {
            xTrans t = new xTrans();
            Assert.True(t.ComOpen(41, 9600, 1000));
            // The frame returned is raw and is decoded separately below.
            byte[] frame = t.CommitComTrans(0xF0, 22, null, 1000, 50);
            Assert.True(t.ComClose());
            byte[] ret = null;
            Assert.Equal("12 05", new xFunc().Decoder(frame, 22, ref ret));
        }

        [Fact]
        public void ComOpenWithoutALine()
        {
            xTrans t = new xTrans();
            // No COM99 link exists, so the open is expected to fail.
            Assert.False(t.ComOpen(99, 9600, 1000));

            csTrade[] xTrade = Batch(null, 99);
            byte[] before = { 0x01 };
            xTrade[1].xRetBuff = before;
            Assert.False(t.ComTrans(23, xTrade, true));
            // A failed ComTrans is expected to leave xRetBuff untouched, the very same array and
            // not a copy.
            Assert.Same(before, xTrade[1].xRetBuff);
        }
    }
}
