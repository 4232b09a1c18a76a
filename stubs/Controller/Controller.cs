// Stand-in for the access controller, a device that is not here. It answers galvaRex's request
// frames over TCP on 127.0.0.1 (and, through socat, over a serial line) with replies read from
// a file. It does its own framing and does not reference galvaRex.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Controller
{
    public class Request
    {
        public int TerminalNum;
        public byte Txcode;
        public byte[] Data;
    }

    public class Controller
    {
        public readonly List<Request> Requests = new List<Request>();
        private readonly Dictionary<byte, byte[]> replies;
        private readonly TcpListener listener;

        public Controller(int port, Dictionary<byte, byte[]> replies)
        {
            this.replies = replies;
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: Controller.exe PORT [REPLIES]");
                return;
            }
            string path = args.Length > 1 ? args[1] : "stubs/Controller/replies.txt";
            Controller c = new Controller(int.Parse(args[0]), LoadReplies(path));
            c.Start();
            Console.WriteLine("listening on 127.0.0.1:" + c.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// One line a Txcode: "30: 26 12 13 07 16 30 05", the hex data answered to that Txcode.
        /// </summary>
        public static Dictionary<byte, byte[]> LoadReplies(string path)
        {
            Dictionary<byte, byte[]> replies = new Dictionary<byte, byte[]>();
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split(':');
                if (parts.Length != 2) continue;
                string[] hex = parts[1].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                byte[] data = new byte[hex.Length];
                for (int i = 0; i < hex.Length; i++) data[i] = Convert.ToByte(hex[i], 16);
                replies[Convert.ToByte(parts[0].Trim(), 16)] = data;
            }
            return replies;
        }

        public void Start()
        {
            listener.Start();
            Thread t = new Thread(AcceptLoop);
            t.IsBackground = true;
            t.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch { return; }
                Thread t = new Thread(() => Serve(client));
                t.IsBackground = true;
                t.Start();
            }
        }

        // A frame runs from a B7 to the next B7; bytes outside a frame are dropped.
        private void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                List<byte> frame = new List<byte>();
                byte[] buf = new byte[1024];
                int n;
                try
                {
                    while ((n = stream.Read(buf, 0, buf.Length)) > 0)
                    {
                        for (int i = 0; i < n; i++)
                        {
                            if (frame.Count == 0 && buf[i] != 0xB7) continue;
                            frame.Add(buf[i]);
                            if (frame.Count > 1 && buf[i] == 0xB7)
                            {
                                byte[] reply = Answer(frame);
                                stream.Write(reply, 0, reply.Length);
                                frame.Clear();
                            }
                        }
                    }
                }
                catch (IOException) { }
            }
        }

        private byte[] Answer(List<byte> raw)
        {
            List<byte> f = new List<byte>();
            for (int i = 0; i < raw.Count; i++)
            {
                if (raw[i] == 0xBE && i + 1 < raw.Count && raw[i + 1] == 0xBF) { f.Add(0xB7); i++; }
                else if (raw[i] == 0xBE && i + 1 < raw.Count && raw[i + 1] == 0xBD) { f.Add(0xBE); i++; }
                else f.Add(raw[i]);
            }
            int terminal = f.Count >= 4 ? (f[2] << 8) + f[3] : 0;
            if (f.Count < 9 || f[1] != 0x01)
            {
                Console.WriteLine("bad frame: " + Hex(f, 0, f.Count));
                return Frame(terminal, new byte[] { 0x05, 0x55 });
            }
            int dataLen = f.Count - 9;
            Console.WriteLine("terminal " + terminal + " txcode " + f[5].ToString("X2") + " data " + Hex(f, 6, dataLen));
            Request r = new Request();
            r.TerminalNum = terminal;
            r.Txcode = f[5];
            r.Data = f.GetRange(6, dataLen).ToArray();
            lock (Requests) Requests.Add(r);

            if (Sum(f, 1, f.Count - 4) != (f[f.Count - 3] << 8) + f[f.Count - 2])
                return Frame(terminal, new byte[] { 0x05, 0x44 });
            byte[] data;
            return Frame(terminal, replies.TryGetValue(f[5], out data) ? data : new byte[] { 0x05, 0x33 });
        }

        // B7, 0x02, terminal (2 bytes), length mod 256, data, checksum of 0x02 through the data
        // (high byte first), B7; B7 and BE between the markers are escaped.
        private static byte[] Frame(int terminal, byte[] data)
        {
            List<byte> f = new List<byte>();
            f.Add(0x02);
            f.Add((byte)(terminal >> 8));
            f.Add((byte)terminal);
            f.Add((byte)(data.Length % 256));
            f.AddRange(data);
            int sum = Sum(f, 0, f.Count - 1);
            f.Add((byte)(sum >> 8));
            f.Add((byte)sum);
            List<byte> o = new List<byte>();
            o.Add(0xB7);
            foreach (byte b in f)
            {
                if (b == 0xB7) { o.Add(0xBE); o.Add(0xBF); }
                else if (b == 0xBE) { o.Add(0xBE); o.Add(0xBD); }
                else o.Add(b);
            }
            o.Add(0xB7);
            return o.ToArray();
        }

        private static int Sum(List<byte> f, int start, int end)
        {
            int sum = 0;
            for (int i = start; i <= end; i++) sum += f[i];
            return sum;
        }

        private static string Hex(List<byte> f, int start, int count)
        {
            return BitConverter.ToString(f.GetRange(start, count).ToArray()).Replace('-', ' ');
        }
    }
}
