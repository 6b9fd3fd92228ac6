// Stand-in for the Flurry analytics service (not rebuilt): prints each session and event.
using UnityEngine;

public class FlurryAgent {
	public static readonly FlurryAgent Instance = new FlurryAgent();

	public void onStartSession(string apiKey) {
		Debug.Log("[flurry] session start");
	}

	public void logEvent(string eventName) {
		Debug.Log("[flurry] " + eventName);
	}

	public void onEndSession() {
		Debug.Log("[flurry] session end");
	}
}
