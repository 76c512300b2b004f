/*
 * Identity of a connected ECU as ReadEcuInfo fills it; WriteToFile saves each field as a key=value
 * line.
 */
using System;

namespace Invent.Protocol
{
    public class EcuInfo
    {
        public string EcuName { get; set; }
        public string FwVersion { get; set; }
        public string HwVersion { get; set; }
        public DateTime ProductionDate { get; set; }
        public string EcuId { get; set; }
        public EProtocolId ProtocolId { get; set; }
    }
}
