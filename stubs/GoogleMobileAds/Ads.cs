// Stand-in for the Google Mobile Ads plugin: no ad network is reached. Loading an interstitial serves a
// blank one at once, and showing it prints a line.
using System;

namespace GoogleMobileAds.Api
{
	public class AdSize
	{
		public int Width, Height;
		public AdSize(int width, int height) { Width = width; Height = height; }
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message;
	}

	public class InterstitialAd
	{
		readonly string _adUnitId;
		bool _loaded;

		public InterstitialAd(string adUnitId) { _adUnitId = adUnitId; }
		public void LoadAd(AdRequest request) { _loaded = true; }
		public bool IsLoaded() { return _loaded; }

		public void Show()
		{
			if (!_loaded) return;
			_loaded = false;
			Console.WriteLine("interstitial shown: " + _adUnitId);
		}

		public void Destroy() { _loaded = false; }
	}
}
