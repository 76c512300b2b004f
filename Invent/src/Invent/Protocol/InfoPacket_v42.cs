/*
 * Decodes a fixed-layout telemetry packet into named engine values and writes them into a
 * dictionary supplied by the caller. ParseInfoPacket reads the fast fields that every packet
 * carries, then hands an 11-byte tail to ParseSlowPacket. That method picks one of nine slow-group
 * readers by an id byte, so each slow group is refreshed only by packets that carry it and
 * otherwise keeps its last value. The two peak-knock filters keep state between calls, so one
 * instance has to see the whole packet stream in order. BinaryReader reads every multi-byte field
 * little-endian.
 */
using Invent.Protocol;
using System.Collections.Generic;
using System.IO;

namespace Invent.Protocol
{
    internal class InfoPacket_v42 : IInfoPacket
    {
        public byte InfoPacketId { get; } = 1;

        const int SlowPacketCount = 9;

        private const int InfoPacketSize = 37;
        private const int SlowPacketSize = 11;

        /// <summary>
        /// Filter state for PeakKnockVoltage and PeakKnockRetard. It starts at zero and carries
        /// over from one packet to the next.
        /// </summary>
        private double knockV;
        private double knockR;

        /// <summary>
        /// The constructor stores the caller's reference, so every parse writes straight into the
        /// caller's dictionary. A key is added the first time it is seen and overwritten after
        /// that.
        /// </summary>
        private Dictionary<string, double> val;

        public InfoPacket_v42(Dictionary<string, double> dict)
        {
            this.val = dict;
        }

        /// <summary>
        /// An id outside 0..8 matches no case and is ignored, so every slow value stays as it was.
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
        /// Divides 10000000.0 by the raw period, so a raw 5000 gives 2000. Zero returns 0 instead
        /// of dividing by zero.
        /// </summary>
        private double PeriodToRpm(double x)
        {
            if (x <= 0) return 0;
            else return 10000000.0 / x;
        }

        /// <summary>
        /// Peak hold with slow decay. A reading above the held value is taken at once, but a
        /// reading below it moves the held value only 5% of the way down. Example: a held 2.0 and a
        /// raw 128 (2.5) give 2.5; a following raw 0 gives a delta of -2.5 × 0.05, so the value
        /// becomes 2.375.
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
        /// The same asymmetric filter at 0.25 per raw step. A raw 40 lifts a held 0 to 10, and a
        /// later raw 0 lowers 10 to 9.5.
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
        /// Needs 36 bytes for the fast fields, the id and the full tail. If the buffer is shorter,
        /// a read throws EndOfStreamException, and any fields already written stay in the
        /// dictionary.
        /// </summary>
        public void ParseInfoPacket(byte[] buf)
        {
            BinaryReader stream = new BinaryReader(new MemoryStream(buf));

            // The two leading bytes are skipped, so the first named field starts at offset 2.
            stream.ReadByte();
            stream.ReadByte();

            val["Runlevel"] = stream.ReadByte();
            // A signed 16-bit value in quarter steps: a raw -40 gives -10.0.
            val["Angle"] = stream.ReadInt16() * 0.25;
            val["Rashod"] = stream.ReadByte() * 0.0625;
            val["Rpm"] = PeriodToRpm(stream.ReadUInt16());
            val["InjTime"] = stream.ReadUInt16() * 0.004;
            val["KnockVoltage"] = PeakKnockVoltage(stream.ReadByte());
            // The scale is 100/255, so a raw 255 gives 100 and a raw 128 gives about 50.2.
            val["Tps"] = stream.ReadByte() * 0.39215686274509803;
            val["DbwCurrPos"] = stream.ReadByte() * 0.39215686274509803;
            val["MapKpa"] = stream.ReadByte() * 2;
            val["Lambda"] = stream.ReadByte() * 0.0078125;
            val["CylNo"] = stream.ReadByte();
            // ReadSByte returns -128..127, so a raw 0xFF is stored as -1.
            val["TransientCorr"] = stream.ReadSByte();
            val["Speed"] = stream.ReadByte();
            val["KnockVoltagePerCyl"] = stream.ReadByte();
            val["KnockRetard"] = PeakKnockRetard(stream.ReadByte());
            val["TmrDifPerCyl"] = stream.ReadSByte();
            val["Debug1"] = stream.ReadByte();
            val["Debug2"] = stream.ReadInt16();
            // ReadBytes returns fewer than 11 bytes if the buffer ends early. The slow reader then
            // throws once it runs out of bytes.
            var SlowPacketId = stream.ReadByte();
            var SlowPacketData = stream.ReadBytes(SlowPacketSize);

            ParseSlowPacket(SlowPacketId, SlowPacketData);
        }

