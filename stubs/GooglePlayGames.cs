// Stand-in for the Google Play Games sign-in service (not rebuilt): activation and configuration
// only print; the sign-in itself is the engine stand-in's Social.localUser.
using UnityEngine;

namespace GooglePlayGames {
	public class PlayGamesPlatform {
		public static void Activate() {
			Debug.Log("[play games] activate");
		}

		public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration config) {
			Debug.Log("[play games] initialize");
		}
	}
}

namespace GooglePlayGames.BasicApi {
	public class PlayGamesClientConfiguration {
		public class Builder {
			public PlayGamesClientConfiguration Build() {
				return new PlayGamesClientConfiguration();
			}
		}
	}
}
