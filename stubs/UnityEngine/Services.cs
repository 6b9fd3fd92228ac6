// Stand-in for the Unity engine's device services (not rebuilt): Social is a leaderboard that keeps
// the reported scores and signs in at once; AndroidJavaClass and AndroidJavaObject print each call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public interface ILocalUser {
		void Authenticate(Action<bool> callback);
	}

	public static class Social {
		private class LocalUser : ILocalUser {
			public void Authenticate(Action<bool> callback) {
				callback(true);
			}
		}

		public static ILocalUser localUser = new LocalUser();
		/// <summary>Host API: the scores reported so far, with their leaderboards.</summary>
		public static List<string> scores = new List<string>();

		public static void ReportScore(long score, string board, Action<bool> callback) {
			scores.Add(score + " on " + board);
			callback(true);
		}

		public static void ShowLeaderboardUI() {
			Debug.Log("[leaderboard] " + string.Join(", ", scores));
		}
	}

	public class AndroidJavaObject {
		private string className;

		public AndroidJavaObject(string className, params object[] args) {
			this.className = className;
		}

		private T Answer<T>(string what, object[] args) {
			Debug.Log("[android] " + className + "." + what + "(" + string.Join(", ", args.Select(a => a ?? "null")) + ")");
			object result = typeof(T) == typeof(string) ? className + "." + what
				: typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? new AndroidJavaObject(className + "." + what) : null;
			return (T)result;
		}

		public void Call(string methodName, params object[] args) {
			Answer<object>(methodName, args);
		}

		public T Call<T>(string methodName, params object[] args) {
			return Answer<T>(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args) {
			return Answer<T>(methodName, args);
		}

		public T GetStatic<T>(string fieldName) {
			return Answer<T>(fieldName, new object[0]);
		}

		public override string ToString() {
			return className;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) {
		}
	}
}
