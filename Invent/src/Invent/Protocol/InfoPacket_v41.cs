/*
 * Decodes version 0x41 info packets. A fast section is read in wire order, then a one-byte slot id
 * and a ten-byte slow block whose layout depends on that id. Fast fields are rewritten on every
 * packet. Each slow group's keys change only when a packet for that slot arrives, so a full set of
 * slow values needs packets for slots 0 through 8. Knock voltage and knock retard are smoothed
 * across packets by per-instance state that survives clearing the dictionary.
 */
using System.Collections.Generic;
using System.IO;

namespace Invent.Protocol
{
    class InfoPacket_v41 : IInfoPacket
    {
        public byte InfoPacketId { get; } = 0x01;

        private Dictionary<string, double> val;

        private const int SlowPacketCount = 9;
        private const int InfoPacketSize = 36;
        private const int SlowPacketSize = 10;

        public InfoPacket_v41(Dictionary<string, double> dict)
        {
            val = dict;
        }

        /// <summary>
        /// Ids 0 to 8 select a group; any other id leaves the dictionary untouched.
        /// </summary>
        private void ParseSlowPacket(int id, byte[] buf)
        {
            switch (id)
            {
                case 0: TInfoPacketSlow0(buf); break;
                case 1: TInfoPacketSlow1(buf); break;
                case 2: TInfoPacketSlow2(buf); break;
                case 3: TInfoPacketSlow3(buf); break;
                case 4: TInfoPacketSlow4(buf); break;
                case 5: TInfoPacketSlow5(buf); break;
                case 6: TInfoPacketSlow6(buf); break;
                case 7: TInfoPacketSlow7(buf); break;
                case 8: TInfoPacketSlow8(buf); break;
                default: break;
            }
        }

        /// <summary>
        /// Period 0 gives 0 rather than a division by zero; period 5000 gives 10000000 / 5000 =
        /// 2000.
        /// </summary>
        private double PeriodToRpm(double x)
        {
            return x > 0 ? 10000000.0000d / x : 0.0d;
        }

        /// <summary>
        /// Running peak, starting at 0 and kept for the life of this parser.
        /// </summary>
        private double knockV = 0;
        /// <summary>
        /// Peak hold with slow decay: a higher reading is taken at once, while a lower one closes
        /// only 5% of the gap per packet. With knockV = 1.9, raw 128 (2.5) jumps straight to 2.5.
        /// With knockV = 2.0, raw 0 gives 2.0 - 0.1 = 1.9.
        /// </summary>
        private double PeakKnockVoltage(double x)
        {
            double k = 0.01953125d * x - knockV;
            if (k < 0)
                k *= 0.05d;
            knockV += k;
            return knockV;
        }

        private double knockR = 0;
        private double PeakKnockRetard(double x)
        {
            // Same rise-fast, fall-slow rule on the raw value times 0.25: from 5.0, raw 0 moves to
            // 5.0 - 0.25 = 4.75.
            double k = x * 0.25d - knockR;
            if (k < 0)
                k *= 0.05d;
            knockR += k;
            return knockR;
        }

        public void ParseInfoPacket(byte[] buf)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(buf));

            // The first two bytes are skipped and not stored.
            reader.ReadByte();
            reader.ReadByte();

            val["Runlevel"] = reader.ReadByte();
            // Signed 16-bit value in quarter steps: raw 40 gives 10.0, and raw -8 gives -2.0.
            val["Angle"] = 0.25d * reader.ReadInt16();
            val["Rashod"] = 0.0625d * reader.ReadByte();
            val["Rpm"] = PeriodToRpm(reader.ReadUInt16());
            // Raw 2500 gives 0.004 * 2500 = 10.
            val["InjTime"] = 0.004d * reader.ReadUInt16();
            val["KnockVoltage"] = PeakKnockVoltage(reader.ReadByte());
            val["Tps"] = 0.39215686274509803d * reader.ReadByte();
            val["DbwCurrPos"] = 0.39215686274509803d * reader.ReadByte();
            // Raw 50 gives 100; raw 255 tops out at 510.
            val["MapKpa"] = 2 * reader.ReadByte();
            val["Lambda"] = 0.0078125d * reader.ReadByte();

            val["CylNo"] = reader.ReadByte();
            val["TransientCorr"] = reader.ReadSByte();
            val["Speed"] = reader.ReadByte();
            val["KnockVoltagePerCyl"] = reader.ReadByte();
            val["KnockRetard"] = PeakKnockRetard(reader.ReadByte());
            val["TmrDifPerCyl"] = reader.ReadSByte();
            val["Debug1"] = reader.ReadByte();
            val["Debug2"] = reader.ReadInt16();

