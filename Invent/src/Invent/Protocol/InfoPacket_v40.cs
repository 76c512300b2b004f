/*
 * Decodes a version 0x40 info packet by reading its fields one after another with BinaryReader,
 * which reads multi-byte values little-endian. Each raw value is scaled and stored under a fixed
 * key in the shared dictionary. The read order is the wire layout, so inserting or reordering a
 * line shifts every later field.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Invent.Protocol
{
    class InfoPacket_v40 : IInfoPacket
    {
        public byte InfoPacketId { get; } = 0x01;

        private Dictionary<string, double> val;

        private const int SlowPacketCount = 0;
        private const int InfoPacketSize = 51;
        private const int SlowPacketSize = 0;

        public InfoPacket_v40(Dictionary<string, double> dict)
        {
            val = dict;
        }

        private void ParseSlowPacket(int id, byte[] buf)
        {
        }

        /// <summary>
        /// A raw period of 0 gives 0 instead of dividing by zero; a period of 2500 gives 6250000 /
        /// 2500 = 2500.
        /// </summary>
        private double PeriodToRpm(double x)
        {
            return x > 0 ? 6250000.0000d / x : 0.0d;
        }

        public void ParseInfoPacket(byte[] buf)
        {
            // A buffer shorter than the layout throws EndOfStreamException partway, leaving the
            // fields already read updated.
            BinaryReader reader = new BinaryReader(new MemoryStream(buf));

            val["Length"] = reader.ReadByte();
            val["Type"] = reader.ReadByte();
            val["Runlevel"] = reader.ReadByte();
            val["InfoFlag"] = reader.ReadByte();
            val["Errors"] = reader.ReadByte();
            val["AfsOut"] = 0.01961d * reader.ReadByte();
            val["Rashod"] = 0.0625d * reader.ReadByte();
            val["Rpm"] = PeriodToRpm(reader.ReadUInt16());
            val["InjCount"] = reader.ReadByte();
            val["InjTime"] = 0.0064d * reader.ReadUInt16();
            // Signed reads keep negative values, e.g. byte 0xF6 read as SByte is -10.
            val["Clt"] = reader.ReadSByte();
            val["Iat"] = reader.ReadSByte();
            val["Voltage"] = 0.1d * reader.ReadByte();
            // Raw 255 maps to 0.39215686274509803 * 255 = 100, and raw 0 to 0.
            val["Tps"] = 0.39215686274509803d * reader.ReadByte();
            val["AdcTps"] = 0.01953125d * reader.ReadByte();
            val["AdcCt"] = 0.01953125d * reader.ReadByte();
            val["AdcIat"] = 0.01953125d * reader.ReadByte();
            val["AdcLambda"] = 0.01953125d * reader.ReadByte();
            val["Lambda"] = 0.0078125d * reader.ReadByte();
            val["Duty"] = 0.39215686274509803d * reader.ReadByte();
            val["IOState"] = reader.ReadByte();
            val["LambdaCorrFast"] = reader.ReadSByte();
            val["LambdaCorrSlow"] = reader.ReadSByte();
            val["IdlePos"] = 0.390625d * reader.ReadByte();
            // Raw 50 gives 100.
            val["MapKpa"] = 2.0000d * reader.ReadByte();
            val["InfoFlag2"] = reader.ReadByte();
            val["InfoFlagCutOff"] = reader.ReadByte();
            val["LambdaTarget"] = 0.0078125 * reader.ReadByte();
            val["AccelTotalCorr"] = reader.ReadSByte();
            val["InjIatCorr"] = reader.ReadSByte();
            val["ExtAngle"] = reader.ReadByte();
            // Int16 reads consume two bytes, so each shifts later fields by one more byte than a
            // byte field would.
            val["Airflow"] = reader.ReadInt16();
            val["InjLagTime"] = reader.ReadInt16();
            val["AirChargeTemp"] = reader.ReadSByte();
            // Raw 123456 gives 1.23456.
            val["TripFuel"] = 0.00001d * reader.ReadUInt32();
            val["AdcMap"] = 0.01953125d * reader.ReadByte();
            // Half steps: raw -10 gives -5.0.
            val["Angle"] = 0.5d * reader.ReadSByte();
            val["AngleAccelCorr"] = reader.ReadInt16();
            val["Dwell"] = 0.1d * reader.ReadByte();
            val["Debug1"] = reader.ReadByte();
            val["Debug2"] = reader.ReadUInt16();
        }
    }
}
