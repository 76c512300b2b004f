/*
 * Gives data links two events, bytes received and link status changed. Both are backed by weak
 * event managers, so the link does not keep subscribers alive. Derived classes report through the
 * two protected Raise methods. A status is passed on only when it differs from the last one
 * raised.
 */
using System;
using Xamarin.CommunityToolkit.Helpers;


namespace Invent.Protocol
{
    public class BytesReceivedEventArgs : EventArgs
    {
        public Memory<byte> Buffer;
    }

    public class DataLinkStatusChangedEventArgs : EventArgs
    {
        public eDataLinkStatus Status;
    }
    public class DataLinkBase
    {
        protected readonly WeakEventManager<BytesReceivedEventArgs> bytesReceivedEventManager = new WeakEventManager<BytesReceivedEventArgs>();
        protected readonly WeakEventManager<DataLinkStatusChangedEventArgs> linkStatusChangedEventManager = new WeakEventManager<DataLinkStatusChangedEventArgs>();

        public event EventHandler<BytesReceivedEventArgs> OnBytesReceived
        {
            add => bytesReceivedEventManager.AddEventHandler(value);
            remove => bytesReceivedEventManager.RemoveEventHandler(value);
        }

        public event EventHandler<DataLinkStatusChangedEventArgs> OnDataLinkStatusChanged
        {
            add => linkStatusChangedEventManager.AddEventHandler(value);
            remove => linkStatusChangedEventManager.RemoveEventHandler(value);
        }

        protected void RaiseBytesReceived(Memory<byte> mem)
        {
            BytesReceivedEventArgs bytesReceivedEventArgs = new BytesReceivedEventArgs
            {
                Buffer = mem
            };

            // The Memory is handed to handlers as is, without copying its bytes.
            bytesReceivedEventManager.RaiseEvent(this, bytesReceivedEventArgs, nameof(OnBytesReceived));
        }

        /// <summary>
        /// Last status raised. It starts at the enum's default value, so a first report equal to
        /// that value raises nothing.
        /// </summary>
        eDataLinkStatus oldConectionStatus;

        protected void RaiseDataLinkStatusChangedEvent(eDataLinkStatus status)
        {
            // Repeats such as Connected reported by two successive state changes are swallowed
            // here.
            if (oldConectionStatus != status)
            {
                oldConectionStatus = status;
                DataLinkStatusChangedEventArgs dataLinkStatusChangedEventArgs = new DataLinkStatusChangedEventArgs
                {
                    Status = status,
                };
                linkStatusChangedEventManager.RaiseEvent(this, dataLinkStatusChangedEventArgs, nameof(OnDataLinkStatusChanged));
            }
        }
    }
}
