/*
 * A singleton over PlayerPrefs that holds the credits (20 if unset), the last bonus time and the
 * recharge period as strings of milliseconds, and a 0/1 sign-in flag. It also opens a store page.
 */
using UnityEngine;

public class SlotsPreferences {

	private const float START_CREDITS = 20f;
	/// <summary>
	/// 15 × 60 × 1000 = 900000 ms, or fifteen minutes.
	/// </summary>
	private const long RECHARGE_PERIOD = 15 * 60 * 1000;

	private static SlotsPreferences instance;

	public static SlotsPreferences Instance {
		get {
			if (instance == null) {
				instance = new SlotsPreferences ();
			}
			return instance;
		}
	}

	public float Credits {
		get {
			return PlayerPrefs.GetFloat ("credits", START_CREDITS);
		}
		set {
			PlayerPrefs.SetFloat ("credits", value);
		}
	}

	// ms, when the bonus was last collected
	public long LastTime {
		get {
			// Longs go through strings because PlayerPrefs has no long accessor. A stored text
			// that isn't a number makes long.Parse throw.
			return long.Parse (PlayerPrefs.GetString ("lastTime", "0"));
		}
		set {
			PlayerPrefs.SetString ("lastTime", value.ToString ());
		}
	}

	// ms between two bonuses
	public long RechargePeriod {
		get {
			return long.Parse (PlayerPrefs.GetString ("rechargePeriod", RECHARGE_PERIOD.ToString ()));
		}
	}

	public bool HasLogInGplus {
		get {
			return PlayerPrefs.GetInt ("hasLogInGplus", 0) == 1;
		}
		set {
			PlayerPrefs.SetInt ("hasLogInGplus", value ? 1 : 0);
		}
	}

	public void callShowApp(string package){
		Application.OpenURL ("market://details?id=" + package);
	}
}
