// Stand-in for an Ems ECU (protocol 0x52): it broadcasts an info packet about every 100 ms, with
// the slow blocks 0..8 in turn, and answers REQ_READ_INFO 0 with its name.
using System;
using System.IO;
using System.Threading;

namespace EcuDevice
{
    public class EmsEcu : EcuStandIn
    {
        Timer timer;
        int slowId;

        public EmsEcu() : base("EmsDemo", "00:1A:7D:DA:71:52", 0x52, 51, 4)
        {
        }

        protected override string FirmwareVersion => "5.2.11";
        protected override byte HardwareVersion => 0x21;

        public override void Attach(Action<byte[]> send)
        {
            base.Attach(send);
            slowId = 0;
            timer = new Timer(_ => Send(InfoPacket()), null, 0, 100);
        }

        public override void Detach()
        {
            timer?.Dispose();
            base.Detach();
        }

        protected override byte[] Answer(byte[] req)
        {
            if (req[1] == 0x90 && req.Length == 13 && req[2] == 0)
                return Packet(0x91, new byte[] { 0 }, Text(Name, 96));
            return base.Answer(req);
        }

        byte[] InfoPacket()
        {
            double t = Seconds;
            double load = (1 + Math.Sin(t / 3)) / 2;
            double rpm = 800 + 2400 * load;
            int id = slowId;
            slowId = (slowId + 1) % 9;
            return Build(0x01, w =>
            {
                w.Write((byte)4);                          // Runlevel: main
                w.Write((short)((10 + 15 * load) * 4));    // Angle
                w.Write((byte)((1 + 6 * load) / 0.0625));  // Rashod
                w.Write((ushort)(10000000 / rpm));         // Rpm period
                w.Write((ushort)((2 + 4 * load) / 0.004)); // InjTime
                w.Write((byte)(0.4 / 0.01953125));         // KnockVoltage
                w.Write((byte)(255 * load));               // Tps
                w.Write((byte)(255 * load));               // DbwCurrPos
                w.Write((byte)((35 + 60 * load) / 2));     // MapKpa
                w.Write((byte)((0.95 + 0.1 * Math.Sin(t)) * 128)); // Lambda
                w.Write((byte)0);                          // CylNo
                w.Write((sbyte)0);                         // TransientCorr
                w.Write((byte)(40 + 60 * load));           // Speed
                w.Write((byte)0);                          // KnockVoltagePerCyl
                w.Write((byte)0);                          // KnockRetard
                w.Write((sbyte)0);                         // TmrDifPerCyl
                w.Write((byte)0);                          // Debug1
                w.Write((short)0);                         // Debug2
                w.Write((byte)id);
                var slow = new byte[11];
                SlowBlock(id, new BinaryWriter(new MemoryStream(slow)), t);
                w.Write(slow);
            });
        }

        void SlowBlock(int id, BinaryWriter w, double t)
        {
            switch (id)
            {
                case 0:
                    w.Write((sbyte)0);                  // CorrAngle
                    w.Write((byte)128);                 // LambdaTarget
                    w.Write((sbyte)(5 * Math.Sin(t)));  // LambdaCorrFast
                    w.Write((sbyte)2);                  // LambdaCorrSlow
                    w.Write((ushort)300);               // FuelDifPKpa
                    w.Write((byte)30);                  // DwellTime
                    w.Write((byte)(138 + 2 * Math.Sin(t / 5))); // Voltage
                    w.Write((sbyte)3);                  // GearNo
                    break;
                case 1:
                    w.Write(Bits("CKP", "CMP", "DBW", "MAP", "TDC", "CLT", "OILP", "FUELP"));
                    w.Write(Bits("LAMBDA", "IAT", "FUELT", "OILT", "VVT", "EGR"));
                    w.Write(Bits(null, null, null, null, null, null, "METHANOL"));
                    w.Write(Bits("LAUNCH", null, "ANTILAG"));
                    w.Write((byte)0);                   // FlagProtection
                    w.Write((byte)(20 / 0.390625));     // IdlePos
                    break;
                case 3:
                    w.Write((short)0);
                    w.Write(new byte[6]);               // Vvt angles
                    w.Write((byte)(Flag("TCS") ? 5 : 0)); // TcsCorr
                    w.Write((byte)(110 / 2));           // BackPKpa
                    break;
                case 4:
                    w.Write((ushort)(t * 0.1 / 0.01));  // TripFuel
                    w.Write((ushort)(t * 1.5 / 0.1));   // TripPath
                    w.Write((ushort)(8.5 / 0.1));       // CurrFuelCons
                    w.Write((ushort)(9.1 / 0.1));       // TripFuelCons
                    break;
                case 7:
                    w.Write(new byte[8]);
                    w.Write((byte)(60 - t / 60));       // FuelLevel
                    break;
                case 8:
                    w.Write((sbyte)Math.Min(90, 60 + t)); // Clt
                    w.Write((sbyte)25);                 // Iat
                    w.Write((byte)Math.Min(100, 50 + t)); // OilT
                    w.Write((sbyte)30);                 // FuelT
                    w.Write((byte)0);
                    w.Write((ushort)(450 + 300 * Math.Sin(t / 3))); // Egt1
                    w.Write((ushort)(430 + 300 * Math.Sin(t / 3))); // Egt2
                    w.Write((byte)35);                  // OilP
                    break;
            }
        }
    }
}
