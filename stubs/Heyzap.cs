// Stand-in for the Heyzap ads service (not rebuilt): Fetch makes one rewarded ad available, Show
// plays it (it reports "incentivized_result_complete" to the listener on the next frame) and uses
// it up; interstitials only print.
using UnityEngine;

namespace Heyzap {
	public class HeyzapAds {
		public const int FLAG_NO_OPTIONS = 0;

		public static void Start(string publisherId, int options) {
			Debug.Log("[ads] start");
		}

		/// <summary>No ad is on screen to close, so the back key is not used up.</summary>
		public static bool OnBackPressed() {
			return false;
		}
	}

	public class HZIncentivizedAd : MonoBehaviour {
		public delegate void AdDisplayListener(string adState, string adTag);

		private static AdDisplayListener listener;
		private static bool available;

		public static void SetDisplayListener(AdDisplayListener displayListener) {
			listener = displayListener;
		}

		public static void Fetch() {
			available = true;
			Debug.Log("[ads] rewarded ad fetched");
		}

		public static bool IsAvailable() {
			return available;
		}

		public static void Show() {
			if (available) {
				available = false;
				Debug.Log("[ads] rewarded ad shown");
				DontDestroyOnLoad(new GameObject("rewarded ad").AddComponent<HZIncentivizedAd>());
			}
		}

		void Start() {
			listener?.Invoke("incentivized_result_complete", "");
			Destroy(gameObject);
		}
	}

	public class HZInterstitialAd {
		public static void Show() {
			Debug.Log("[ads] interstitial shown");
		}
	}
}
