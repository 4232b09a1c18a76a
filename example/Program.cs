/*
 * Builds one csTrade per code in xTxcodes, all aimed at one controller either over the network (IP
 * and port) or over a serial line (port number and baud rate). It then sends them as one batch
 * through xTrans with terminal number 1 and decoding on, and prints each code beside its xRetData
 * text.
 */
using System;
using galvaRex;

namespace Example
{
    class Program
    {
        // Example.exe IP PORT  or  Example.exe com NUMBER BAUD
        static void Main(string[] args)
        {
            bool xCom = args.Length > 0 && args[0] == "com";
            // Network mode needs IP and PORT, which is two arguments; serial mode needs "com",
            // NUMBER and BAUD, which is three. The count checked therefore depends on the first
            // argument.
            if (args.Length < (xCom ? 3 : 2))
            {
                Console.WriteLine("usage: Example.exe IP PORT | Example.exe com NUMBER BAUD");
                return;
            }
            byte[] xTxcodes = { 0x1C, 0x30, 0xF0 };    //校时, 查询时间, 查询版本号
            csTrade[] xTrade = new csTrade[xTxcodes.Length];
            for (int i = 0; i < xTrade.Length; i++)
            {
                xTrade[i] = new csTrade();
                xTrade[i].xTxcode = xTxcodes[i];
                xTrade[i].xTimeOutMilliSeconds = 1000;
                if (xCom)
                {
                    // In serial mode xPortNum holds the COM number rather than a TCP port, and xIP
                    // is left unset; int.Parse throws on a non-numeric argument.
                    xTrade[i].xPortNum = int.Parse(args[1]);
                    xTrade[i].xBaudRate = int.Parse(args[2]);
                }
                else
                {
                    xTrade[i].xIP = args[0];
                    xTrade[i].xPortNum = int.Parse(args[1]);
                }
            }

            xTrans xTrans = new xTrans();
            if (xCom)
                xTrans.ComTrans(1, xTrade, true);
            else
                xTrans.NetTrans(1, xTrade, true);

            foreach (csTrade t in xTrade)
            {
                Console.WriteLine(t.xTxcode.ToString("X2") + ": " + t.xRetData);
            }
        }
    }
}
