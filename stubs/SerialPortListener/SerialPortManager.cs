// Stand-in for the SerialPortListener library, which can't be had: the members that
// TimpanogosBoxManager calls, over System.IO.Ports.
using System;
using System.IO.Ports;

namespace SerialPortListener.Serial
{
    public class SerialDataEventArgs : EventArgs
    {
        public SerialDataEventArgs(byte[] data)
        {
            Data = data;
        }

        /// <summary>The bytes read from the port.</summary>
        public byte[] Data { get; private set; }
    }

    public class SerialSettings
    {
        public string PortName { get; set; }

        /// <summary>The port names this machine has.</summary>
        public string[] PortNameCollection
        {
            get { return SerialPort.GetPortNames(); }
        }
    }

    public class SerialPortManager : IDisposable
    {
        private SerialPort _serialPort;

        public event EventHandler<SerialDataEventArgs> NewSerialDataRecieved;

        public SerialSettings CurrentSerialSettings { get; private set; } = new SerialSettings();

        /// <summary>Opens the named port, closing an open one first.</summary>
        public void StartListening()
        {
            StopListening();
            _serialPort = new SerialPort(CurrentSerialSettings.PortName);
            _serialPort.DataReceived += (sender, e) =>
            {
                byte[] data = new byte[_serialPort.BytesToRead];
                int iRead = _serialPort.Read(data, 0, data.Length);
                Array.Resize(ref data, iRead);
                NewSerialDataRecieved?.Invoke(this, new SerialDataEventArgs(data));
            };
            _serialPort.Open();
        }

        public void StopListening()
        {
            if (_serialPort != null)
            {
                _serialPort.Close();
                _serialPort = null;
            }
        }

        /// <summary>Writes the message and a line end.</summary>
        public void sendMessage(string message)
        {
            _serialPort.WriteLine(message);
        }

        public void Dispose()
        {
            StopListening();
        }
    }
}
