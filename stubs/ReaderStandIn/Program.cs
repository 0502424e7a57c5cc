// Stand-in for the card reader, which these machines lack: a plain program that answers the
// window's requests as the reader does, keeping its state in memory. Not the reader's firmware.
// Arguments: device port, server host, server port (defaults 8002, 127.0.0.1, 8003).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ReaderStandIn
{
    public static class Program
    {
        static readonly string[] fields = { "IP", "Mask", "Gateway", "DNS", "MAC" };

        // Replaced whole on CMD_SetNetConf, so the search thread always sees one configuration.
        static JObject netConf = new JObject(
            new JProperty("IP", "127.0.0.1"),
            new JProperty("Mask", "255.0.0.0"),
            new JProperty("Gateway", "127.0.0.1"),
            new JProperty("DNS", "127.0.0.1"),
            new JProperty("MAC", "00:00:00:00:00:01"));

        public static void Main(string[] args)
        {
            int portDevice = args.Length > 0 ? Int32.Parse(args[0]) : 8002;
            string serverHost = args.Length > 1 ? args[1] : "127.0.0.1";
            int portServer = args.Length > 2 ? Int32.Parse(args[2]) : 8003;

            UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, 8000));
            TcpListener netConfListener = new TcpListener(IPAddress.Any, 8001);
            TcpListener deviceListener = new TcpListener(IPAddress.Any, portDevice);
            netConfListener.Start();
            deviceListener.Start();
            new Thread(() => answerSearch(udp)) { IsBackground = true }.Start();
            new Thread(() => serve(netConfListener, answerNetConf)) { IsBackground = true }.Start();
            new Thread(() => serve(deviceListener, printLines)) { IsBackground = true }.Start();
            Console.WriteLine($"reader stand-in: search on UDP 8000, net conf on TCP 8001, device on TCP {portDevice}; lines typed here go to {serverHost}:{portServer}");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    using (TcpClient client = new TcpClient(serverHost, portServer))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(line);
                        client.GetStream().Write(data, 0, data.Length);
                    }
                }
                catch (SocketException ex)
                {
                    Console.WriteLine("send to server failed: " + ex.Message);
                }
            }
            Thread.Sleep(Timeout.Infinite);
        }

        static void answerSearch(UdpClient udp)
        {
            while (true)
            {
                IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                byte[] request = udp.Receive(ref sender);
                try
                {
                    if ((string)JObject.Parse(Encoding.UTF8.GetString(request))["Command"] != "CMD_SearchReader")
                    {
                        continue;
                    }
                }
                catch (JsonException)
                {
                    continue;
                }
                JObject current = netConf;
                JObject answer = new JObject(
                    new JProperty("Command", "CMD_SearchReader"),
                    new JProperty("Data", new JObject(
                        new JProperty("IP", current["IP"]),
                        new JProperty("MAC", current["MAC"]))));
                byte[] data = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
                udp.Send(data, data.Length, sender);
            }
        }

        static void serve(TcpListener listener, Action<NetworkStream> handle)
        {
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    client.ReceiveTimeout = 500;
                    try
                    {
                        handle(client.GetStream());
                    }
                    catch (IOException ex)
                    {
                        Console.WriteLine("connection failed: " + ex.Message);
                    }
                }
            }
        }

        // The window writes one JSON object and keeps the connection open until it has read the
        // answer, so exactly one JSON value is read here, not the stream to its end.
        static void answerNetConf(NetworkStream stream)
        {
            JObject answer;
            try
            {
                JObject request = (JObject)JToken.ReadFrom(new JsonTextReader(new StreamReader(stream, Encoding.UTF8)));
                string command = (string)request["Command"];
                if (command == "CMD_GetNetConf")
                {
                    answer = new JObject(
                        new JProperty("Command", command),
                        new JProperty("Data", netConf),
                        new JProperty("Response", 1));
                }
                else if (command == "CMD_SetNetConf")
                {
                    JObject data = (JObject)request["Data"];
                    JObject newConf = new JObject();
                    foreach (string field in fields)
                    {
                        newConf[field] = (string)data[field];
                    }
                    netConf = newConf;
                    answer = new JObject(
                        new JProperty("Command", command),
                        new JProperty("Response", 1));
                }
                else
                {
                    answer = new JObject(new JProperty("Command", command), new JProperty("Response", 0));
                }
            }
            catch (Exception)
            {
                answer = new JObject(new JProperty("Response", 0));
            }
            string text = answer.ToString(Formatting.None);
            Console.WriteLine("net conf answer: " + text);
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        static void printLines(NetworkStream stream)
        {
            Console.WriteLine("device received: " + new StreamReader(stream, Encoding.UTF8).ReadToEnd());
        }
    }
}
