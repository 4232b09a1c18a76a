/*
 * Tests xFunc's framing against hand-built byte frames: Encoder's escaping and checksum, Decoder's
 * result text and error strings, the Decoder overload without a terminal number, and IsNumber.
 * Reply() returns a fresh array on each call, so each error case changes one byte of its own copy
 * and the cases stay independent.
 */
using galvaRex;
using Xunit;

namespace galvaRex.Tests
{
    public class FuncTests
    {
        // Terminal 1, data 05 B7 FF: the B7 is escaped as BE BF, checksum 02+00+01+03+05+B7+FF = 01C1.
        static byte[] Reply()
        {
            return new byte[] { 0xB7, 0x02, 0x00, 0x01, 0x03, 0x05, 0xBE, 0xBF, 0xFF, 0x01, 0xC1, 0xB7 };
        }

        [Fact]
        public void EncoderFramesAndEscapes()
        {
            // The 03 after terminal 00 01 equals the code byte 38 plus the two data bytes. Both
            // data bytes need escaping (B7 to BE BF, BE to BE BD), so the checksum covers the
            // unescaped bytes: 1+0+1+3+56+183+190 = 434 = 0x1B2.
            byte[] pack = new xFunc().Encoder(1, 0x38, new byte[] { 0xB7, 0xBE });
            // Checksum 01+00+01+03+38+B7+BE = 01B2.
            Assert.Equal(new byte[] { 0xB7, 0x01, 0x00, 0x01, 0x03, 0x38, 0xBE, 0xBF, 0xBE, 0xBD, 0x01, 0xB2, 0xB7 }, pack);
        }

        [Fact]
        public void DecoderReadsAGoodReply()
        {
            byte[] ret = null;
            Assert.Equal("05 B7 FF", new xFunc().Decoder(Reply(), 1, ref ret));
            Assert.Equal(new byte[] { 0x05, 0xB7, 0xFF }, ret);

            // Flag 0x12 is a reply too.
            byte[] frame = Reply();
            frame[1] = 0x12;
            // Raising the flag from 0x02 to 0x12 adds 0x10 to the sum, so the low checksum byte
            // moves from C1 to D1 to keep the frame valid.
            frame[10] = 0xD1;
            Assert.Equal("05 B7 FF", new xFunc().Decoder(frame, 1, ref ret));
        }

        [Fact]
        public void DecoderErrors()
        {
            xFunc f = new xFunc();
            byte[] ret = null;
            Assert.Equal("Err:解码数组为NULL！", f.Decoder(null, 1, ref ret));
            Assert.Equal("Err:设备无应答！", f.Decoder(new byte[0], 1, ref ret));
            // This frame has length 0 and no data; the pattern lets the middle word of the message
            // vary, so only its fixed start and end are pinned.
            Assert.Matches("^Err:非\\w+应答包！$", f.Decoder(new byte[] { 0xB7, 0x02, 0x00, 0x01, 0x00, 0xB7 }, 1, ref ret));

            byte[] frame = Reply();
            // Each case below spoils exactly one thing in a fresh copy: the leading marker, the
            // flag (0x01 is the request flag Encoder writes), the trailing marker at index 11, the
            // terminal asked for, and the low checksum byte.
            frame[0] = 0x00;
            Assert.Equal("Err:首标记错误！", f.Decoder(frame, 1, ref ret));
            frame = Reply();
            frame[1] = 0x01;
            Assert.Equal("Err:非应答包！", f.Decoder(frame, 1, ref ret));
            frame = Reply();
            frame[11] = 0x00;
            Assert.Equal("Err:结束符错误！", f.Decoder(frame, 1, ref ret));
            Assert.Equal("Err:非请求终端的应答包！", f.Decoder(Reply(), 2, ref ret));
            frame = Reply();
            frame[10] = 0xC2;
            Assert.Equal("Err:校验和错误！", f.Decoder(frame, 1, ref ret));
            // ret was null on entry, and none of the failing calls above is expected to write it.
            Assert.Null(ret);
        }

        [Fact]
        public void DecoderWithoutTerminalAcceptsAnyTerminal()
        {
            byte[] frame = Reply();
            frame[3] = 0x05;
            // Terminal 5 in place of 1 adds 4 to the sum, so C1 becomes C5; this overload is
            // expected not to compare the terminal at all.
            frame[10] = 0xC5;
            byte[] ret = null;
            Assert.Equal("05 B7 FF", new xFunc().Decoder(frame, ref ret));
            Assert.Equal(new byte[] { 0x05, 0xB7, 0xFF }, ret);
        }

        [Fact]
        public void IsNumberRefusesALetter()
        {
            // Despite its name, IsNumber is expected to return true for the letter, which the test
            // treats as refused input, and false for a digit and for backspace.
            Assert.True(xFunc.IsNumber('a'));
            Assert.False(xFunc.IsNumber('7'));
            Assert.False(xFunc.IsNumber('\b'));
        }
    }
}
