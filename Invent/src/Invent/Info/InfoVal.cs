/*
 * Describes one displayed value: its source, valid range, unit and shown decimals. The value comes
 * from GetValue on each read. When TimedValueCalc is set, it instead comes from the last result of
 * a calculation repeated on a Xamarin.Forms timer. Either way, the value is then clamped.
 */
using System;
using Xamarin.Forms;

namespace Invent.Info
{
    public class InfoVal
    {
        int precision = 0;
        string precisionStr = GetPrecisionStr(0);
        TimeSpan calcPeriod = TimeSpan.Zero;
        int timerCount = 0;

        public string Description { get; set; } = "";
        public string DescriptionEx => Description + (Unit.Length > 0 ? ", " + Unit : "");
        public string ShortName { get; set; } = "";

        public double MinValidValue { get; set; }
        public double MaxValidValue { get; set; }
        public string Unit { get; set; } = "";
        public double DefValue { get; set; }
        public int Precision
        {
            get { return precision; }
            set
            {
                precision = value;
                precisionStr = GetPrecisionStr(value);
            }
        }
        public bool IsAvailable => GetValue?.Invoke() != null;

        public Func<double?> GetValue { get; set; }
        public double Value
        {
            get
            {
                double r = 0;

                if (TimedValueCalc != null)
                    r = timedValues.Result;
                else
                    r = GetValue?.Invoke() ?? DefValue;

                // MinValidValue and MaxValidValue both default to 0. Unless they are set, every
                // value clamps to 0.
                if (r < MinValidValue) r = MinValidValue;
                if (r > MaxValidValue) r = MaxValidValue;

                return r;
            }
        }

        public string TextValue
        {
            get
            {
                // Rounds first, then formats. Precision 2 turns 3.14159 into "3.14". Precision -1
                // turns 1234.5 into 1230, which F0 prints as "1230".
                return Utils.RoundTo(Value, Precision).ToString(precisionStr);
            }
        }

        private static string GetPrecisionStr(int x)
        {
            if (x < 0) x = 0;
            return "F" + x.ToString();
        }

        public struct TimedValues
        {
            public double Result;
            public double Temp;
        }
        TimedValues timedValues;

        public TimeSpan TimedValuePeriod
        {
            get => calcPeriod;
            set
            {
                calcPeriod = value;
                // Each set takes a new number. A running timer compares its captured number with
                // timerCount and stops on its next tick once they differ. Only the latest period
                // keeps calculating, and setting Zero stops them all.
                int timer = ++timerCount;
                if (calcPeriod != TimeSpan.Zero)
                {
                    Device.StartTimer(calcPeriod, () => {
                        if (timer != timerCount || TimedValueCalc == null)
                            return false;
                        // The previous TimedValues is passed back in, so Temp can carry state from
                        // tick to tick. A null result resets Result to DefValue and Temp to 0.
                        var res = TimedValueCalc(timedValues);
                        timedValues.Result = res?.Result ?? DefValue;
                        timedValues.Temp = res?.Temp ?? 0;
                        return true;
                    });
                }
            }
        }

        public Func<TimedValues, TimedValues?> TimedValueCalc { get; set; }
    }
}