            // Arguments are evaluated left to right, so the slot id (the 25th byte) is read before
            // the slow block (bytes 26 to 35). On a short buffer ReadBytes returns fewer bytes,
            // and the slow parser then throws EndOfStreamException.
            ParseSlowPacket(reader.ReadByte(), reader.ReadBytes(SlowPacketSize));
        }

        private void TInfoPacketSlow0(byte[] buf)
        {
            // Each slow parser reads its own block from offset 0, independent of the outer reader.
            BinaryReader reader = new BinaryReader(new MemoryStream(buf));
            val["CorrAngle"] = reader.ReadSByte();
            val["LambdaTarget"] = 0.0078125d * reader.ReadByte();
            val["LambdaCorrFast"] = reader.ReadSByte();
            val["LambdaCorrSlow"] = reader.ReadSByte();
            val["FuelDifPKpa"] = reader.ReadUInt16();
            val["DwellTime"] = reader.ReadByte();
            val["Voltage"] = 0.1d * reader.ReadByte();
            // Signed, so raw 0xFF reads as -1.
            val["GearNo"] = reader.ReadSByte();
            val["DbwCommandedPos"] = reader.ReadByte();
        }

        private void TInfoPacketSlow1(byte[] buf)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(buf));
            val["FlagMajor"] = reader.ReadByte();
            val["FlagMinor"] = reader.ReadByte();
            val["FlagNotify"] = reader.ReadByte();
            val["FlagNotify2"] = reader.ReadByte();
            val["FlagProtection"] = reader.ReadByte();
            val["IdlePos"] = 0.390625d * reader.ReadByte();
            val["Airflow"] = reader.ReadUInt16();
            val["BoostDuty"] = reader.ReadByte();
            val["BoostTarget"] = reader.ReadByte();
        }

        private void TInfoPacketSlow2(byte[] buf)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(buf));
            val["EgrCurrentPos"] = reader.ReadByte();
            val["EgrTargetPos"] = reader.ReadByte();
            val["InjDutyCycle"] = reader.ReadByte();
            val["InjLagTime"] = reader.ReadInt16();
            val["InjAngle"] = reader.ReadSByte();
            val["FuelPressureCoef"] = reader.ReadByte();
            val["AirChargeT"] = reader.ReadSByte();
            val["InjAirChargeCorr"] = reader.ReadSByte();
            val["Speed2"] = reader.ReadByte();
        }

        private void TInfoPacketSlow3(byte[] buf)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(buf));
            val["IgnAccelCorrDelta"] = reader.ReadInt16();
            val["Vvt1CurrAngle"] = reader.ReadSByte();
            val["Vvt1TargetAngle"] = reader.ReadSByte();
            val["Vvt2CurrAngle"] = reader.ReadSByte();
            val["Vvt2TargetAngle"] = reader.ReadSByte();
            val["Vvt1bCurrAngle"] = reader.ReadSByte();
            val["Vvt2bCurrAngle"] = reader.ReadSByte();
            val["TcsCorr"] = reader.ReadByte();
            val["BackPKpa"] = 2 * reader.ReadByte();
        }

        private void TInfoPacketSlow4(byte[] buf)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(buf));
            // Uses only 8 of the 10 bytes; raw 1234 gives 12.34.
            val["TripFuel"] = 0.01d * reader.ReadUInt16();
            val["TripPath"] = 0.1d * reader.ReadUInt16();
            val["CurrFuelCons"] = 0.1d * reader.ReadUInt16();
            val["TripFuelCons"] = 0.1d * reader.ReadUInt16();
        }

        private void TInfoPacketSlow5(byte[] buf)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(buf));
            // Uses 7 of the 10 bytes. Each byte is scaled by 0.01953125, so raw 128 gives 2.5 and
            // raw 255 about 4.98.
            val["AdcTps"] = 0.01953125d * reader.ReadByte();
            val["AdcCt"] = 0.01953125d * reader.ReadByte();
            val["AdcIat"] = 0.01953125d * reader.ReadByte();
            val["DbwAdc1"] = 0.01953125d * reader.ReadByte();
            val["DbwAdc2"] = 0.01953125d * reader.ReadByte();
            val["AdcMap"] = 0.01953125d * reader.ReadByte();
            val["AdcLambda"] = 0.01953125d * reader.ReadByte();
        }

        private void TInfoPacketSlow6(byte[] buf)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(buf));
            val["AdcAn1"] = 0.01953125d * reader.ReadByte();
            val["AdcAn2"] = 0.01953125d * reader.ReadByte();
            val["AdcAn3"] = 0.01953125d * reader.ReadByte();
            val["AdcAn4"] = 0.01953125d * reader.ReadByte();
            val["AdcAn5"] = 0.01953125d * reader.ReadByte();
            val["AdcAn6"] = 0.01953125d * reader.ReadByte();
            val["AdcAn7"] = 0.01953125d * reader.ReadByte();
            val["AdcAn8"] = 0.01953125d * reader.ReadByte();
            val["AdcAn9"] = 0.01953125d * reader.ReadByte();
            val["AdcAn10"] = 0.01953125d * reader.ReadByte();
        }

        private void TInfoPacketSlow7(byte[] buf)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(buf));
            val["InputState"] = reader.ReadByte();
            val["OutputState"] = reader.ReadUInt16();
            val["DbwDriverStatus"] = reader.ReadByte();
            val["DbwSystemStatus"] = reader.ReadByte();
            val["GasState"] = reader.ReadByte();
            val["ATTemp"] = reader.ReadSByte();
            val["ATState"] = reader.ReadByte();
            val["FuelLevel"] = reader.ReadByte();
            // The tenth byte is read but not stored.
            reader.ReadByte();
        }

        private void TInfoPacketSlow8(byte[] buf)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(buf));
            val["Clt"] = reader.ReadSByte();
            val["Iat"] = reader.ReadSByte();
            val["OilT"] = reader.ReadByte();
            val["FuelT"] = reader.ReadSByte();
            // The fifth byte is skipped, and Egt1 and Egt2 follow as two little-endian 16-bit
            // values.
            reader.ReadByte();
            val["Egt1"] = reader.ReadUInt16();
            val["Egt2"] = reader.ReadUInt16();
            // Raw 45 gives 4.5.
            val["OilP"] = 0.1 * reader.ReadByte();
        }
    }
}
