/*
 * Holds the rows shown in the error code list. Each ErrorItem takes a flag item's time, the
 * description looked up for its code, and a display color, and the view model keeps these rows in
 * an observable collection for binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Invent;
using Invent.ErrorCodes;
using Invent.Protocol;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dash_v3.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class ErrorItem
    {
        public string Dtc { get; }
        public string Desc { get; }
        public Color Color { get; }

        public ErrorItem(FlagCollectionItem<EErrorCode> item, Color color)
        {
            // Dtc holds the entry's time as 24-hour text, for example 14:05:09, not the code
            // itself.
            Dtc = item.Time.ToString("HH:mm:ss");
            Desc = ErrorList.Desc(item.Dtc);
            Color = color;
        }
    }

    [ObservableObject]
    public partial class ErrorCodesVM
    {
        public ObservableCollection<ErrorItem> ErrorsList { get; set; } = new ObservableCollection<ErrorItem>();
    }
}
