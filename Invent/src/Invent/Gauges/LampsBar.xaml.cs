/*
 * A tappable bar of lamp labels built on a FlexLayout that mirrors the app's shared error and flag
 * state. Update must be called to restyle the labels, and it reads the current values each time. A
 * tap, through either the touch command or Button_Pressed, opens the error codes page modally.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using Invent.ErrorCodes;
using Invent.Protocol;
using dash_v3;
using dash_v3.Pages;
using Xamarin.CommunityToolkit.Effects;

namespace Invent.Gauges
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LampsBar : FlexLayout
    {
        public void PressBar()
        {
            SysLog.WriteLine("LampsBar", "PressCommand");

            var p = new ErrorCodesPage();

            Navigation.PushModalAsync(p);
        }
        public LampsBar()
        {
            BindingContext = this;

            InitializeComponent();

            // The whole bar acts as one touch target, so tapping any lamp opens the error page.
            TouchEffect.SetCommand(this, new Command(() => { PressBar(); }));
        }

        public void Update()
        {
            var errors = App.Invent.FlagValues.Errors;

            // Gold while any code is active, gray when only history codes remain; with neither,
            // the opacity below dims it.
            CE.TextColor = errors.ActiveCodes.Count > 0 ? Color.Gold:
                (errors.HistoryCodes.Count > 0 ? Color.Gray : Color.Gold);
            CE.Opacity = (errors.ActiveCodes.Count > 0 || errors.HistoryCodes.Count > 0) ? 1:0.1;

            var fl = App.Invent.FlagValues.Flags;

            PrivSetState(METHANOL, EFlagCode.METHANOL, ref fl);
            PrivSetState(LAUNCH, EFlagCode.LAUNCH, ref fl);
            PrivSetState(IDLE, EFlagCode.IDLESW, ref fl);
            PrivSetState(FULL, EFlagCode.FULLSW, ref fl);
            PrivSetState(EXT, EFlagCode.EXTSW, ref fl);
            PrivSetState(TCS, EFlagCode.TCS, ref fl);
            PrivSetState(ANTILAG, EFlagCode.ANTILAG, ref fl);
        }

        static void PrivSetState(Label l, EFlagCode key, ref FlagCollection<EFlagCode> fl)
        {
            // A lamp is shown only for flags present in AvailableCodes, and a shown lamp is dimmed
            // to 0.1 opacity while its flag is off.
            l.IsVisible = fl.AvailableCodes.ContainsKey(key);
            l.Opacity = fl[key] ? 1.0 : 0.1;
        }



        /// <summary>
        /// Takes the same path as the touch command.
        /// </summary>
        void Button_Pressed(object sender, System.EventArgs e)
        {
            PressBar();
        }
    }
}
