using System.Linq;
using Invent;
using Xamarin.CommunityToolkit.Initializer;
using Xamarin.Forms;

namespace dash_v3
{
    public class App : Application
    {
        public static InventApp Invent { get; private set; }

        /// <summary>
        /// The page on top: the last modal page, else the main page.
        /// </summary>
        public static Page CurrentPage => Current?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? Current?.MainPage;

        public App()
        {
            new XCTInitCaller().CallInit();
            Invent = new InventApp();
            MainPage = new Pages.MainPage();
        }

        protected override void OnSleep()
        {
            Invent.OnSleep();
        }
    }
}
