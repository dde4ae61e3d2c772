using LorneDex;
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LorneDexTelnet
{
    /// <summary>
    /// Telnet client for the box. Connect returns at once and works on a background thread: it
    /// answers the box's user name and password prompts, reports online when the command prompt
    /// "=>" follows, and from then on hands every received chunk on, without telnet negotiation.
    /// </summary>
    public class LorneDexTelnetSocket
    {
        public delegate void BinarySocketMessageReceivedDelegate(object sender, byte[] message);
        public delegate void ErrorSendingPacketDelegate(byte[] packet, string message);
        public delegate void OnlineChangedDelegate(bool online);

        public event BinarySocketMessageReceivedDelegate BinarySocketMessageReceived;
        public event ErrorSendingPacketDelegate ErrorSendingPacket;
        public event OnlineChangedDelegate OnlineChanged;

        const byte IAC = 255, DONT = 254, DO = 253, WONT = 252, WILL = 251, SB = 250, SE = 240;

        private readonly object _locker = new object();
        private TcpClient _client;
        private bool _bOnline;

        public Connections ConnectionInfo { get; set; }
        public string IP_Address { get; set; }
        public int Port { get; set; }
        public string User { get; set; }
        public string Password { get; set; }

        public bool Connected
        {
            get
            {
                lock (_locker)
                {
                    return _client != null && _client.Connected;
                }
            }
        }

        /// <summary>
        /// Drops any open session and starts a new one in the background.
        /// </summary>
        public void Connect()
        {
            // Any previous session is closed first. Its thread then finds it is no longer current
            // and ends without reporting.
            Disconnect(this, true);
            TcpClient client = new TcpClient();
            lock (_locker)
            {
                _client = client;
            }
            // Each thread keeps its own client, so it can tell when a later Connect has replaced
            // it.
            new Thread(() => Run(client)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Closes the session; with bNotify an online session reports going offline.
        /// </summary>
        public void Disconnect(object sender, bool bNotify)
        {
            bool bWasOnline;
            lock (_locker)
            {
                if (_client == null)
                    return;
                _client.Close();
                _client = null;
                bWasOnline = _bOnline;
                _bOnline = false;
            }
            if (bWasOnline && bNotify)
                OnlineChanged?.Invoke(false);
        }

        public bool SendMessage(byte[] data, int n)
        {
            try
            {
                TcpClient client;
                lock (_locker)
                {
                    client = _client;
                }
                if (client == null || !client.Connected)
                    return false;
                client.GetStream().Write(data, 0, data.Length);
                return true;
            }
            catch (Exception ex)
            {
                ErrorSendingPacket?.Invoke(data, "Could not send to the device: " + ex.Message);
                return false;
            }
        }

        private void Run(TcpClient client)
        {
            try
            {
                client.Connect(IP_Address, Port);
            }
            catch (Exception ex)
            {
                if (IsCurrent(client))
                {
                    // Nothing is reported as offline here, because the session was never online.
                    Disconnect(this, false);
                    ErrorSendingPacket?.Invoke(null, String.Format("Could not connect to {0}:{1}. {2}", IP_Address, Port, ex.Message));
                }
                return;
            }

            StringBuilder sbLogin = new StringBuilder();
            bool bUserSent = false, bPasswordSent = false, bOnline = false;
            byte[] buffer = new byte[4096];
            try
            {
                NetworkStream stream = client.GetStream();
                int iRead;
                while ((iRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    byte[] data = StripNegotiation(stream, buffer, iRead);
                    if (bOnline)
                    {
                        if (data.Length > 0)
                            BinarySocketMessageReceived?.Invoke(this, data);
                        continue;
                    }

                    sbLogin.Append(Encoding.ASCII.GetString(data));
                    // TrimEnd lets a prompt still match when spaces or a line break follow it.
                    string sLogin = sbLogin.ToString().TrimEnd();
                    if (sLogin.EndsWith("=>"))
                    {
                        lock (_locker)
                        {
                            // If a newer Connect has replaced this client, the thread stops
                            // without reporting online.
                            if (_client != client)
                                return;
                            _bOnline = bOnline = true;
                        }
                        OnlineChanged?.Invoke(true);
                    }
                    else if (sLogin.EndsWith(":"))
                    {
                        bool bPassword = sLogin.EndsWith("password:", StringComparison.OrdinalIgnoreCase);
                        // A second prompt of the same kind means the earlier answer was refused,
                        // so the login stops instead of repeating.
                        if (bPassword ? bPasswordSent : bUserSent)
                        {
                            ErrorSendingPacket?.Invoke(null, "The device refused the user name or password.");
                            break;
                        }
                        byte[] answer = Encoding.ASCII.GetBytes((bPassword ? Password : User) + "\r\n");
                        stream.Write(answer, 0, answer.Length);
                        bPasswordSent |= bPassword;
                        bUserSent |= !bPassword;
                        // The text is cleared after each answer so the old prompt cannot match
                        // again.
                        sbLogin.Clear();
                    }
                }
            }
            catch (Exception)
            {
                // The socket was closed: the session ends below.
            }

            // Only the current client's thread closes the session and reports offline. A replaced
            // thread ends silently.
            if (IsCurrent(client))
                Disconnect(this, true);
        }

        private bool IsCurrent(TcpClient client)
        {
            lock (_locker)
            {
                return _client == client;
            }
        }

        /// <summary>
        /// Removes telnet commands from the data and refuses every option the box offers or asks
        /// for. A command split across two reads is not expected from the box.
        /// </summary>
        private static byte[] StripNegotiation(NetworkStream stream, byte[] buffer, int iCount)
        {
            var data = new System.Collections.Generic.List<byte>(iCount);
            // The sub-negotiation state does not carry over to the next read.
            bool bSubNegotiation = false;
            for (int i = 0; i < iCount; i++)
            {
                // An IAC as the last byte of a read has no command byte to go with it and is kept
                // as data.
                if (buffer[i] != IAC || i + 1 >= iCount)
                {
                    if (!bSubNegotiation)
                        data.Add(buffer[i]);
                    continue;
                }

                byte command = buffer[++i];
                // IAC IAC is an escaped data byte 255.
                if (command == IAC && !bSubNegotiation)
                    data.Add(IAC);
                else if (command == SB)
                    bSubNegotiation = true;
                else if (command == SE)
                    bSubNegotiation = false;
                else if (command >= WILL && command <= DONT && i + 1 < iCount)
                {
                    byte option = buffer[++i];
                    if (command == WILL || command == DO)
                        stream.Write(new byte[] { IAC, command == WILL ? DONT : WONT, option }, 0, 3);
                }
            }
            return data.ToArray();
        }
    }
}
