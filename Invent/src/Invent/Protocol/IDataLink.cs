/*
 * Transport contract for a device link: it lists AvailableDevices, connects to one, sends raw
 * bytes, and raises events when the status changes and when bytes arrive. ConectionStatus reports
 * one of the four eDataLinkStatus states, from Disconnected = 0 to Disconnecting = 3.
 */
using System.Collections.Generic;

namespace Invent.Protocol
{
    public interface IDataLink
    {
        bool IsConnected { get; }
        List<DeviceListItem> AvailableDevices { get; }
        eDataLinkStatus ConectionStatus { get; }
        void Connect(DeviceListItem dev);
        void Disconnect();
        void Reconnect();
        void SendBytes(byte[] buf);

        event System.EventHandler<DataLinkStatusChangedEventArgs> OnDataLinkStatusChanged;
        event System.EventHandler<BytesReceivedEventArgs> OnBytesReceived;
    }

    public enum eDataLinkStatus
    {
        Disconnected,
        Connecting,
        Connected,
        Disconnecting
    }
}
