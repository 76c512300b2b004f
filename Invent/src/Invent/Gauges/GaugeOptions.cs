namespace Invent.Gauges
{
    public class GaugeWarning
    {
        public bool Enabled { get; set; }

        /// <summary>
        /// True warns at or above Treshold, false at or below it.
        /// </summary>
        public bool CompareUp { get; set; }
        public double Treshold { get; set; }

        public bool IsCrossed(double value) => Enabled && (CompareUp ? value >= Treshold : value <= Treshold);
    }

    public class GaugeOptions
    {
        public bool ShowPeakValue { get; set; }
        public GaugeWarning WarningOrange { get; } = new GaugeWarning();
        public GaugeWarning WarningRed { get; } = new GaugeWarning();
    }
}
