/*
 * Checks how info packets are decoded into named values and what the display layer builds on them.
 * Each test hand-builds a packet with Info, feeds it to an InfoContainer and asserts the scaled
 * entries of its Value dictionary; the later tests read the same data through InfoValues,
 * FlagCollection, LampsBar and DigitalGauge. The widget tests share the one phone from TestPhone
 * and the app-wide flags, so they build views on its main loop and clear those flags when done.
 */
using System;
using System.Linq;
using dash_v3;
using Invent.ErrorCodes;
using Invent.Gauges;
using Invent.Info;
using Invent.Protocol;
using Xamarin.Forms;
using Xunit;
using static Tests.TestPhone;

namespace Tests
{
    public class InfoTests
    {
        /// <summary>
        /// Builds a type-1 packet of size bytes, zero except at the given offsets; byte 0 holds the
        /// length and byte 1 the type, as framed packets carry them. Multi-byte fields go in low
        /// byte first, so period 4000 (0x0FA0) is 0xA0 at 6 and 0x0F at 7.
        /// </summary>
        static PacketData Info(byte version, int size, params (int Offset, byte Value)[] bytes)
        {
            var data = new byte[size];
            data[0] = (byte)size;
            data[1] = 1;
            foreach (var (offset, value) in bytes) data[offset] = value;
            return new PacketData { Version = version, Type = 1, Data = data };
        }

        [Fact]
        public void V52_FastValuesSlowBlocksAndPeakHold()
        {
            var c = new InfoContainer();
            // Rpm period 4000 (0x0FA0), Angle -20, Lambda 64, slow block 8: Clt -5, Egt1 700 (0x02BC).
            c.ParseInfoPacket(Info(0x52, 36, (3, 0xEC), (4, 0xFF), (6, 0xA0), (7, 0x0F), (10, 128), (14, 64), (24, 8), (25, 0xFB), (30, 0xBC), (31, 0x02)));
            // Expected values follow the bytes: 0xFFEC at 3..4 is -20 and reads as an Angle of -5,
            // Lambda byte 64 reads as 0.5 and knock byte 128 as 2.5.
            Assert.Equal(2500, c.Value["Rpm"]);
            Assert.Equal(-5, c.Value["Angle"]);
            Assert.Equal(0.5, c.Value["Lambda"]);
            Assert.Equal(-5, c.Value["Clt"]);
            Assert.Equal(700, c.Value["Egt1"]);
            Assert.Equal(2.5, c.Value["KnockVoltage"]);
            Assert.False(c.Value.ContainsKey("Voltage"));

            c.ParseInfoPacket(Info(0x52, 36, (24, 0), (26, 128), (32, 125)));
            // The held knock value does not follow the new 0 but loses 5 % of itself, ending at
            // 2.375.
            Assert.Equal(2.5 - 2.5 * 0.05, c.Value["KnockVoltage"], 6);
            Assert.Equal(1, c.Value["LambdaTarget"]);
            Assert.Equal(12.5, c.Value["Voltage"], 6);
            Assert.Equal(-5, c.Value["Clt"]);

            // Neither a type-7 packet nor version 0x53 may be decoded: both carry period 4000,
            // which would give 2500, yet Rpm must keep the 0 left by the block-0 packet, which had
            // no period bytes.
            var other = Info(0x52, 36, (6, 0xA0), (7, 0x0F));
            other.Type = 7;
            c.ParseInfoPacket(other);
            other.Type = 1;
            other.Version = 0x53;
            c.ParseInfoPacket(other);
            Assert.Equal(0, c.Value["Rpm"]);
        }

        [Theory]
        [InlineData(0x41)]
        [InlineData(0x51)]
        public void V41AndV51_DecodeTheirTenByteSlowBlocks(byte version)
        {
            var c = new InfoContainer();
            // Rpm period 5000 (0x1388), slow block 0: LambdaTarget at 2 = 128, Voltage at 7 = 138;
            // block 8 is 10 bytes long.
            c.ParseInfoPacket(Info(version, 35, (6, 0x88), (7, 0x13), (13, 255), (24, 0), (26, 128), (32, 138)));
            Assert.Equal(2000, c.Value["Rpm"]);
            Assert.Equal(510, c.Value["MapKpa"]);
            Assert.Equal(1, c.Value["LambdaTarget"]);
            Assert.Equal(13.8, c.Value["Voltage"], 6);
        }

