/*
 * A singleton over Unity's Social API. Signing in raises AuthenticationSuccessEvent only on
 * success and only with a subscriber. The leaderboard call reports the credits, truncated to a
 * whole number, then opens the leaderboard UI without waiting for the report's result.
 */
using System;
using UnityEngine;

namespace playgames {

	public class GameManager {

		private const string LEADERBOARD_ID = "leaderboard_s7b_credits";

		private static GameManager instance;

		public static GameManager Instance {
			get {
				if (instance == null) {
					instance = new GameManager ();
				}
				return instance;
			}
		}

		public event Action AuthenticationSuccessEvent;

		public bool Authenticated {
			get {
				return Social.localUser.authenticated;
			}
		}

		public void Authenticate(){
			Social.localUser.Authenticate ((bool success) => {
				if (success && AuthenticationSuccessEvent != null) {
					AuthenticationSuccessEvent ();
				}
			});
		}

		public void PostAndShowLeaderboard(){
			Social.ReportScore ((long)SlotsPreferences.Instance.Credits, LEADERBOARD_ID, (bool success) => {});
			Social.ShowLeaderboardUI ();
		}
	}
}
