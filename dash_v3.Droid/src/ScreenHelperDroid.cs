/*
 * Toggles the fullscreen window flag on the activity Xamarin.Essentials reports as current.
 */
using System;
using dash_v3.Helpers;
using Xamarin.Essentials;

namespace dash_v3.Droid
{
	public class ScreenHelperDroid : IScreenHelper
	{

		public void SetActivityFullscreen(Boolean state)
		{
			if (state)
			{
				Platform.CurrentActivity.Window.SetFlags(Android.Views.WindowManagerFlags.Fullscreen, Android.Views.WindowManagerFlags.Fullscreen);
			}
			else
			{
				// Clears just the fullscreen bit; other window flags stay as set.
				Platform.CurrentActivity.Window.ClearFlags(Android.Views.WindowManagerFlags.Fullscreen);
			}
		}
	}
}
