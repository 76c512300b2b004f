using Plugin.BluetoothClassic.Abstractions;

namespace Invent.Protocol
{
    public class DeviceListItem
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public BluetoothDeviceModel Device { get; set; }

        /// <summary>
        /// Tells devices apart by name and address, so a new list of the same device matches.
        /// </summary>
        public string Hash => Name + "|" + Description;
    }
}