        [Fact]
        public void V42_DecodesLikeV52()
        {
            var c = new InfoContainer();
            c.ParseInfoPacket(Info(0x42, 36, (6, 0x88), (7, 0x13), (24, 4), (25, 0xD2), (26, 0x04)));
            Assert.Equal(2000, c.Value["Rpm"]);
            Assert.Equal(12.34, c.Value["TripFuel"], 6);
        }

        [Fact]
        public void V40_DecodesItsFixedLayout()
        {
            var c = new InfoContainer();
            // Rpm period 5000, Clt -10, Voltage 138, Map 50, TripFuel 250000 (0x03D090), Angle -20.
            c.ParseInfoPacket(Info(0x40, 50, (7, 0x88), (8, 0x13), (12, 0xF6), (14, 138), (26, 50), (38, 0x90), (39, 0xD0), (40, 0x03), (43, 0xEC)));
            Assert.Equal(1250, c.Value["Rpm"]);
            Assert.Equal(-10, c.Value["Clt"]);
            Assert.Equal(13.8, c.Value["Voltage"], 6);
            Assert.Equal(100, c.Value["MapKpa"]);
            Assert.Equal(2.5, c.Value["TripFuel"], 6);
            Assert.Equal(-10, c.Value["Angle"]);
        }

        [Fact]
        public void InfoValues_ScaleClampAndComputeFromTheKeysThatCarryThem()
        {
            var values = new InfoValues();
            Assert.All(Enum.GetValues(typeof(EInfoValueId)).Cast<EInfoValueId>().Where(id => id != EInfoValueId.Count),
                id => Assert.False(values[id].IsAvailable));
            // Lambda byte 20 = 128 is expected to show as AFR 14.7, and map byte 26 = 150, which
            // is 300 kPa by the doubling the v40 test shows, as Boost 2.
            values.InfoContainer.ParseInfoPacket(Info(0x40, 50, (7, 0x88), (8, 0x13), (14, 138), (20, 128), (26, 150)));

            Assert.Equal("1250", values[EInfoValueId.Rpm].TextValue);
            Assert.Equal("13.8", values[EInfoValueId.Battery].TextValue);
            Assert.Equal(14.7, values[EInfoValueId.Afr].Value, 6);
            Assert.Equal(2, values[EInfoValueId.Boost].Value, 6);
            Assert.Equal("Battery voltage, V", values[EInfoValueId.Battery].DescriptionEx);
            Assert.False(values[EInfoValueId.Egt].IsAvailable);
            Assert.Equal(0, values[EInfoValueId.Egt].Value);

            // Writing the raw dictionary skips the parser; the Rpm value is clamped to 10000 when
            // read back.
            values.InfoContainer.Value["Rpm"] = 20000;
            Assert.Equal(10000, values[EInfoValueId.Rpm].Value);
            Assert.Equal(EInfoValueId.Boost, values.IdFromValue(values[EInfoValueId.Boost]));
            Assert.False(values.ContainsValue(new InfoVal()));

            // A v52 slow block 8 with Egt1 700 and Egt2 720 (0x02D0), OilP 35.
            values.InfoContainer.ParseInfoPacket(Info(0x52, 36, (24, 8), (30, 0xBC), (31, 0x02), (32, 0xD0), (33, 0x02), (34, 35)));
            // Of Egt1 700 and Egt2 720 the Egt value is expected to be 720; OilP byte 35 shows as
            // 3.5, and Rpm drops to 0 because this packet has no period bytes.
            Assert.Equal(720, values[EInfoValueId.Egt].Value);
            Assert.Equal("3.5", values[EInfoValueId.OilP].TextValue);
            Assert.Equal(0, values[EInfoValueId.Rpm].Value);

            values.Clear();
            Assert.False(values[EInfoValueId.Rpm].IsAvailable);
            values.InfoContainer.ParseInfoPacket(Info(0x40, 50, (7, 0x88), (8, 0x13)));
            Assert.True(values[EInfoValueId.Rpm].IsAvailable);
        }

