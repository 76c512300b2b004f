/*
 * Shows a modal page for editing a gauge's settings, with a view model around the source gauge as
 * its binding context. The warning entries update the view model as the user types, and OK writes
 * the view model back before closing the modal.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dash_v3.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GaugeSettingsPage : ContentPage
    {
        //Internals
        private readonly GaugeSettingsVM vm;

        public GaugeSettingsPage(Invent.Gauges.IGauge SourceGauge)
        {
            vm = new GaugeSettingsVM(SourceGauge);
            InitializeComponent();

            BindingContext = vm;
        }

        private async void ButtonOK_Clicked(object sender, EventArgs e)
        {
            vm.Write();

            await Navigation.PopModalAsync();
        }

        private void WarningOrangeEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text that doesn't parse, such as an empty or half-typed entry, leaves the previous
            // value unchanged.
            if (double.TryParse(e.NewTextValue, out double result))
                vm.WarningOrangeValue = result;
        }

        private void WarningRedEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (double.TryParse(e.NewTextValue, out double result))
                vm.WarningRedValue = result;
        }
    }
}
