// Stand-in for the phone's Bluetooth adapter (Plugin.BluetoothClassic's implementation): its
// bonded devices are the ECU stand-ins, and a connection carries bytes to and from them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BluetoothClassic.Abstractions;

namespace EcuDevice
{
    public class EcuBluetoothAdapter : IBluetoothAdapter
    {
        public List<EcuStandIn> Ecus { get; } = new List<EcuStandIn> { new EmsEcu(), new JetronicEcu() };

        /// <summary>
        /// Both values start true here and nothing sets them false, unlike the plugin's real
        /// adapter, which reports the phone's own Bluetooth hardware and setting.
        /// </summary>
        public bool BluetoothSupported => true;
        public bool Enabled { get; private set; } = true;

        public void Enable()
        {
            Enabled = true;
        }

        public IEnumerable<BluetoothDeviceModel> BondedDevices => Ecus.Select(e => new BluetoothDeviceModel(e.Address, e.Name));

        public IBluetoothManagedConnection CreateManagedConnection(BluetoothDeviceModel device)
        {
            return new EcuConnection(Ecus.First(e => e.Address == device.Address));
        }
    }

    /// <summary>
    /// Connects a little after Connect, as a radio does, and hands the ECU's bytes on in order
    /// from a thread of its own.
    /// </summary>
    public class EcuConnection : IBluetoothManagedConnection
    {
        readonly EcuStandIn ecu;
        readonly BlockingCollection<byte[]> incoming = new BlockingCollection<byte[]>();

        public ConnectionState ConnectionState { get; private set; } = ConnectionState.Initialized;
        public event EventHandler<RecivedEventArgs> OnRecived;
        public event EventHandler<StateChangedEventArgs> OnStateChanged;

        public EcuConnection(EcuStandIn ecuStandIn)
        {
            ecu = ecuStandIn;
        }

        void SetState(ConnectionState state)
        {
            ConnectionState = state;
            OnStateChanged?.Invoke(this, new StateChangedEventArgs(state));
        }

        public void Connect()
        {
            ConnectionState = ConnectionState.Connecting;
            Task.Run(async () =>
            {
                await Task.Delay(50);
                if (ConnectionState != ConnectionState.Connecting) return;
                SetState(ConnectionState.Connecting);
                await Task.Delay(100);
                if (ConnectionState != ConnectionState.Connecting) return;
                new Thread(Deliver) { IsBackground = true, Name = "bt-" + ecu.Name }.Start();
                SetState(ConnectionState.Connected);
                ecu.Attach(Incoming);
            });
        }

        void Incoming(byte[] bytes)
        {
            try
            {
                incoming.Add(bytes);
            }
            catch (InvalidOperationException)
            {
                // Closed: the bytes are lost, as on a dropped radio link.
            }
        }

        void Deliver()
        {
            try
            {
                foreach (var bytes in incoming.GetConsumingEnumerable())
                    OnRecived?.Invoke(this, new RecivedEventArgs(bytes));
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void Transmit(byte[] buffer, int offset, int count)
        {
            if (ConnectionState == ConnectionState.Connected)
                ecu.Receive(buffer.Skip(offset).Take(count).ToArray());
        }

        public void Dispose()
        {
            if (ConnectionState == ConnectionState.Disconnected) return;
            ecu.Detach();
            incoming.CompleteAdding();
            SetState(ConnectionState.Disconnected);
        }
    }
}
