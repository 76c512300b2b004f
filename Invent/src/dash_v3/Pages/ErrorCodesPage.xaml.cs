/*
 * Lists active error codes in red, then history codes in gray, rebuilding the bound list when
 * built and after the user confirms clearing history.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Invent.Protocol;
using Invent.ErrorCodes;
using Xamarin.Forms.Xaml;

namespace dash_v3.Pages;
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ErrorCodesPage : ContentPage
{
    readonly ErrorCodesVM vm = new ErrorCodesVM();
    public ErrorCodesPage()
	{
		InitializeComponent();
        BindingContext = vm;
        UpdateErrorsList();
    }

    void UpdateErrorsList()
    {
        var list = vm.ErrorsList;
        // Clearing first keeps a rebuild from duplicating entries.
        list.Clear();
        App.Invent.FlagValues.Errors.ActiveCodes.ForEach(item => list.Add(new (item, Color.Red)));
        App.Invent.FlagValues.Errors.HistoryCodes.ToList().ForEach(item => list.Add(new(item, Color.Gray)));
    }

    async void ButtonDelete_Clicked(object sender, EventArgs e)
    {
        if (await DisplayAlert("Warning", "Clear history?", "Yes", "No")) 
        {
            App.Invent.FlagValues.Errors.HistoryCodes.Clear();
            UpdateErrorsList();
            // Active codes survive the history clear, so the modal page closes only when none
            // remain.
            if (vm.ErrorsList.Count == 0) await Navigation.PopModalAsync();
        }
    }
}
