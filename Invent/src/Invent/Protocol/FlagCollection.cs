using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Invent.Protocol
{
    public class FlagCollectionItem<T>
    {
        public T Dtc { get; }
        public DateTime Time { get; }

        public FlagCollectionItem(T dtc, DateTime time)
        {
            Dtc = dtc;
            Time = time;
        }
    }

    /// <summary>
    /// Codes the ECU reports. Setting a code makes it available; true makes it active with the
    /// time it came, false moves an active code to history. The lists are replaced, never changed
    /// in place, so a reader may go through them while the link thread sets codes.
    /// </summary>
    public class FlagCollection<T>
    {
        readonly object sync = new object();

        public ConcurrentDictionary<T, bool> AvailableCodes { get; } = new ConcurrentDictionary<T, bool>();
        public List<FlagCollectionItem<T>> ActiveCodes { get; private set; } = new List<FlagCollectionItem<T>>();
        public List<FlagCollectionItem<T>> HistoryCodes { get; private set; } = new List<FlagCollectionItem<T>>();

        public bool this[T code]
        {
            get => ActiveCodes.Exists(x => x.Dtc.Equals(code));
            set
            {
                lock (sync)
                {
                    AvailableCodes[code] = value;
                    var item = ActiveCodes.Find(x => x.Dtc.Equals(code));
                    if (value && item == null)
                    {
                        ActiveCodes = new List<FlagCollectionItem<T>>(ActiveCodes) { new FlagCollectionItem<T>(code, DateTime.Now) };
                        HistoryCodes = HistoryCodes.FindAll(x => !x.Dtc.Equals(code));
                    }
                    else if (!value && item != null)
                    {
                        ActiveCodes = ActiveCodes.FindAll(x => x != item);
                        HistoryCodes = new List<FlagCollectionItem<T>>(HistoryCodes) { item };
                    }
                }
            }
        }

        public void Clear()
        {
            lock (sync)
            {
                AvailableCodes.Clear();
                ActiveCodes = new List<FlagCollectionItem<T>>();
                HistoryCodes = new List<FlagCollectionItem<T>>();
            }
        }
    }
}
