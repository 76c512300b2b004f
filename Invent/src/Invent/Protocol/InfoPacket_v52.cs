/*
 * Turns a raw telemetry packet into named engine values written into a dictionary shared with the
 * caller. Each packet carries a fixed block of fast fields, followed by a slow-group id and 11
 * data bytes. ParseSlowPacket passes those bytes to one of nine readers, so a slow value changes
 * only when its group arrives. The two peak-knock filters keep state between calls and rely on one
 * instance seeing packets in arrival order. BinaryReader decodes multi-byte fields little-endian.
 */
using Invent.Protocol;
using System.Collections.Generic;
using System.IO;

namespace Invent.Protocol
{
    internal class InfoPacket_v52 : IInfoPacket
    {
        public byte InfoPacketId { get; } = 1;

        const int SlowPacketCount = 9;

        private const int InfoPacketSize = 37;
        private const int SlowPacketSize = 11;

        /// <summary>
        /// Held peaks for the knock filters. They start at zero and persist for the life of the
        /// instance.
        /// </summary>
        private double knockV;
        private double knockR;

        /// <summary>
        /// Holds the caller's dictionary itself, so every parse is visible to the caller at once,
        /// with keys created on first write.
        /// </summary>
        private Dictionary<string, double> val;

        public InfoPacket_v52(Dictionary<string, double> dict)
        {
            this.val = dict;
        }

