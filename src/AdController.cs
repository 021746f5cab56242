using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Loads interstitial ads and shows them between games
/// </summary>
public class AdController : MonoBehaviour {
	private static AdController _instance;
	public static AdController instance {
		get {
			if (!_instance) {
				_instance = FindObjectOfType<AdController>();
			}
			return _instance;
		}
	}

	public string interstitialId;

	private InterstitialAd _interstitial;

	/// <summary>
	/// Loads the next interstitial
	/// </summary>
	public void requestInterstitial() {
		if (_interstitial != null) {
			_interstitial.Destroy();
		}
		_interstitial = new InterstitialAd(interstitialId);
		_interstitial.LoadAd(new AdRequest.Builder().Build());
	}

	/// <summary>
	/// Shows the loaded interstitial, if any, and requests the next one
	/// </summary>
	public void requestAndShowInterstitial() {
		if (_interstitial != null && _interstitial.IsLoaded()) {
			_interstitial.Show();
		}
		requestInterstitial();
	}
}
