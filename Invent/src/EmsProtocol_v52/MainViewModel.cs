/*
 * Holds bindable main-screen state: app name, connection status, ECU connected and Jetronic flags,
 * ECU info, log time and whether a log is recording, each as a generated notifying property.
 */
using Plugin.BluetoothClassic.Abstractions;
using CommunityToolkit.Mvvm.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EmsProtocol_v52
{
    public partial class MainViewModel : ObservableObject
    {
        [ObservableProperty]
        string appName;

        [ObservableProperty]
        string connectionStatus;

        [ObservableProperty]
        bool ecuIsConnected;

        [ObservableProperty]
        bool ecuIsJetronic;

        [ObservableProperty]
        string ecuInfoText;

        [ObservableProperty]
        string logTimeText;

        [ObservableProperty]
        bool logIsRecorded;
    }
}
