// Stand-in for a Jetronic ECU (protocol 0x40): it sends nothing by itself, answers REQ_INFO with
// its info packet and REQ_READ_DESC with its name.
using System;

namespace EcuDevice
{
    public class JetronicEcu : EcuStandIn
    {
        public JetronicEcu() : base("JetronicDemo", "00:1A:7D:DA:71:40", 0x40, 28, 2)
        {
        }

        protected override string FirmwareVersion => "4.0.7";
        protected override byte HardwareVersion => 0x13;

        protected override byte[] Answer(byte[] req)
        {
            if (req[1] == 0x00 && req.Length == 2)
                return InfoPacket();
            if (req[1] == 0x90 && req.Length == 2)
                return Packet(0x91, Text(Name, 64));
            return base.Answer(req);
        }

        byte[] InfoPacket()
        {
            double t = Seconds;
            double load = (1 + Math.Sin(t / 3)) / 2;
            double rpm = 850 + 2000 * load;
            return Build(0x01, w =>
            {
                w.Write((byte)4);                            // Runlevel
                w.Write((byte)0);                            // InfoFlag
                w.Write(Bits("MAP", null, null, "IAT", "CLT", null, "LAMBDA")); // Errors
                w.Write((byte)(4 * load / 0.01961));         // AfsOut
                w.Write((byte)((1 + 5 * load) / 0.0625));    // Rashod
                w.Write((ushort)(6250000 / rpm));            // Rpm period
                w.Write((byte)4);                            // InjCount
                w.Write((ushort)((2 + 3 * load) / 0.0064));  // InjTime
                w.Write((sbyte)Math.Min(88, 50 + t));        // Clt
                w.Write((sbyte)22);                          // Iat
                w.Write((byte)(139 + 2 * Math.Sin(t / 5)));  // Voltage
                w.Write((byte)(255 * load));                 // Tps
                w.Write(new byte[4]);                        // AdcTps, AdcCt, AdcIat, AdcLambda
                w.Write((byte)((0.97 + 0.06 * Math.Sin(t)) / 0.0078125)); // Lambda
                w.Write((byte)(255 * load / 2));             // Duty
                w.Write(Bits("EXTSW", "IDLESW", "FULLSW"));  // IOState
                w.Write((sbyte)(4 * Math.Sin(t)));           // LambdaCorrFast
                w.Write((sbyte)1);                           // LambdaCorrSlow
                w.Write((byte)(25 / 0.390625));              // IdlePos
                w.Write((byte)((35 + 60 * load) / 2));       // MapKpa
                w.Write((byte)0);                            // InfoFlag2
                w.Write((byte)0);                            // InfoFlagCutOff
                w.Write((byte)128);                          // LambdaTarget
                w.Write((sbyte)0);                           // AccelTotalCorr
                w.Write((sbyte)0);                           // InjIatCorr
                w.Write((byte)0);                            // ExtAngle
                w.Write((short)(100 + 200 * load));          // Airflow
                w.Write((short)0);                           // InjLagTime
                w.Write((sbyte)25);                          // AirChargeTemp
                w.Write((uint)(t * 0.1 / 0.00001));          // TripFuel
                w.Write((byte)0);                            // AdcMap
                w.Write((sbyte)((8 + 20 * load) * 2));       // Angle
                w.Write((short)0);                           // AngleAccelCorr
                w.Write((byte)30);                           // Dwell
                w.Write((byte)0);                            // Debug1
                w.Write((ushort)0);                          // Debug2
            });
        }
    }
}
