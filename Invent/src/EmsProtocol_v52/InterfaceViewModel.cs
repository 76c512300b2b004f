/*
 * Holds bindable state for one interface element: orange and red warning settings (enabled flag,
 * compare direction, text), peak-value display, progress, and a general enabled, compare-direction
 * and text set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EmsProtocol_v52
{
    public partial class InterfaceViewModel : ObservableObject
    {
        /// <summary>
        /// [ObservableProperty] makes the CommunityToolkit.Mvvm source generator emit a public
        /// PascalCase property (here WarningOrangeEnabled) that raises PropertyChanged when set,
        /// which is why the class must stay partial.
        /// </summary>
        [ObservableProperty]
        bool warningOrangeEnabled;

        [ObservableProperty]
        bool warningOrangeCompareUp;

        [ObservableProperty]
        string warningOrangeText;

        [ObservableProperty]
        bool warningRedEnabled;

        [ObservableProperty]
        bool warningRedCompareUp;

        [ObservableProperty]
        string warningRedText;

        [ObservableProperty]
        bool showPeakValue;

        [ObservableProperty]
        int progress;

        [ObservableProperty]
        bool inProgress;

        [ObservableProperty]
        bool enabled;

        [ObservableProperty]
        bool compareUp;

        [ObservableProperty]
        string text;
    }
}