        /// <summary>
        /// Dispatches on the id byte. Any id above 8 falls through, leaving all slow-group values
        /// untouched.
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
            }
        }

        /// <summary>
        /// Returns 10000000.0 divided by the raw period; for example, 4000 gives 2500. A zero
        /// period returns 0.
        /// </summary>
        private double PeriodToRpm(double x)
        {
            if (x <= 0) return 0;
            else return 10000000.0 / x;
        }

        /// <summary>
        /// Rises instantly but decays at 5% of the gap per call. Example: a held 1.0 and a raw 64
        /// (1.25) give 1.25; a later raw 32 (0.625) gives 1.25 − 0.625 × 0.05 = 1.21875.
        /// </summary>
        private double PeakKnockVoltage(double x)
        {
            double knockKp = 0.05;
            double delta = x * 0.01953125 - knockV;
            if (delta < 0) delta *= knockKp;
            knockV += delta;
            return knockV;
        }

        /// <summary>
        /// The same rise-fast, fall-slow rule in 0.25 steps. A held 8 followed by a raw 0 becomes
        /// 7.6.
        /// </summary>
        private double PeakKnockRetard(double x)
        {
            double knockKp = 0.05;
            double delta = x * 0.25 - knockR;
            if (delta < 0) delta *= knockKp;
            knockR += delta;
            return knockR;
        }

        /// <summary>
        /// Consumes 36 bytes in total. A shorter buffer throws EndOfStreamException partway
        /// through, after some fields have already been overwritten.
        /// </summary>
        public void ParseInfoPacket(byte[] buf)
        {
            BinaryReader stream = new BinaryReader(new MemoryStream(buf));

            // Two leading bytes are read and dropped before the first named field.
            stream.ReadByte();
            stream.ReadByte();

            val["Runlevel"] = stream.ReadByte();
            // A signed 16-bit value times 0.25, so a raw 100 gives 25.0.
            val["Angle"] = stream.ReadInt16() * 0.25;
            val["Rashod"] = stream.ReadByte() * 0.0625;
            val["Rpm"] = PeriodToRpm(stream.ReadUInt16());
            val["InjTime"] = stream.ReadUInt16() * 0.004;
            val["KnockVoltage"] = PeakKnockVoltage(stream.ReadByte());
            // 100/255 per step: a raw 255 gives 100 and a raw 51 gives 20.
            val["Tps"] = stream.ReadByte() * 0.39215686274509803;
            val["DbwCurrPos"] = stream.ReadByte() * 0.39215686274509803;
            val["MapKpa"] = stream.ReadByte() * 2;
            val["Lambda"] = stream.ReadByte() * 0.0078125;
            val["CylNo"] = stream.ReadByte();
            // A signed byte: raw values 0x80..0xFF become -128..-1.
            val["TransientCorr"] = stream.ReadSByte();
            val["Speed"] = stream.ReadByte();
            val["KnockVoltagePerCyl"] = stream.ReadByte();
            val["KnockRetard"] = PeakKnockRetard(stream.ReadByte());
            val["TmrDifPerCyl"] = stream.ReadSByte();
            val["Debug1"] = stream.ReadByte();
            val["Debug2"] = stream.ReadInt16();
            var SlowPacketId = stream.ReadByte();
            // The eleven bytes after the id belong to the slow group it names. If the buffer ends
            // early, ReadBytes returns fewer bytes and the slow reader throws.
            var SlowPacketData = stream.ReadBytes(SlowPacketSize);

            ParseSlowPacket(SlowPacketId, SlowPacketData);
        }

        /// <summary>
        /// LambdaTarget is in 1/128 steps, so a raw 192 gives 1.5.
        /// </summary>
        private void TInfoPacketSlow0(byte[] buf)
        {
            BinaryReader stream = new BinaryReader(new MemoryStream(buf));
            val["CorrAngle"] = stream.ReadSByte();
            val["LambdaTarget"] = stream.ReadByte() * 0.0078125;
            val["LambdaCorrFast"] = stream.ReadSByte();
            val["LambdaCorrSlow"] = stream.ReadSByte();
            // Two bytes, low byte first: 0xE8 0x03 gives 1000.
            val["FuelDifPKpa"] = stream.ReadUInt16();
            val["DwellTime"] = stream.ReadByte();
            val["Voltage"] = stream.ReadByte() * 0.1;
            val["GearNo"] = stream.ReadSByte();
            val["DbwCommandedPos"] = stream.ReadByte();
            val["Lambda2"] = stream.ReadByte();
        }

        private void TInfoPacketSlow1(byte[] buf)
        {
            BinaryReader stream = new BinaryReader(new MemoryStream(buf));
            val["FlagMajor"] = stream.ReadByte();
            val["FlagMinor"] = stream.ReadByte();
            val["FlagNotify"] = stream.ReadByte();
            val["FlagNotify2"] = stream.ReadByte();
            val["FlagProtection"] = stream.ReadByte();
            // 0.390625 per step, so a raw 64 gives 25.0.
            val["IdlePos"] = stream.ReadByte() * 0.390625;
            val["Airflow"] = stream.ReadUInt16();
            val["BoostDuty"] = stream.ReadByte();
            val["BoostTarget"] = stream.ReadByte();
            // The last byte of this group is read and ignored.
            stream.ReadByte();
        }

        private void TInfoPacketSlow2(byte[] buf)
        {
            BinaryReader stream = new BinaryReader(new MemoryStream(buf));
            val["EgrCurrentPos"] = stream.ReadByte();
            val["EgrTargetPos"] = stream.ReadByte();
            val["InjDutyCycle"] = stream.ReadByte();
            val["InjLagTime"] = stream.ReadInt16();
            val["InjAngle"] = stream.ReadSByte();
            val["FuelPressureCoef"] = stream.ReadByte();
            val["AirChargeT"] = stream.ReadSByte();
            val["InjAirChargeCorr"] = stream.ReadSByte();
            val["Speed2"] = stream.ReadByte();
        }

        private void TInfoPacketSlow3(byte[] buf)
        {
            BinaryReader stream = new BinaryReader(new MemoryStream(buf));
            val["IgnAccelCorrDelta"] = stream.ReadInt16();
            val["Vvt1CurrAngle"] = stream.ReadSByte();
            val["Vvt1TargetAngle"] = stream.ReadSByte();
            val["Vvt2CurrAngle"] = stream.ReadSByte();
            val["Vvt2TargetAngle"] = stream.ReadSByte();
            val["Vvt1bCurrAngle"] = stream.ReadSByte();
            val["Vvt2bCurrAngle"] = stream.ReadSByte();
            val["TcsCorr"] = stream.ReadByte();
            // Doubled like MapKpa: a raw 75 gives 150.
            val["BackPKpa"] = stream.ReadByte() * 2;
        }

        private void TInfoPacketSlow4(byte[] buf)
        {
            BinaryReader stream = new BinaryReader(new MemoryStream(buf));
            // TripFuel uses 0.01 and the others use 0.1, so a raw 500 gives 5.0 or 50.0.
            val["TripFuel"] = stream.ReadUInt16() * 0.01;
            val["TripPath"] = stream.ReadUInt16() * 0.1;
            val["CurrFuelCons"] = stream.ReadUInt16() * 0.1;
            val["TripFuelCons"] = stream.ReadUInt16() * 0.1;
            val["FuelComposition"] = stream.ReadByte() * 0.390625;
        }

        private void TInfoPacketSlow5(byte[] buf)
        {
            BinaryReader stream = new BinaryReader(new MemoryStream(buf));
            // 0.01953125 per ADC step: a raw 64 gives 1.25.
            val["AdcTps"] = stream.ReadByte() * 0.01953125;
            val["AdcCt"] = stream.ReadByte() * 0.01953125;
            val["AdcIat"] = stream.ReadByte() * 0.01953125;
            val["DbwAdc1"] = stream.ReadByte() * 0.01953125;
            val["DbwAdc2"] = stream.ReadByte() * 0.01953125;
            val["AdcMap"] = stream.ReadByte() * 0.01953125;
            val["AdcLambda"] = stream.ReadByte() * 0.01953125;
            // These four bytes pad the group to 11 and are dropped.
            stream.ReadByte();
            stream.ReadByte();
            stream.ReadByte();
            stream.ReadByte();
        }

        private void TInfoPacketSlow6(byte[] buf)
        {
            BinaryReader stream = new BinaryReader(new MemoryStream(buf));
            // Ten analog inputs on the same step, followed by one dropped byte.
            val["AdcAn1"] = stream.ReadByte() * 0.01953125;
            val["AdcAn2"] = stream.ReadByte() * 0.01953125;
            val["AdcAn3"] = stream.ReadByte() * 0.01953125;
            val["AdcAn4"] = stream.ReadByte() * 0.01953125;
            val["AdcAn5"] = stream.ReadByte() * 0.01953125;
            val["AdcAn6"] = stream.ReadByte() * 0.01953125;
            val["AdcAn7"] = stream.ReadByte() * 0.01953125;
            val["AdcAn8"] = stream.ReadByte() * 0.01953125;
            val["AdcAn9"] = stream.ReadByte() * 0.01953125;
            val["AdcAn10"] = stream.ReadByte() * 0.01953125;
            stream.ReadByte();
        }

        private void TInfoPacketSlow7(byte[] buf)
        {
            BinaryReader stream = new BinaryReader(new MemoryStream(buf));
            val["InputState"] = stream.ReadByte();
            // Stored as a single number; callers must extract individual bits themselves.
            val["OutputState"] = stream.ReadUInt16();
            val["DbwDriverStatus"] = stream.ReadByte();
            val["DbwSystemStatus"] = stream.ReadByte();
            val["GasState"] = stream.ReadByte();
            val["ATTemp"] = stream.ReadSByte();
            val["ATState"] = stream.ReadByte();
            val["FuelLevel"] = stream.ReadByte();
            stream.ReadByte();
            stream.ReadByte();
        }

        private void TInfoPacketSlow8(byte[] buf)
        {
            BinaryReader stream = new BinaryReader(new MemoryStream(buf));
            // Signed bytes allow readings below zero. OilT alone is unsigned.
            val["Clt"] = stream.ReadSByte();
            val["Iat"] = stream.ReadSByte();
            val["OilT"] = stream.ReadByte();
            val["FuelT"] = stream.ReadSByte();
            // The byte before Egt1 is skipped.
            stream.ReadByte();
            val["Egt1"] = stream.ReadUInt16();
            val["Egt2"] = stream.ReadUInt16();
            // Tenths: a raw 42 gives 4.2.
            val["OilP"] = stream.ReadByte() * 0.1;
            stream.ReadByte();
        }
    }
}
