/*
 * Wraps the Xamarin Community Toolkit's XCT.Init call in an instance method that callers can
 * invoke to run that initialization.
 */
using Xamarin.CommunityToolkit;
using Xamarin.CommunityToolkit.Helpers;

namespace Xamarin.CommunityToolkit.Initializer
{
    internal sealed class XCTInitCaller
    {
        public void CallInit()
        {
            XCT.Init();
        }
    }
}
