/*
 * Copies the raw bytes arriving on a data link into one in-memory buffer while EnableLogging is
 * set, and hands them out through GetStream. A link status change wipes the buffer, and so do
 * bytes arriving while logging is off. A capture therefore covers only one unbroken stretch.
 * logStartTime also serves as the logging flag: zero means nothing has been captured yet.
 */
using System;
using System.IO;
using Invent.Protocol;


namespace Invent
{
    public class EcuBinaryStreamLog
    {
        MemoryStream ms = new MemoryStream();
        int logStartTime = 0;
        public bool EnableLogging = false;

        public bool IsLogging => (logStartTime != 0);
        public int LogDurationMs => IsLogging ? (Environment.TickCount - logStartTime) : 0;

        IDataLink dataLink = null;
        public IDataLink DataLink
        {
            get
            {
                return dataLink;
            }
            set
            {
                // Handlers are removed from the old link before being added to the new one.
                // Reassigning the same link therefore still leaves exactly one subscription.
                if (dataLink != null)
                {
                    dataLink.OnBytesReceived -= ReceiveBytes;
                    dataLink.OnDataLinkStatusChanged -= LinkStatusChanged;
                }

                dataLink = value;

                if (dataLink != null)
                {
                    dataLink.OnBytesReceived += ReceiveBytes;
                    dataLink.OnDataLinkStatusChanged += LinkStatusChanged;
                }
            }
        }

        void LinkStatusChanged(object sender, DataLinkStatusChangedEventArgs args)
        {
            Clear();
        }

        public void ReceiveBytes(object sender, BytesReceivedEventArgs args)
        {
            if (EnableLogging)
            {
                byte[] arr = args.Buffer.ToArray();
                ms.Write(arr, 0, arr.Length);
                // The duration clock starts with the first chunk written, not when EnableLogging
                // was turned on.
                if (logStartTime == 0)
                    logStartTime = Environment.TickCount;
            }
            else
            {
                Clear();
            }
        }

        public void Clear()
        {
            ms.SetLength(0);
            logStartTime = 0;
        }

        public MemoryStream GetStream()
        {
            MemoryStream ostream = new MemoryStream();
            // The rewind is needed because Write leaves the position at the end. The returned copy
            // is itself left positioned at its end, and the buffer is emptied afterwards.
            ms.Position = 0;
            ms.CopyTo(ostream);
            Clear();
            return ostream;
        }
    }
}
