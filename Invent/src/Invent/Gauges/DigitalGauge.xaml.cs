/*
 * Displays one info value as text: Update reads the chosen value from ValuesSource, tracks its
 * highest reading and colours it by the options' two warnings. Changing ValueId starts the peak
 * over.
 */
using dash_v3.Pages;
using Invent.Info;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Invent.Gauges
{
    /// <summary>
    /// Shows one value as text: its description, the value with its unit, and the peak. The
    /// value turns orange or red when a warning's threshold is crossed. A tap opens its settings.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DigitalGauge : ContentView, IGauge
    {
        EInfoValueId valueId;
        double? peak;

        public EGaugeType Type => EGaugeType.Digital;
        public object Instance => this;
        public GaugeOptions Options { get; set; } = new GaugeOptions();
        public InfoValues ValuesSource { get; set; }

        public EInfoValueId ValueId
        {
            get => valueId;
            set
            {
                valueId = value;
                // A peak left from the previous value would be wrong for the new one.
                peak = null;
            }
        }

        public DigitalGauge()
        {
            InitializeComponent();
            TouchEffect.SetCommand(this, new Command(() => Navigation.PushModalAsync(new GaugeSettingsPage(this))));
        }

        public void Update()
        {
            // Shows nothing until ValuesSource is set.
            var val = ValuesSource?[ValueId];
            if (val == null)
                return;
            DescriptionLabel.Text = val.DescriptionEx;
            // An unavailable value shows "--" in white and hides the peak label, but keeps the
            // peak already seen.
            if (!val.IsAvailable)
            {
                ValueLabel.Text = "--";
                ValueLabel.TextColor = Color.White;
                PeakLabel.IsVisible = false;
                return;
            }
            double value = val.Value;
            if (peak == null || value > peak)
                peak = value;
            ValueLabel.Text = val.TextValue;
            // Red is checked first, so a value past both thresholds shows red.
            ValueLabel.TextColor = Options.WarningRed.IsCrossed(value) ? Color.Red
                : Options.WarningOrange.IsCrossed(value) ? Color.Orange : Color.White;
            PeakLabel.IsVisible = Options.ShowPeakValue;
            // The format never asks for fewer than zero decimals: precision 2 gives "F2", and a
            // negative precision gives "F0".
            PeakLabel.Text = "Peak " + Utils.RoundTo(peak.Value, val.Precision).ToString("F" + System.Math.Max(val.Precision, 0));
        }
    }
}
