/*
 * Builds the app-wide objects once. Version tracking is recorded first, then the info and flag
 * stores and the ECU manager are created, and finally an update check is started without waiting
 * for it. OnSleep saves pending main page changes and the ECU log.
 */
using Invent.Info;
using System.Diagnostics;
using Xamarin.Forms;


namespace Invent
{
    public class InventApp
    {
        public readonly InfoValues InfoValues;
        public readonly FlagValues FlagValues;
        public readonly dash_v3.EcuManager EcuManager;

        public InventApp()
        {
            Xamarin.Essentials.VersionTracking.Track();

            InfoValues = new InfoValues();
            FlagValues = new FlagValues();
            
            EcuManager = new dash_v3.EcuManager();

            Updater.UpdateApp();
        }

        public void OnSleep()
        {
            (Application.Current.MainPage as dash_v3.Pages.MainPage)?.SaveChanges();
            EcuManager.SaveLogFile();

            Debug.WriteLine("Application slept.");
        }
    }
}
