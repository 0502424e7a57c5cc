using IDAccess1500Demo.Config;
using IDAccess1500Demo.Controls;
using IDAccess1500Demo.Models.MACIp;
using IDAccess1500Demo.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using IDAccess1500Demo.Util;

namespace IDAccess1500Demo
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private bool listenThreadKeepAlive = true; //to stop thread from outside
        bool listening = false;

        private Thread listenThread;

        public MainWindow()
        {
            InitializeComponent();
            Model ConfigFromJsonFile = Lib.getSettingsFromJson();
            if (ConfigFromJsonFile != null)
            {
                textBoxPortDevice.Text = ConfigFromJsonFile.portDevice;
                textBoxPortServer.Text = ConfigFromJsonFile.portServer;
                textBoxIP.Text = ConfigFromJsonFile.IP;
                textBoxSend.Text = ConfigFromJsonFile.test;
            }
            tbBuzzerTime.Content = sbBuzzer.Value.ToString();
            tbRelayTime.Content = sbRelay.Value.ToString();
            tbLEDTime.Content = sbLED.Value.ToString();

        }
        public void listen()
        {
            Dispatcher.Invoke(() => { Console.WriteLine("listenThread started"); });

            // Establish the local endpoint for the socket.  
            List<TcpClient> clientList = new List<TcpClient>();

            string portServer = Dispatcher.Invoke(() => { return textBoxPortServer.Text; });
            Thread me = Thread.CurrentThread;
            // A non-numeric port or a port in use ends this thread with a message, and the
            // button shows that nothing listens.
            TcpListener server;
            try
            {
                server = new TcpListener(IPAddress.Any, Int32.Parse(portServer)); //listening on all network interfaces

                server.Start();
            }
            catch (Exception)
            {
                Dispatcher.Invoke(() => { btnListen.BorderBrush = Brushes.Black; listening = false; });
                MessageBox.Show("Listening failed. Check the server port entry.");
                return;
            }
            while (true)
            {
                // The flag is read through the dispatcher so this thread sees the value set by the
                // UI thread. Shutdown can therefore lag by up to one sleep period. A thread that a
                // later start has replaced ends too, even though the flag is true again.
                if (!Dispatcher.Invoke(() => { return listenThreadKeepAlive && listenThread == me; }))
                {
                    //terminate myself
                    server.Stop();
                    return;
                }
                // Pending is polled instead of a blocking Accept, so the loop can still notice the
                // stop flag when no reader connects.
                if (server.Pending())
                {
                    try
                    {
                        clientList.Add(server.AcceptTcpClient());
                    }
                    catch (Exception)
                    {
                        // This runs on the listener thread, so the message box blocks this loop
                        // until it is dismissed.
                        MessageBox.Show("Connection Failed.");
                    }

                }

                //is no a endless loop if listenThreadKeepAlive switches to false by main thread
                //receiving data, etc....

                foreach (TcpClient client in clientList)
                {
                    // Each accepted client is read once in the same pass it was accepted in, then
                    // closed and dropped from the list, so every connection is treated as one
                    // message.
                    string data = "";
                    data = data + DateTime.Now.ToString() + "\n";
                    data = data + client.Client.RemoteEndPoint.ToString() + "\n";
                    try
                    {
                        // A read failure is swallowed, so the entry is still logged with its time
                        // and endpoint but no payload. The poll waits up to a second for the
                        // reader's message to arrive after the connection was accepted.
                        client.Client.Poll(1000000, SelectMode.SelectRead);
                        data = data + readData(client.GetStream()) + "\n\n";
                    }
                    catch (Exception) { }

                    Dispatcher.Invoke(() => { tBInput.Text = tBInput.Text + data; });
                    Dispatcher.Invoke(() => { sVInput.ScrollToBottom(); });
                    client.Close();
                }

                clientList.Clear();
                Dispatcher.Invoke(() => { Console.WriteLine("listenThread running"); });

                // The half-second pause sets how often new connections are checked and how soon a
                // stop request is seen.
                Thread.Sleep(500);
            }

        }

        public string readData(NetworkStream stream)
        {
            String responseData = "";

            // Buffer for reading data
            Byte[] bytes = new Byte[1024];
            // Each Read may return fewer bytes than the buffer holds, so the loop appends chunks
            // until DataAvailable reports nothing buffered. DataAvailable only reflects bytes
            // already received, so a reply still in transit is cut off; callers sleep before
            // calling this to let the reply arrive.
            int i = 0;
            while (stream.DataAvailable)
            {
                // Loop to receive all the data sent by the client.
                i = stream.Read(bytes, 0, bytes.Length);
                // Only the first i bytes are decoded, because the buffer keeps stale bytes from
                // earlier, longer reads.
                responseData = responseData + System.Text.Encoding.ASCII.GetString(bytes, 0, i);

            }
            return (responseData);
        }

        private void btnListen_Click(object sender, RoutedEventArgs e)
        {
            if (listening)//stop listening
            {
                // Stopping only clears the flag; the thread ends on its own at its next loop check
                // and calls server.Stop there.
                listenThreadKeepAlive = false;
                btnListen.BorderBrush = Brushes.Black;
                listening = false;
            }
            else//start listening
            {
                // A thread stopped just before may still hold the port until its next check, so
                // the new thread waits for it to end before it listens.
                Thread previous = listenThread;
                ThreadStart ts = new ThreadStart(() => { previous?.Join(); listen(); });
                listenThread = new Thread(ts);
                listenThread.Start();
                listenThreadKeepAlive = true;
                btnListen.BorderBrush = Brushes.Green;
                listening = true;
            }

        }


        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            // Create a TcpClient.

            TcpClient tcpClient = new TcpClient();

            // Connect to the server
            try
            {
                // IPAddress.Parse checks the IP text; an invalid IP or port ends up in the catch
                // and shows the message.
                tcpClient.Connect(IPAddress.Parse(textBoxIP.Text).ToString(), Int32.Parse(textBoxPortDevice.Text));
            }
            catch (Exception)
            {
                MessageBox.Show("Connection failed. Make sure that the device is connected. Check IP and Port entry.");

            }
            // After a failed connect, Connected is false, so nothing is sent and the client is
            // only disposed.
            if (tcpClient.Connected)
            
            {
                // Get a client stream for reading and writing.

                using (NetworkStream stream = tcpClient.GetStream())
                {
                    string toSend = textBoxSend.Text;

                    // Translate the passed message into a Byte array.
                    byte[] data = System.Text.Encoding.Default.GetBytes(toSend);

                    // Send the message to the connected TcpServer.
                    stream.Write(data, 0, data.Length);
                }
                // Close and release the connection.
                tcpClient.Close();

            }
            tcpClient.Dispose();
        }

        private void tBRed_Click(object sender, RoutedEventArgs e)
        {
            setLEDColorPreview();
        }

        private void tBGreen_Click(object sender, RoutedEventArgs e)
        {
            setLEDColorPreview();

        }

        private void tBBlue_Click(object sender, RoutedEventArgs e)
        {
            setLEDColorPreview();

        }

        private void setLEDColorPreview()
        {
            // The colour value is built as a 3-bit number, red = 4, green = 2, blue = 1. For
            // example, red plus blue gives 5, which is shown as violet.
            int ledColor = 0;
            if (tBRed.IsChecked.Value)
            {
                ledColor = ledColor + 4;
            }
            if (tBGreen.IsChecked.Value)
            {
                ledColor = ledColor + 2;
            }
            if (tBBlue.IsChecked.Value)
            {
                ledColor = ledColor + 1;
            }
            switch (ledColor)
            {
                case (0):
                    {
                        lblLEDColorPreview.Background = Brushes.Transparent;

                        break;
                    }
                case (1):
                    {
                        lblLEDColorPreview.Background = Brushes.Blue;

                        break;
                    }
                case (2):
                    {
                        lblLEDColorPreview.Background = Brushes.Green;

                        break;
                    }
                case (3):
                    {
                        lblLEDColorPreview.Background = Brushes.Cyan;

                        break;
                    }
                case (4):
                    {
                        lblLEDColorPreview.Background = Brushes.Red;

                        break;
                    }
                case (5):
                    {
                        lblLEDColorPreview.Background = Brushes.Violet;

                        break;
                    }
                case (6):
                    {
                        lblLEDColorPreview.Background = Brushes.Yellow;

                        break;
                    }
                case (7):
                    {
                        lblLEDColorPreview.Background = Brushes.White;

                        break;
                    }
            }
        }

        private void btnAddLine_Click(object sender, RoutedEventArgs e)
        {
            string tboxSent = "";
            if (chkBL.IsChecked.Value)
            {
                tboxSent = tboxSent + "L";
            }
            // Slider values are whole numbers from 0 to 7 because snapping is on, so each value
            // becomes three digits. Order: optional L, relay bits, buzzer bits, then the optional
            // colour and LED bits.
            tboxSent = tboxSent + intToBinary3String((int)sbRelay.Value);
            tboxSent = tboxSent + intToBinary3String((int)sbBuzzer.Value);

            if (chkBColors.IsChecked.Value)
            {

                // Colour bits follow R, G, B order, matching the 4/2/1 weights in
                // setLEDColorPreview.
                if (tBRed.IsChecked.Value)
                {
                    tboxSent = tboxSent + "1";
                }
                else {
                    tboxSent = tboxSent + "0";
                }

                if (tBGreen.IsChecked.Value)
                {
                    tboxSent = tboxSent + "1";
                }
                else {
                    tboxSent = tboxSent + "0";
                }

                if (tBBlue.IsChecked.Value)
                {
                    tboxSent = tboxSent + "1";
                }
                else {
                    tboxSent = tboxSent + "0";
                }

                // With colours on, the string has 12 digits, otherwise 6, which are the two
                // lengths the send-box pattern accepts.
                tboxSent = tboxSent + intToBinary3String((int)sbLED.Value);

            }
            textBoxSend.Text = tboxSent;

        }

        /// <summary>
        /// Writes the lowest three bits, most significant first; 6 becomes "110". Values above 7
        /// still produce only three digits, for example 9 gives "111".
        /// </summary>
        private string intToBinary3String(int input)
        {
            string erg = "";
            if (input >= 4)
            {
                erg = erg + "1";
                input = input - 4;
            }
            else {
                erg = erg + "0";

            }
            if (input >= 2)
            {
                erg = erg + "1";
                input = input - 2;
            }
            else {
                erg = erg + "0";

            }

            if (input >= 1)
            {
                erg = erg + "1";
            }
            else {
                erg = erg + "0";

            }
            return (erg);
        }

        private void chkBColors_Click(object sender, RoutedEventArgs e)
        {
            if (chkBColors.IsChecked.Value)
            {
                tBRed.IsEnabled = true;
                tBBlue.IsEnabled = true;
                tBGreen.IsEnabled = true;
                sbLED.IsEnabled = true;

            }
            else
            {

                tBRed.IsEnabled = false;
                tBBlue.IsEnabled = false;
                tBGreen.IsEnabled = false;
                sbLED.IsEnabled = false;
            }
        }

        private void sbLED_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            tbLEDTime.Content = sbLED.Value;
        }

        private void sbRelay_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            tbRelayTime.Content = sbRelay.Value;
        }

        private void sbBuzzer_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            tbBuzzerTime.Content = sbBuzzer.Value;
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("start search");
            //1. send broadcast udp
            // Create UdpClient
            UdpClient udpclient = new UdpClient();
            //set timeout for sending data to 2 seconds
            udpclient.Client.SendTimeout = 2000;
            //prepare Json structure for broadcast
            JObject MessageToBroadcast = new JObject(
                new JProperty("Command", "CMD_SearchReader"),
                new JProperty("Data", Flags.GetDataString(Flags.Flag.Request))

            );

            //get bytes out of Json object
            Byte[] sendBytes = Encoding.Default.GetBytes(MessageToBroadcast.ToString());
            // The broadcast goes to UDP port 8000 on the limited broadcast address. The same ep
            // variable is then overwritten by each Receive with the sender's address.
            IPEndPoint ep = new IPEndPoint(IPAddress.Parse("255.255.255.255"), 8000);
            udpclient.Send(sendBytes, sendBytes.Length, ep);
            //set timeout for reception of data to 2 seconds
            udpclient.Client.ReceiveTimeout = 2000;

            //2. receive with udp and collect answers
            List<string> IPs = new List<string>();
            while (true)
            {
                Console.WriteLine("start");
                Byte[] receiveBytes = null;
                try
                {
                    receiveBytes = udpclient.Receive(ref ep); //receive byte array from endpoint
                }
                catch (Exception)
                {
                    // The receive timeout ends the collection, so the search always blocks the UI
                    // for at least two seconds after the last answer.
                    break;//if there is no answer for 2 seconds we stop collecting answers
                }
                if (receiveBytes != null)
                {
                    string responseData = Encoding.ASCII.GetString(receiveBytes, 0, receiveBytes.Length); //make a string out of the byte array from BC response

                    // A reader that answers more than once is listed only once.
                    if (!IPs.Contains(ep.Address.ToString()))// as long as Ip isnt in the list we add it
                    {
                        IPs.Add(ep.Address.ToString());
                    }
                    Console.WriteLine(ep.Address.ToString() + ":" + ep.Port.ToString());
                    Console.WriteLine(responseData);

                }
            }
            udpclient.Close();


            //update List of reader-IPs
            textBoxIP.Items.Clear();
            foreach (string iP in IPs)
            {
                using Ping pingSender = new Ping();
                // The ping result is ignored. The ping can still make the host fill its ARP cache
                // for this IP before arp -a runs below.
                pingSender.Send(IPAddress.Parse(iP));
                textBoxIP.Items.Add(iP);

            }

            List<IGrouping<string, MACIpPair>> MacsOnMultibleIps = checkForRedundantMACs(IPs, GetMACIpPairs());
            string redundantMACString = "";
            bool redundantFound = false;
            foreach (var group in MacsOnMultibleIps)
            {
                // Only MACs seen on more than one IP are reported. The flag marks that at least
                // one such group exists, so the header text is added only then.
                if (group.Count() > 1)
                {
                    redundantFound = true;
                    redundantMACString = redundantMACString + "(";
                    foreach (var group2 in group)
                    {
                        redundantMACString = redundantMACString + group2.IP;
                        // Checks for the last member by equality, so a record equal to the last
                        // one would also drop its comma.
                        if (!group2.Equals(group.Last()))
                        {
                            redundantMACString = redundantMACString + ",";

                        }
                    }
                    redundantMACString = redundantMACString + ")";
                }
            }

            if (redundantFound)
            {
                redundantMACString = redundantMACString.Insert(0, "identical MAC-adresses on: ");
            }
            tBRedundantMACS.Text = redundantMACString;
        }



        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The one-second wait covers the listener's 500 ms sleep, giving it a chance to see
            // the flag and stop its TcpListener before the window goes away.
            listenThreadKeepAlive = false; //stop thread
            Thread.Sleep(1000);
            listenThread = null;
            base.OnClosing(e);
        }

        private void textBoxSend_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Accepts an optional leading L followed by exactly 6 or 12 binary digits, the two
            // forms btnAddLine_Click produces. A mismatch only turns the text red and does not
            // block sending.
            string pattern = "^[L]?([01]{12}|[01]{6})$";
            if (Regex.IsMatch(((TextBox)sender).Text, pattern))
            {
                ((TextBox)sender).Foreground = Brushes.Black;
            }
            else
            {
                ((TextBox)sender).Foreground = Brushes.Red;
            }

        }

        private List<IGrouping<string, MACIpPair>> checkForRedundantMACs(List<string> IPs, List<MACIpPair> pairs)
        {


            //sort out ip adress, that arent in the given ip-list from broadcast
            pairs.RemoveAll(x => !IPs.Contains(x.IP));


            //group by mac adresses to find IPs, that have equal MACs, which should not be possible...
            var list = pairs.GroupBy(g => g.MAC).ToList();

            return list;
        }

        private List<MACIpPair> GetMACIpPairs()
        {
            //make a command window process...

            using Process process = new Process()
            {
                StartInfo = {
                    FileName = "arp"  ,
                    Arguments = "-a",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow=true
                }
            };
            //start it
            process.Start();
            //read the output of the command "arp -a"
            string stdoutx = process.StandardOutput.ReadToEnd(); //The -a option displays all the entries in the current ARP cache, 
            //including the Internet address, physical address, and type (static or dynamic) for each interface.

            //extract all IPs and MACs with Regex
            string pattern = @"(?<ip>([0-9]{1,3}\.?){4})\s*(?<mac>([a-f0-9]{2}-?){6})";

            List<MACIpPair> erg = new List<MACIpPair>();

            foreach (Match m in Regex.Matches(stdoutx, pattern, RegexOptions.IgnoreCase))
            {

                erg.Add(new MACIpPair { MAC = m.Groups["mac"].Value, IP = m.Groups["ip"].Value });
            }
            //return all pairs of MAC and IP
            return erg;
        }
        private void btnInfo_Click(object sender, RoutedEventArgs e)
        {
            Info infoWin = new Info();
            infoWin.Show();
        }

        private void btnNCGet_Click(object sender, RoutedEventArgs e)
        {
            JObject GetNetConfRequest = new JObject(
                new JProperty("Command", "CMD_GetNetConf")
            );
            Byte[] sendBytes = Encoding.Default.GetBytes(GetNetConfRequest.ToString());

            TcpClient tcpClient = new TcpClient();
            // Connect to the server
            try
            {
                // Network configuration always uses TCP port 8001, whatever is entered in the
                // device port box.
                tcpClient.Connect(IPAddress.Parse(textBoxIP.Text).ToString(), 8001);
            }
            catch (Exception)
            {
                MessageBox.Show("Connection failed. Make sure that the device is connected. Check IP and Port entry.");

            }
            Response getNetConfResponse = null;
            if (tcpClient.Connected)

            {
                // Get a client stream for reading and writing.
                using (NetworkStream stream = tcpClient.GetStream())
                {
                    // Send the message to the connected TcpServer.
                    stream.Write(sendBytes, 0, sendBytes.Length);
                    // The pause gives the reader time to answer before readData runs, since
                    // readData returns an empty string when nothing has arrived yet.
                    Thread.Sleep(1000);
                    // An empty or partial reply leaves the response null, and with it the network
                    // fields untouched.
                    try
                    {
                        getNetConfResponse = JsonConvert.DeserializeObject<Response>(readData(stream));
                    }
                    catch (JsonException) { }


                }
                // Close and release the connection.
                tcpClient.Close();

            }
            tcpClient.Dispose();

            if (getNetConfResponse != null)
            {

                // Assumes dotted four-part addresses; a value with fewer than four parts throws
                // IndexOutOfRangeException when the parts are indexed.
                string[] IP = getNetConfResponse.Data.IP.Split('.');
                tBNCIP0.Text = IP[0];
                tBNCIP1.Text = IP[1];
                tBNCIP2.Text = IP[2];
                tBNCIP3.Text = IP[3];

                string[] Mask = getNetConfResponse.Data.Mask.Split('.');
                tBNCSN0.Text = Mask[0];
                tBNCSN1.Text = Mask[1];
                tBNCSN2.Text = Mask[2];
                tBNCSN3.Text = Mask[3];

                string[] Gateway = getNetConfResponse.Data.Gateway.Split('.');
                tBNCGW0.Text = Gateway[0];
                tBNCGW1.Text = Gateway[1];
                tBNCGW2.Text = Gateway[2];
                tBNCGW3.Text = Gateway[3];

                string[] DNS = getNetConfResponse.Data.DNS.Split('.');
                tBNCDNS0.Text = DNS[0];
                tBNCDNS1.Text = DNS[1];
                tBNCDNS2.Text = DNS[2];
                tBNCDNS3.Text = DNS[3];

                // The MAC is expected as six colon-separated parts, matching the six boxes and the
                // format built again in btnNCMod_Click.
                string[] MAC = getNetConfResponse.Data.MAC.Split(':');
                tBNCMAC0.Text = MAC[0];
                tBNCMAC1.Text = MAC[1];
                tBNCMAC2.Text = MAC[2];
                tBNCMAC3.Text = MAC[3];
                tBNCMAC4.Text = MAC[4];
                tBNCMAC5.Text = MAC[5];
            }

        }

        private void btnNCMod_Click(object sender, RoutedEventArgs e)
        {
            string IP = tBNCIP0.Text + "." + tBNCIP1.Text + "." + tBNCIP2.Text + "." + tBNCIP3.Text;
            string Mask = tBNCSN0.Text + "." + tBNCSN1.Text + "." + tBNCSN2.Text + "." + tBNCSN3.Text;
            string Gateway = tBNCGW0.Text + "." + tBNCGW1.Text + "." + tBNCGW2.Text + "." + tBNCGW3.Text;
            string DNS = tBNCDNS0.Text + "." + tBNCDNS1.Text + "." + tBNCDNS2.Text + "." + tBNCDNS3.Text;
            string MAC = tBNCMAC0.Text + ":" + tBNCMAC1.Text + ":" + tBNCMAC2.Text + ":" + tBNCMAC3.Text + ":" + tBNCMAC4.Text + ":" + tBNCMAC5.Text;
            JObject SetNetConfRequest = new JObject(
                new JProperty("Command", "CMD_SetNetConf"),
                new JProperty("Data",
                    new JObject(
                        new JProperty("IP", IP),
                        new JProperty("Mask", Mask),
                        new JProperty("Gateway", Gateway),
                        new JProperty("DNS", DNS),
                        new JProperty("MAC", MAC))));
            //Input Check
            if (!Matcher.isIPConsistent(IP) || !Matcher.isIPConsistent(Mask) || !Matcher.isIPConsistent(Gateway) || !Matcher.isIPConsistent(DNS) || !Matcher.isMACConsistent(MAC))
            {
                
                    MessageBox.Show("bad input.");
                    return;
            }
            Byte[] sendBytes = Encoding.Default.GetBytes(SetNetConfRequest.ToString());

            TcpClient tcpClient = new TcpClient();
            // Connect to the server
            try
            {
                tcpClient.Connect(IPAddress.Parse(textBoxIP.Text).ToString(), 8001);
            }
            catch (Exception)
            {
                MessageBox.Show("Connection failed. Make sure that the device is connected. Check IP and Port entry.");

            }
            Response response = null;
            if (tcpClient.Connected)

            {
                // Get a client stream for reading and writing.
                using (NetworkStream stream = tcpClient.GetStream())
                {
                    // Send the message to the connected TcpServer.
                    stream.Write(sendBytes, 0, sendBytes.Length);
                    // Same wait-then-read pattern as in btnNCGet_Click; a slower or partial reply
                    // is missed and response stays null, so no success or fail message is shown.
                    Thread.Sleep(1000);
                    try
                    {
                        response = JsonConvert.DeserializeObject<Response>(readData(stream));
                    }
                    catch (JsonException) { }


                }
                // Close and release the connection.
                tcpClient.Close();

            }
            tcpClient.Dispose();
            
            if (response != null)
            {
                // Only a ResponseCode value of 1 counts as success; any other value, including an
                // unset default, is reported as failure.
                if (response.ResponseCode == 1)
                {
                    MessageBox.Show("Set NetConf success.");
                }
                else
                {
                    MessageBox.Show("Set NetConf fail.");
                }
            }
        }
    }
}
