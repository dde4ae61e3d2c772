using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace LorneDex.Tests
{
    /// <summary>
    /// Plays the telephony box on 127.0.0.1: asks for the login, then shows the prompt.
    /// </summary>
    sealed class FakeBox : IDisposable
    {
        readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        TcpClient _client;
        StreamReader _reader;

        public FakeBox()
        {
            _listener.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        public bool HasCaller
        {
            get { return _listener.Pending(); }
        }

        /// <summary>
        /// Accepts the dialer and returns the user name and password it answered; a box that
        /// refuses them asks for the login again.
        /// </summary>
        public string[] AcceptAndLogin(bool bRefuse = false)
        {
            _client = _listener.AcceptTcpClient();
            _client.ReceiveTimeout = 5000;
            _reader = new StreamReader(_client.GetStream(), Encoding.ASCII);
            Send("login: ");
            string sUser = _reader.ReadLine();
            Send("Password: ");
            string sPassword = _reader.ReadLine();
            Send(bRefuse ? "\r\nLogin incorrect\r\nlogin: " : "\r\nWelcome\r\n=>");
            return new[] { sUser, sPassword };
        }

        public void Send(string sText)
        {
            byte[] data = Encoding.Latin1.GetBytes(sText);
            _client.GetStream().Write(data, 0, data.Length);
        }

        /// <summary>Sends one reply the way the box ends it: a line end and the prompt.</summary>
        public void Reply(string sText)
        {
            Send(sText + "\r\n=>");
        }

        public string ReadLine()
        {
            return _reader.ReadLine();
        }

        public static Connections Connection(int iPort, DialerPhoneType enType = DialerPhoneType.enVoIP, string sLabel = "1")
        {
            return new Connections
            {
                ConnectionName = "box",
                ConnectionMethod = DialerConnectionMethod.enTelnetIP,
                ConnectionIP = "127.0.0.1",
                ConnectionPort = iPort,
                DeviceUserName = "admin",
                DevicePassword = "secret",
                PhoneType = enType,
                Telco_VoIP_EPN_Label = sLabel,
            };
        }

        public static T Next<T>(BlockingCollection<T> events)
        {
            T item;
            if (!events.TryTake(out item, 5000))
                throw new TimeoutException("no event from the manager");
            return item;
        }

        public void Dispose()
        {
            _client?.Close();
            _listener.Stop();
        }
    }
}
