/*
 * Exchanges encoded command packets with terminals over TCP or a serial port and collects each
 * terminal's reply. Callers can hand over an array of csTrade records, which NetTrans or ComTrans
 * send one after another over a single connection, storing each reply in xRetBuff. Callers can
 * instead drive a connection themselves through SocketOpen, SocketComm and SocketClose, or through
 * ComOpen, CommitComTrans and ComClose, called in that order. Every packet is built by
 * xFunc.Encoder, a reply counts as complete once its last byte is 0xB7, and xFunc.Decoder is
 * applied to it only when NeedDecode is set. The socket and endpoint fields are shared by all TCP
 * methods of an instance, while the receive buffer and its length are static and so shared by
 * every instance.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.IO.Ports;
using System.Threading;

namespace galvaRex
{
	public class xTrans : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;
        /// <summary>
        /// Static, so every xTrans instance reads into the same 1024 bytes; both the TCP and serial
        /// receive paths fill it, and ReceiveBufLen counts the valid bytes.
        /// </summary>
        private static byte[] ReceiveBuf = new byte[1024];
        private static int ReceiveBufLen = 0;
        /// <summary>
        /// Replaced on each connect by xNetTrans, the single-trade NetTrans and SocketOpen;
        /// CommitTcpTrade, SocketDirectComm and SocketClose use whichever socket was created last.
        /// </summary>
        private Socket xSocket;
        /// <summary>
        /// Set at connect time and also passed by ref to ReceiveFrom, which may overwrite it with
        /// the sender's address.
        /// </summary>
        private EndPoint tempRemoteEP;
        /// <summary>
        /// Created in InitializeComponent and registered with components, so Dispose releases it
        /// along with the container; ComOpen creates a new one if it is null.
        /// </summary>
        private SerialPort sp;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The serial port belongs to components, so disposing the container also disposes the
            // port.
            if( disposing )
            {
                if(components != null)                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.sp = new System.IO.Ports.SerialPort(this.components);
            this.SuspendLayout();
            // 
            // sp
            // 
            this.sp.DtrEnable=true;

            // 
            // xTrans
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Red;
            this.Cursor = System.Windows.Forms.Cursors.Hand;
            this.Name = "xTrans";
            this.Size = new System.Drawing.Size(14, 13);
            this.ResumeLayout(false);

        }

		public xTrans()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

        /// <summary>
        /// Fills in a clock payload where needed, sums the per-trade timeouts and hands everything
        /// to xNetTrans. Returns false for a null or empty array, a failed connect or any
        /// exception, including an unparsable IP. Otherwise it returns true, even if some trades
        /// got no reply, in which case their xRetBuff is null.
        /// </summary>
        public bool NetTrans(int xTerminalNum, csTrade [] xTrade, bool NeedDecode)
        {
            if (xTrade == null)
            {
                return false;
            }

            if (xTrade.Length == 0)
            {
                return false;
            }

            int xTimeOut = 0;
            int i;

            try
            {
                xTimeOut = 0;
                for (i = 0; i < xTrade.Length; i++)
                {
                    // For example, three trades of 2000 ms each give 6000 ms, which becomes the
                    // socket receive timeout.
                    xTimeOut += xTrade[i].xTimeOutMilliSeconds;

                    byte xTxcode = xTrade[i].xTxcode;
                    // Only a 0x1C trade without a payload gets one; a caller-supplied payload is
                    // sent as given.
                    if (xTxcode == 0x1C && xTrade[i].xDataBuff == null)
                    {
                        byte[] xWeekday = { 0x07, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06 };

                        xTrade[i].xDataBuff = new byte[7];
                        // Each decimal value is turned into text and parsed as hex, so its digits
                        // land in the two nibbles: year 2024 gives "24", stored as 0x24, minute 45
                        // becomes 0x45, and a single digit such as month 7 becomes 0x07.
                        xTrade[i].xDataBuff[0] = Convert.ToByte(DateTime.Now.Year.ToString().Substring(2), 16);
                        xTrade[i].xDataBuff[1] = Convert.ToByte(DateTime.Now.Month.ToString(), 16);
                        xTrade[i].xDataBuff[2] = Convert.ToByte(DateTime.Now.Day.ToString(), 16);
                        //if weekday = sunday
                        if (System.DateTime.Now.DayOfWeek == DayOfWeek.Sunday)
                        {
                            xTrade[i].xDataBuff[3] = 0x07;
                        }
                        else
                        {
                            // DayOfWeek counts Sunday as 0, so the table maps Monday to Saturday
                            // onto 0x01 to 0x06 and Sunday onto 0x07, the same value the branch
                            // above writes.
                            xTrade[i].xDataBuff[3] = xWeekday[(int)DateTime.Now.DayOfWeek];
                        }

                        xTrade[i].xDataBuff[4] = Convert.ToByte(DateTime.Now.Hour.ToString(), 16);
                        xTrade[i].xDataBuff[5] = Convert.ToByte(DateTime.Now.Minute.ToString(), 16);
                        xTrade[i].xDataBuff[6] = Convert.ToByte(DateTime.Now.Second.ToString(), 16);
                    }
                }

                if (!xNetTrans(xTerminalNum, xTrade, NeedDecode, xTimeOut))
                {
                    return false;
                }

            }
            catch
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Opens one connection to the IP and port of the first trade and sends every trade over it
        /// in order; the addresses of later trades are not used. Returns false only when the
        /// connect fails; a trade whose reply never arrives just gets a null xRetBuff.
        /// </summary>
        private bool xNetTrans(int xTerminalNum, csTrade [] xTrade,bool NeedDecode,int TotalTimeOut )
        {
            xSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // The summed timeout caps each blocking ReceiveFrom in CommitTcpTrade, while each
            // trade's own timeout bounds its receive loop.
            xSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, TotalTimeOut);

            tempRemoteEP = new IPEndPoint(System.Net.IPAddress.Parse(xTrade[0].xIP), xTrade[0].xPortNum);

            //Set Non-blocking mode
            xSocket.Blocking = false;
         
            try
            {
                //Stablish connection with remote host
                xSocket.Connect(tempRemoteEP);
            }
            catch (SocketException se)
            {
                // A non-blocking connect raises WouldBlock while the connection is still in
                // progress. Writability within 1,000,000 microseconds (1 second) with no socket
                // error means it completed; a refused connect can also be writable, with its
                // error pending.
                if (se.SocketErrorCode == SocketError.WouldBlock)//Operation Successful but Blocking
                {
                    if (xSocket.Poll(1000000, SelectMode.SelectWrite) && (int)xSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Error) == 0)
                    {
                        // Back to blocking so ReceiveFrom waits up to the receive timeout instead
                        // of throwing WouldBlock when no data is ready yet.
                        xSocket.Blocking = true;
                    }
                    else
                    {                                                 
                        xSocket.Close();
                        return false;
                    }
                }
                else
                {
                    xSocket.Close();
                    return false;
                }
            }
            

            int i;
            
            for (i = 0; i < xTrade.Length; i++)
            {
                // Each trade reuses tempRemoteEP and the static receive buffer, so trades must run
                // one at a time.
                byte[] ret = CommitTcpTrade(xTrade[i].xTxcode, xTerminalNum, xTrade[i].xDataBuff, xTrade[i].xTimeOutMilliSeconds);
                if (NeedDecode && ret != null)
                {
                    xFunc f = new xFunc();
                    byte[] RetBuff = null;
                    f.Decoder(ret, xTerminalNum, ref RetBuff);
                    xTrade[i].xRetBuff = RetBuff;
                }
                else
                {
                    xTrade[i].xRetBuff = ret;
                }
            }
            // Shutdown can throw if the peer has already dropped the connection; errors here are
            // ignored so the result stands.
            try
            {
                xSocket.Shutdown(SocketShutdown.Both);
                xSocket.Close();
            }
            catch { }

            return true;
        }

        /// <summary>
        /// Connects, sends one packet, closes the socket and returns the reply, decoded when
        /// NeedDecode is set. Returns null when the connect fails or no complete reply arrives.
        /// Unlike the array form it adds no clock payload, and an exception from parsing xIP
        /// reaches the caller.
        /// </summary>
        public byte[] NetTrans(int xTerminalNum, string xIP, byte xTxcode, byte[] DataBuff, int PortNum, int TimeOutMilliSeconds, bool NeedDecode) 
        {
            
            xSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            xSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, TimeOutMilliSeconds);

            tempRemoteEP = new IPEndPoint(System.Net.IPAddress.Parse(xIP), PortNum);

            //Set Non-blocking mode
            xSocket.Blocking = false;

            try
            {
                //Stablish connection with remote host
                xSocket.Connect( tempRemoteEP ); 
            }
            catch(SocketException se)
            {
                if (se.SocketErrorCode == SocketError.WouldBlock)//Operation Successful but Blocking
                {
                    // Same one-second writability and socket-error check as in xNetTrans.
                    if (xSocket.Poll(1000000, SelectMode.SelectWrite) && (int)xSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Error) == 0)
                    {
                        xSocket.Blocking = true;
                    }
                    else
                    {
                        xSocket.Close();
                        return null;
                    }
                }
                else
                {
                    xSocket.Close();
                    return null;
                }
            }
            
            byte[] ret = CommitTcpTrade(xTxcode, xTerminalNum, DataBuff, TimeOutMilliSeconds);
            
            try
            {
                xSocket.Shutdown(SocketShutdown.Both);
                xSocket.Close();
            }
            catch { }
            
            // RetBuff starts as null and holds whatever Decoder assigns to it.
            if (NeedDecode && ret!=null)
            {
                xFunc f = new xFunc();
                byte[] RetBuff = null;
                f.Decoder(ret, xTerminalNum,  ref RetBuff);
                return RetBuff;
            }
            else
            {
                return ret;
            }           
        }
        
        /// <summary>
        /// Encodes and sends one packet on the connected xSocket, then gathers incoming chunks into
        /// BigBuff until the bytes so far end in 0xB7 or TimeOutMilliSeconds passes. Returns a copy
        /// of the reply. It returns null on timeout, on any send or receive error (including the
        /// socket's own receive timeout) and on a reply longer than 1024 bytes, which overruns
        /// BigBuff.
        /// </summary>
        private byte[] CommitTcpTrade(byte xTxcode, int xTerminalNum, byte[] DataBuff, int TimeOutMilliSeconds )
        {
            byte[] xPack;
            xFunc f = new xFunc();
            ReceiveBuf.Initialize();
            // Reset so the check after the loop sees only bytes from this call.
            ReceiveBufLen = 0;

            try
            {
                xPack = f.Encoder(xTerminalNum, xTxcode, DataBuff);
                
                xSocket.SendTo(xPack, 0, xPack.Length, SocketFlags.None, tempRemoteEP); //发送

                // Gives the terminal 120 ms to answer before the first read.
                System.Threading.Thread.Sleep(120);

                try
                {
                    byte[] BigBuff = new byte[1024];//Declare a big buffer 
                    int RealBuffLen= 0;
                    int j;
                    DateTime dt=DateTime.Now;
                    // The deadline is tested only between reads, so a blocking ReceiveFrom can
                    // stretch the wait up to the socket's receive timeout.
                    while (DateTime.Now.Subtract(dt).TotalMilliseconds < TimeOutMilliSeconds)
                    {
                        // Pumps pending window messages so the form stays responsive while the
                        // caller's thread waits here.
                        System.Windows.Forms.Application.DoEvents();
                       
                        // A return of 0 means the peer closed its side; the loop then keeps
                        // calling until the deadline.
                        ReceiveBufLen = xSocket.ReceiveFrom(ReceiveBuf, ReceiveBuf.Length, SocketFlags.None, ref tempRemoteEP);
                        if (ReceiveBufLen > 0)
                        {
                            //Append to BigBuff
                            for (j = 0; j < ReceiveBufLen; j++)
                            {
                                BigBuff[RealBuffLen++] = ReceiveBuf[j];
                            }

                            if (RealBuffLen > 1)
                            {
                                // The reply counts as complete once the bytes gathered so far, at
                                // least two, end in 0xB7, even when that 0xB7 arrives alone.
                                if (BigBuff[RealBuffLen - 1] == 0xb7)
                                {
                                    byte[] TempBuff = new byte[RealBuffLen];
                                    for (int i = 0; i < RealBuffLen; i++)
                                    {
                                        TempBuff[i] = BigBuff[i];
                                    }
                                    return TempBuff;
                                }
                            }
                            
                        }

                    }

               
                }
                catch
                {
                    return null;
                }
            }
            catch
            {
               return null;
            }

            // Reached only after the deadline passes without a complete reply in BigBuff; these
            // checks look at the last chunk alone, which is still in ReceiveBuf.
            if (ReceiveBufLen == 0)
            {
                return null;
            }

                if (ReceiveBufLen > 1)
                {
                    if (ReceiveBuf[ReceiveBufLen - 1] == 0xb7)
                    {
                        byte[] TempBuff = new byte[ReceiveBufLen];
                        for (int i = 0; i < ReceiveBufLen; i++)
                        {
                            TempBuff[i] = ReceiveBuf[i];
                        }
                        return TempBuff;
                    }
                }
       
           return null;
      }

        /// <summary>
        /// Connects xSocket to xIP:xPortNum with the same one-second non-blocking connect as
        /// NetTrans and leaves it open for SocketComm and SocketDirectComm. Returns false if the
        /// connect fails. xTotalTimeOut becomes the receive timeout for every later read on this
        /// socket.
        /// </summary>
        public bool SocketOpen(string xIP, int xPortNum, int xTotalTimeOut)
        {
            xSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            xSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, xTotalTimeOut);

            tempRemoteEP = new IPEndPoint(System.Net.IPAddress.Parse(xIP), xPortNum);

            //Set Non-blocking mode
            xSocket.Blocking = false;

            try
            {
                //Stablish connection with remote host
                xSocket.Connect(tempRemoteEP);
            }
            catch (SocketException se)
            {
                if (se.SocketErrorCode == SocketError.WouldBlock)//Operation Successful but Blocking
                {
                    if (xSocket.Poll(1000000, SelectMode.SelectWrite) && (int)xSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Error) == 0)
                    {
                        xSocket.Blocking = true;
                    }
                    else
                    {
                        xSocket.Close();
                        return false;
                    }
                }
                else
                {
                    xSocket.Close();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Errors are ignored, including those from a socket that is already closed or was never
        /// opened.
        /// </summary>
        public void SocketClose()
        {
            try
            {
                xSocket.Shutdown(SocketShutdown.Both);
                xSocket.Close();
            }
            catch { }
        }

        /// <summary>
        /// Sends DataBuff as is, without xFunc encoding and without waiting for a reply; SocketOpen
        /// must come first, and send errors reach the caller.
        /// </summary>
        public void SocketDirectComm(byte[] DataBuff)
        {            
            xSocket.SendTo(DataBuff, 0, DataBuff.Length, SocketFlags.None, tempRemoteEP); //发送

        }

        /// <summary>
        /// Runs one trade over the connection from SocketOpen and leaves the socket open for
        /// further calls.
        /// </summary>
        public byte[] SocketComm(byte xTxcode, int xTerminalNum, byte[] DataBuff, int TimeOutMilliSeconds, bool NeedDecode)
        {

            byte[] ret = CommitTcpTrade(xTxcode, xTerminalNum, DataBuff, TimeOutMilliSeconds);
            
            if (NeedDecode && ret != null)
            {
                xFunc f = new xFunc();
                byte[] RetBuff = null;
                f.Decoder(ret, xTerminalNum, ref RetBuff);
                return RetBuff;
            }
            else
            {
                return ret;
            }
       
        }

        /// <summary>
        /// Serial counterpart of the array NetTrans: it uses the same clock payload and timeout
        /// sum, but all trades go through one opened COM port, which is closed afterwards. Returns
        /// false for a null or empty array, a port that will not open, or an exception.
        /// </summary>
        public bool ComTrans(int xTerminalNum, csTrade[] xTrade, bool NeedDecode)
        {
            if (xTrade == null)
            {
                return false;
            }

            if (xTrade.Length == 0)
            {
                return false;
            }

            int xTimeOut = 0;
            int i;

            try
            {
                xTimeOut = 0;
                for (i = 0; i < xTrade.Length; i++)
                {
                    xTimeOut += xTrade[i].xTimeOutMilliSeconds;

                    byte xTxcode = xTrade[i].xTxcode;
                    if (xTxcode == 0x1C && xTrade[i].xDataBuff == null)
                    {
                        byte[] xWeekday = { 0x07, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06 };

                        xTrade[i].xDataBuff = new byte[7];
                        xTrade[i].xDataBuff[0] = Convert.ToByte(DateTime.Now.Year.ToString().Substring(2), 16);
                        xTrade[i].xDataBuff[1] = Convert.ToByte(DateTime.Now.Month.ToString(), 16);
                        xTrade[i].xDataBuff[2] = Convert.ToByte(DateTime.Now.Day.ToString(), 16);
                        // Indexed directly; DayOfWeek Sunday is 0, which the table maps to 0x07.
                        xTrade[i].xDataBuff[3] = xWeekday[(int)DateTime.Now.DayOfWeek];
                        xTrade[i].xDataBuff[4] = Convert.ToByte(DateTime.Now.Hour.ToString(), 16);
                        xTrade[i].xDataBuff[5] = Convert.ToByte(DateTime.Now.Minute.ToString(), 16);
                        xTrade[i].xDataBuff[6] = Convert.ToByte(DateTime.Now.Second.ToString(), 16);
                    }
                }

                // Port and baud rate come from the first trade. The summed timeout becomes the
                // serial read and write timeout. If the port does not open, no trade is sent,
                // xRetBuff stays unchanged and false is returned.
                if (ComOpen(xTrade[0].xPortNum, xTrade[0].xBaudRate,xTimeOut))
                {
                    for (i = 0; i < xTrade.Length;  i++ )
                    {
                        // Uses the overload that pauses 500 ms before reading.
                        byte[] ret = CommitComTrans(xTrade[i].xTxcode, xTerminalNum, xTrade[i].xDataBuff, xTrade[i].xTimeOutMilliSeconds);
                        if (NeedDecode && ret != null)
                        {
                            xFunc f = new xFunc();
                            byte[] RetBuff = null;
                            f.Decoder(ret, xTerminalNum, ref RetBuff);
                            xTrade[i].xRetBuff = RetBuff;
                        }
                        else
                        {
                            xTrade[i].xRetBuff = ret;
                        }

                      
                    }
                    ComClose();
                }
                else
                {
                    return false;
                }

            }
            catch
            {                
                return false;
            }




            return true;
        }

        /// <summary>
        /// Closes the port if it is already open, then applies 8 data bits, no parity, one stop
        /// bit, 1024-byte buffers and xTimeOut for reads and writes, and opens it. For example,
        /// xComPort 3 opens "COM3". Returns false if any setting is rejected or the port cannot be
        /// opened, for instance when another program holds it.
        /// </summary>
        public bool ComOpen(int xComPort, int xBaudRate, int xTimeOut)
        {
            if (sp ==null)
	        {
                // A port created here is not added to components.
                sp = new SerialPort();
         	}

            try
            {
                if (sp.IsOpen == true)
                {
                    sp.Close();
                }
                sp.PortName = "COM" + xComPort;
                sp.BaudRate = xBaudRate;
                sp.DataBits = 8;
                sp.Parity = Parity.None;
                sp.StopBits = StopBits.One;
                sp.ReadTimeout = xTimeOut;
                sp.ReadBufferSize = 1024;
                sp.WriteTimeout = xTimeOut;
                sp.WriteBufferSize = 1024;
            }
            catch
            {
                return false;
            }
            
            try
            {
                if (sp.IsOpen == true)
                {
                    sp.Close();
                    sp.Open();
                }
                else
                {
                    sp.Open();
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Encodes and writes one packet, waits 500 ms and returns whatever WaitComm collects
        /// within TimeOutMilliSeconds; ComOpen must have opened the port. The loop body runs once
        /// and returns, so null comes from WaitComm or from an exception while encoding.
        /// </summary>
        public byte[] CommitComTrans(byte xTxcode, int xTerminalNum, byte[] DataBuff, int TimeOutMilliSeconds)
        {
            byte[] xRetBuf=null;

            try
            {
                

                xFunc f = new xFunc();
                byte[] xPack = f.Encoder(xTerminalNum, xTxcode, DataBuff);

                SendComTrans(xPack);

                System.Threading.Thread.Sleep(500);
				
                int xTry = 0;
                while (xTry < 1)
                {
                    System.Windows.Forms.Application.DoEvents();

                    return WaitComm(TimeOutMilliSeconds);
                }



            }
            catch
            {
                return null;
            }

            return xRetBuf;
      }

        /// <summary>
        /// Same as the overload above, but the pause before reading is the caller's SleepTime in
        /// milliseconds.
        /// </summary>
        public byte[] CommitComTrans(byte xTxcode, int xTerminalNum, byte[] DataBuff, int TimeOutMilliSeconds, int SleepTime)
        {
            byte[] xRetBuf = null;

            try
            {

                xFunc f = new xFunc();
                byte[] xPack = f.Encoder(xTerminalNum, xTxcode, DataBuff);

                SendComTrans(xPack);

                System.Threading.Thread.Sleep(SleepTime);

                int xTry = 0;
                while (xTry < 1)
                {
                    System.Windows.Forms.Application.DoEvents();

                    return WaitComm(TimeOutMilliSeconds);
                }



            }
            catch
            {
                return null;
            }

            return xRetBuf;
        }

        /// <summary>
        /// Write errors, including a write timeout, are swallowed; the WaitComm that follows then
        /// simply times out and yields null.
        /// </summary>
        private void SendComTrans(byte[] DataBuff)
        {
            try
            {
                ReceiveBufLen = 0;
                sp.Write(DataBuff, 0, DataBuff.Length);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Polls the port and appends whatever is buffered to the static ReceiveBuf until at least
        /// 9 bytes have arrived and the last one is 0xB7, then returns a copy. Returns null once
        /// WaitMilliSeconds pass. It also returns null on any read error, including data that would
        /// run past the 1024-byte buffer, which makes Read throw.
        /// </summary>
        private byte[] WaitComm( int WaitMilliSeconds)
        {
            int i;

            try
            {
                i = 0;

                ReceiveBufLen = 0;

                DateTime xDT = DateTime.Now;
                TimeSpan ts;
				
                while (true)
                {
                    System.Windows.Forms.Application.DoEvents();
                    ts = DateTime.Now.Subtract(xDT);

                    if (ts.TotalMilliseconds > WaitMilliSeconds)
                    {
                        return null;
                    }
                    
                    
                    // Reads exactly what is buffered, so Read does not block; i tracks the write
                    // offset into ReceiveBuf.
                    if (sp.BytesToRead>0)
                    {
                        int xRead = sp.Read(ReceiveBuf, i, sp.BytesToRead);
                        ReceiveBufLen = ReceiveBufLen + xRead;
                        i = ReceiveBufLen;
                    }

                    // Replies shorter than 9 bytes are never accepted, even if they end in 0xB7.
                    if (ReceiveBufLen < 9)
                    {
                        continue;
                    }

                    if (ReceiveBuf[ReceiveBufLen - 1] == 0xb7)
                    {
                        break;
                    }


                }

                byte[] xBuffer = new byte[ReceiveBufLen];

                for (i = 0; i < ReceiveBufLen; i++)
                {
                    xBuffer[i] = ReceiveBuf[i];
                }

                return xBuffer;


            }
            catch
            {
            }
            
            return null;
        }
	
          
        /// <summary>
        /// Returns true whether it closed the port or found it already closed; returns false if
        /// closing throws or sp is null.
        /// </summary>
        public bool ComClose()
        {
            try
            {
                if (this.sp.IsOpen == true)
                {
                    this.sp.Close();
                    return true;
                }
                return true;
            }
            catch
            {
                return false;
            }

        }


        
    }
}