        /// <summary>
        /// Slow group 0. LambdaTarget uses the same 1/128 step as Lambda, so a raw 128 gives 1.0.
        /// </summary>
        private void TInfoPacketSlow0(byte[] buf)
        {
            BinaryReader stream = new BinaryReader(new MemoryStream(buf));
            val["CorrAngle"] = stream.ReadSByte();
            val["LambdaTarget"] = stream.ReadByte() * 0.0078125;
            val["LambdaCorrFast"] = stream.ReadSByte();
            val["LambdaCorrSlow"] = stream.ReadSByte();
            // An unsigned little-endian 16-bit value: the bytes 0x10 0x27 give 10000.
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
            // 0.390625 per step, so a raw 128 gives 50.0 and a raw 255 gives about 99.6.
            val["IdlePos"] = stream.ReadByte() * 0.390625;
            val["Airflow"] = stream.ReadUInt16();
            val["BoostDuty"] = stream.ReadByte();
            val["BoostTarget"] = stream.ReadByte();
            // The last byte of the group is consumed and discarded.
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
            // The raw byte is doubled, as for MapKpa, so a raw 50 gives 100.
            val["BackPKpa"] = stream.ReadByte() * 2;
        }

        private void TInfoPacketSlow4(byte[] buf)
        {
            BinaryReader stream = new BinaryReader(new MemoryStream(buf));
            // TripFuel is in hundredths and the other three are in tenths, so a raw 1234 gives
            // 12.34 or 123.4.
            val["TripFuel"] = stream.ReadUInt16() * 0.01;
            val["TripPath"] = stream.ReadUInt16() * 0.1;
            val["CurrFuelCons"] = stream.ReadUInt16() * 0.1;
            val["TripFuelCons"] = stream.ReadUInt16() * 0.1;
            val["FuelComposition"] = stream.ReadByte() * 0.390625;
        }

        private void TInfoPacketSlow5(byte[] buf)
        {
            BinaryReader stream = new BinaryReader(new MemoryStream(buf));
            // Each ADC byte uses the same 0.01953125 step as KnockVoltage: a raw 128 gives 2.5 and
            // a raw 255 gives about 4.98.
            val["AdcTps"] = stream.ReadByte() * 0.01953125;
            val["AdcCt"] = stream.ReadByte() * 0.01953125;
            val["AdcIat"] = stream.ReadByte() * 0.01953125;
            val["DbwAdc1"] = stream.ReadByte() * 0.01953125;
            val["DbwAdc2"] = stream.ReadByte() * 0.01953125;
            val["AdcMap"] = stream.ReadByte() * 0.01953125;
            val["AdcLambda"] = stream.ReadByte() * 0.01953125;
            // These four bytes fill the group out to 11 and are discarded.
            stream.ReadByte();
            stream.ReadByte();
            stream.ReadByte();
            stream.ReadByte();
        }

        private void TInfoPacketSlow6(byte[] buf)
        {
            BinaryReader stream = new BinaryReader(new MemoryStream(buf));
            // Ten channels at 0.01953125 per step. The eleventh byte is discarded.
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
            // A 16-bit little-endian word stored whole as one number, with its bits still packed
            // together.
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
            // The temperatures are read as signed bytes, except OilT, which is unsigned (0..255).
            val["Clt"] = stream.ReadSByte();
            val["Iat"] = stream.ReadSByte();
            val["OilT"] = stream.ReadByte();
            val["FuelT"] = stream.ReadSByte();
            // The byte between FuelT and Egt1 is skipped.
            stream.ReadByte();
            val["Egt1"] = stream.ReadUInt16();
            val["Egt2"] = stream.ReadUInt16();
            // In tenths: a raw 35 gives 3.5.
            val["OilP"] = stream.ReadByte() * 0.1;
            stream.ReadByte();
        }
    }
}
