/*
 * Exposes a Bluetooth Classic connection as a data link. It lists bonded devices, connects to the
 * chosen device, sends raw bytes, and forwards received bytes and state changes through
 * DataLinkBase's events. The adapter, connection and selected device are static, so every instance
 * shares one connection. Connect records the device and calls Reconnect, which disposes any old
 * connection before building a new one.
 */
using System;
using System.Collections.Generic;
using Plugin.BluetoothClassic.Abstractions;
using Xamarin.Forms;

namespace Invent.Protocol
{
    public class BluetoothLink : DataLinkBase, IDataLink
    {
        /// <summary>
        /// Each constructor call overwrites this static, so the last instance created decides the
        /// adapter that all instances use.
        /// </summary>
        static IBluetoothAdapter btAdapter;
        static IBluetoothManagedConnection btConnection;
        static DeviceListItem connectedDevice;
        List<DeviceListItem> _devices = new List<DeviceListItem>();

        public BluetoothLink()
        {
            btAdapter = DependencyService.Resolve<IBluetoothAdapter>();
        }

        public List<DeviceListItem> AvailableDevices 
        { 
            get
            {
                if (btAdapter == null)
                    throw new Exception("Bluetooth is not supported");
                // The same list instance is cleared and refilled on every read, so a list obtained
                // earlier changes under whoever holds it.
                _devices.Clear();

                // Unsupported hardware yields an empty list rather than an exception.
                if (!btAdapter.BluetoothSupported)
                    return _devices;

                foreach (var dev in btAdapter.BondedDevices)
                {
                    _devices.Add(new DeviceListItem() { Name = dev.Name, Description = dev.Address, Device = dev });
                }

                return _devices;
            }
        }

        public bool IsConnected
        {
            get
            {
                return btConnection != null && btConnection.ConnectionState == ConnectionState.Connected;
            }
        }

        public void Connect(DeviceListItem dev)
        {
            if (dev == null)
                throw new Exception("Selected Device is invalid");

            // Choosing a device whose Hash equals the current one does nothing, even if that
            // connection has dropped; Reconnect is what reopens it.
            if (dev.Hash != connectedDevice?.Hash)
            {
                connectedDevice = dev;
                Reconnect();
            }
        }

        public void Disconnect()
        {
            btConnection?.Dispose();
            btConnection = null;
        }

        public void Reconnect()
        {
            // Disposing first leaves btConnection null if any check below throws, so a failed
            // attempt reports Disconnected. connectedDevice must already be set by Connect.
            Disconnect();

            if (btAdapter == null)
                throw new Exception("Bluetooth is not resolved");

            if (!btAdapter.BluetoothSupported)
                throw new Exception("Bluetooth is not available");

            if (!btAdapter.Enabled)
                btAdapter.Enable();

            var newConnection = btAdapter.CreateManagedConnection(connectedDevice.Device);
            try
            {
                // On failure the new connection is disposed and the error is rethrown, so it never
                // gets handlers or becomes current.
                newConnection.Connect();
            }
            catch
            {
                newConnection.Dispose();
                throw;
            }
            // Handlers are attached only after Connect returns, so state changes during the
            // attempt itself are not forwarded.
            newConnection.OnRecived += onBtReceived;
            newConnection.OnStateChanged += onBtConnStateChanged;
            btConnection = newConnection;
        }

        public eDataLinkStatus ConectionStatus
        {
            get
            {
                // A missing connection counts as Disconnected, and Reconnecting folds into
                // Connecting.
                switch (btConnection?.ConnectionState ?? ConnectionState.Disconnected)
                {
                    case ConnectionState.Connecting:
                    case ConnectionState.Reconnecting:
                        return eDataLinkStatus.Connecting;
                    case ConnectionState.Connected:
                        return eDataLinkStatus.Connected;
                    case ConnectionState.Disconnecting:
                        return eDataLinkStatus.Disconnecting;
                    default:
                        return eDataLinkStatus.Disconnected;
                }
            }
        }

        public void SendBytes(byte[] buf)
        {
            // With no connection the bytes are silently dropped.
            btConnection?.Transmit(buf, 0, buf.Length);
        }

        private void onBtReceived(object sender, RecivedEventArgs recivedEventArgs)
        {
            RaiseBytesReceived(recivedEventArgs.Buffer);
        }

        private void onBtConnStateChanged(object sender, StateChangedEventArgs stateChangedEventArgs)
        {
            // The event's own arguments are ignored. The status is re-read from the connection and
            // deduplicated by the base class.
            RaiseDataLinkStatusChangedEvent(ConectionStatus);
        }
    }
}
