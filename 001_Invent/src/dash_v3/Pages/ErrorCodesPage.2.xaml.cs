using System;
using System.Linq;
using Invent;
using Invent.ErrorCodes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dash_v3.pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorCodesPage : ContentPage {
        readonly ErrorCodesVM vm = new ErrorCodesVM();

        public ErrorCodesPage() {
            InitializeComponent();
            BindingContext = vm;
            UpdateErrorsList();
        }

        private void UpdateErrorsList() {
            var list = vm.ErrorsList;

            // Emptied first so repeated refreshes don't duplicate rows.
            list.Clear();

            // Active codes are added first, so red rows sit above grey history rows.
            App.Invent.FlagValues.Errors.ActiveCodes.ForEach(item => list.Add(new ErrorItem(item, Color.Red)));
            App.Invent.FlagValues.Errors.HistoryCodes.ToList().ForEach(item => list.Add(new ErrorItem(item, Color.Gray)));
        }

        async void ButtonDelete_Clicked(System.Object sender, System.EventArgs e) {
            if (!await DisplayAlert("Warning", $"Clear history?", "Yes", "No")) return;
            App.Invent.FlagValues.Errors.HistoryCodes.Clear();

            UpdateErrorsList();

            // Only history is cleared, so the page stays open while any active code remains.
            if (vm.ErrorsList.Count == 0) await Navigation.PopModalAsync();
        }
    }
}
