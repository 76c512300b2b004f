/*
 * Loads a font from the app's Android assets as a SkiaSharp typeface.
 */
using System;
using System.IO;
using Android.App;
using dash_v3.Helpers;
using SkiaSharp;

namespace dash_v3.Droid
{
	public class SkiaHelperDroid : ISkiaHelper
	{

		public SKTypeface GetSkiaTypefaceFromAssetFont(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				throw new ArgumentException("'fileName' cannot be null or empty.", nameof(fileName));
			}

			SKTypeface typeface;
			using (Stream assetStream = Application.Context.Assets.Open(fileName))
			{
				var memoryStream = new MemoryStream();
				assetStream.CopyTo(memoryStream);
				memoryStream.Flush();
				// Rewinding to the start lets SkiaSharp read the copied font from its first byte;
				// the copy outlives the disposed asset stream.
				memoryStream.Position = 0;

				typeface = SKTypeface.FromStream(memoryStream);
			}

			return typeface;
		}
	}
}