        [Fact]
        public void FlagCollection_ActiveMovesToHistory_AndClearEmptiesAll()
        {
            // Setting false registers a code as available without activating it; true makes it
            // active with a timestamp that a repeated true leaves unchanged.
            var f = new FlagCollection<EErrorCode>();
            f[EErrorCode.MAP] = false;
            Assert.True(f.AvailableCodes.ContainsKey(EErrorCode.MAP));
            Assert.Empty(f.ActiveCodes);

            f[EErrorCode.MAP] = true;
            var came = f.ActiveCodes.Single().Time;
            f[EErrorCode.MAP] = true;
            Assert.Equal(came, f.ActiveCodes.Single().Time);
            // Going false moves the code to history with its activation time; going true again
            // takes it out of history.
            f[EErrorCode.MAP] = false;
            Assert.Empty(f.ActiveCodes);
            Assert.Equal((EErrorCode.MAP, came), (f.HistoryCodes.Single().Dtc, f.HistoryCodes.Single().Time));

            f[EErrorCode.MAP] = true;
            Assert.True(f[EErrorCode.MAP]);
            Assert.Empty(f.HistoryCodes);

            f.Clear();
            Assert.Empty(f.ActiveCodes);
            Assert.Empty(f.AvailableCodes);
        }

        [Fact]
        public void LampsBar_ShowsAvailableFlagsAndFaultLampColour()
        {
            // The bar reads the app-wide App.Invent.FlagValues, so the ECU is disconnected first
            // and the flags are cleared before and after.
            Disconnect();
            var flags = App.Invent.FlagValues;
            string Lamps() => OnMain(() =>
            {
                var bar = new LampsBar();
                bar.Update();
                return string.Join(",", bar.Children.Cast<Label>().Where(l => l.IsVisible)
                    .Select(l => $"{l.TextColor.ToHex()}/{l.Opacity}"));
            });

            flags.Clear();
            // With nothing set only one label is visible, the fault lamp dimmed to 0.1.
            Assert.Equal("#FFFFD700/0.1", Lamps());
            flags.Errors[EErrorCode.OILP] = true;
            flags.Flags[EFlagCode.LAUNCH] = true;
            flags.Flags[EFlagCode.TCS] = false;
            // Three labels now show: the fault lamp lit at full opacity, then two flag labels, one
            // at full opacity and one dimmed, for LAUNCH set and TCS set false.
            Assert.Equal("#FFFFD700/1,#FFADFF2F/1,#FFFFD700/0.1", Lamps());
            flags.Errors[EErrorCode.OILP] = false;
            Assert.StartsWith("#FF808080/1,", Lamps());
            flags.Clear();
        }

        [Fact]
        public void DigitalGauge_WarnsInItsDirectionAndKeepsThePeak()
        {
            _ = Handset;
            var values = new InfoValues();
            var (color, text, peak) = ("", "", "");
            // Keeps one gauge in the Gauge field across calls, applies option changes, sets Rpm
            // and updates, then captures the value label (child 1) and the peak label (child 2,
            // empty when hidden).
            void Show(double rpm, Action<GaugeOptions> set = null) => OnMain(() =>
            {
                var gauge = Gauge ??= new DigitalGauge { ValuesSource = values, ValueId = EInfoValueId.Rpm };
                set?.Invoke(gauge.Options);
                values.InfoContainer.Value["Rpm"] = rpm;
                gauge.Update();
                var labels = ((StackLayout)gauge.Content).Children.Cast<Label>().ToArray();
                (color, text, peak) = (labels[1].TextColor.ToHex(), labels[1].Text, labels[2].IsVisible ? labels[2].Text : "");
                return true;
            });

            Show(3000, o => { o.WarningOrange.Enabled = true; o.WarningOrange.CompareUp = true; o.WarningOrange.Treshold = 5000; o.ShowPeakValue = true; });
            Assert.Equal(("#FFFFFFFF", "3000", "Peak 3000"), (color, text, peak));
            Show(6000);
            Assert.Equal("#FFFFA500", color);
            // Red gets only a threshold of 1000 and is expected to warn below it: at 7000 the
            // colour stays orange, at 900 it turns red while the peak keeps 7000.
            Show(7000, o => { o.WarningRed.Enabled = true; o.WarningRed.Treshold = 1000; });
            Assert.Equal("#FFFFA500", color);
            Show(900);
            Assert.Equal(("#FFFF0000", "Peak 7000"), (color, peak));
        }

        DigitalGauge Gauge;
    }
}
