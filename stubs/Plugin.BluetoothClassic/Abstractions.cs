// Stand-in for Plugin.BluetoothClassic.Abstractions: the members BluetoothLink calls. The adapter
// itself, whose bonded devices are ECU stand-ins, is in stubs/EcuDevice.
using System;
using System.Collections.Generic;

namespace Plugin.BluetoothClassic.Abstractions
{
    public enum ConnectionState
    {
        Initialized,
        Connecting,
        Connected,
        Reconnecting,
        Disconnecting,
        Disconnected,
        ErrorOccured
    }

    public class BluetoothDeviceModel
    {
        public BluetoothDeviceModel(string address, string name)
        {
            Address = address;
            Name = name;
        }

        public string Address { get; }
        public string Name { get; }
    }

    public class RecivedEventArgs : EventArgs
    {
        public RecivedEventArgs(Memory<byte> buffer)
        {
            Buffer = buffer;
        }

        public Memory<byte> Buffer { get; }
    }

    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(ConnectionState connectionState)
        {
            ConnectionState = connectionState;
        }

        public ConnectionState ConnectionState { get; }
    }

    public interface IBluetoothManagedConnection : IDisposable
    {
        ConnectionState ConnectionState { get; }
        void Connect();
        void Transmit(byte[] buffer, int offset, int count);
        event EventHandler<RecivedEventArgs> OnRecived;
        event EventHandler<StateChangedEventArgs> OnStateChanged;
    }

    public interface IBluetoothAdapter
    {
        bool BluetoothSupported { get; }
        bool Enabled { get; }
        void Enable();
        IEnumerable<BluetoothDeviceModel> BondedDevices { get; }
        IBluetoothManagedConnection CreateManagedConnection(BluetoothDeviceModel device);
    }
}
