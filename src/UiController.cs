/*
 * Drives the machine screen: it counts presses, charges a spin and hands each reel the stop it
 * should land on, then pays the line once every reel has reported. Each frame it redraws the
 * credit and bet texts and turns one mouse release into at most one action: closing the apps
 * dialog on Escape, closing a closable message, or a hit on a button collider. The `line` array
 * and the `reported` counter are shared by spin and onRotationFinished, and together they mark a
 * spin as under way. Credits live in SlotsPreferences.Instance, which the bonus also updates.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;

public class UiController : MonoBehaviour, Wheel.OnRotationFinishedListener {

	[SerializeField]
	private Wheel[] reels;
	[SerializeField]
	private GameObject spinButton;
	[SerializeField]
	private GameObject betButton;
	[SerializeField]
	private GameObject appsButton;
	[SerializeField]
	private TextMesh creditsText;
	[SerializeField]
	private TextMesh betText;
	[SerializeField]
	private MessageDialog messageDialog;
	[SerializeField]
	private GameObject appsDialog;
	[SerializeField]
	private float creditBonus = 50f;

	// true while the apps dialog is over the machine
	public bool dialogShown;

	/// <summary>
	/// The checker is built once in Awake, and its table is sized to the number of reels.
	/// </summary>
	private ResultChecker resultChecker;
	/// <summary>
	/// The bet index runs 0, 1 or 2, and a spin costs one more than it, so "BET 1" costs 1 credit.
	/// </summary>
	private int betAmount;
	/// <summary>
	/// Counts the spins that are paid for and is passed to getWinResult, which decides which spins
	/// get a set line.
	/// </summary>
	private int spins;
	/// <summary>
	/// Starts empty, so that with `reported` at 0 no spin counts as under way before the first one.
	/// </summary>
	private string[] line = new string[0];
	private int reported;
	/// <summary>
	/// While true, the next release anywhere only closes the message and is used up by that.
	/// </summary>
	private bool messageClosable;

	void Awake(){
		resultChecker = new ResultChecker ();
		resultChecker.loadTable (reels.Length);

		foreach (Wheel reel in reels) {
			// Each reel reports back to this controller, so reports arrive through
			// onRotationFinished.
			reel.RotationFinishedListener = this;
		}
	}

	void Update(){
		// Groups thousands and shows at most one decimal, with a fixed culture so the text does
		// not depend on the device locale.
		creditsText.text = string.Format (CultureInfo.InvariantCulture, "{0:#,0.#}", SlotsPreferences.Instance.Credits);
		betText.text = "BET " + (betAmount + 1);

		// While the dialog is up, no tap reaches the machine, and only Escape closes the dialog.
		if (dialogShown) {
			if (Input.GetKeyDown (KeyCode.Escape)) {
				dialogShown = false;
				appsDialog.SetActive (false);
			}
			return;
		}

		if (!Input.GetMouseButtonUp (0)) {
			return;
		}

		if (messageClosable) {
			hideMessage ();
			return;
		}

		Vector3 worldPos = Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 0));
		Collider2D col2D = Physics2D.OverlapPoint (new Vector2 (worldPos.x, worldPos.y));

		if (col2D == null) {
			return;
		}

		// A spin is under way from spin() until the last reel reports, because `reported` only
		// reaches `line.Length` then.
		bool spinning = reported < line.Length;

		if (col2D.gameObject == spinButton && !spinning) {
			spin ();
		} else if (col2D.gameObject == betButton && !spinning) {
			// Cycles the index 0, 1, 2, 0. The bet cannot change mid-spin, so the payout uses the
			// bet that was charged.
			betAmount = (betAmount + 1) % 3;
		} else if (col2D.gameObject == appsButton) {
			dialogShown = true;
			appsDialog.SetActive (true);
		}
	}

	private void spin(){
		float cost = betAmount + 1;

		// A refused spin charges nothing and does not count toward `spins`.
		if (SlotsPreferences.Instance.Credits < cost) {
			showMessage ("NOT ENOUGH CREDITS", "Collect the bonus or watch an ad in Apps", MessageDialog.MessageType.FALSE, true);
			return;
		}

		SlotsPreferences.Instance.Credits -= cost;
		spins++;

		ArrayList centerNumbers;
		resultChecker.getWinResult (spins, out centerNumbers);

		// The line and its counter are reset before any reel starts, so each report goes into the
		// new line.
		line = new string[reels.Length];
		reported = 0;

		for (int i = 0; i < reels.Length; i++) {
			// A null result leaves each reel free to stop where it lands. Otherwise reel i is sent
			// to centerNumbers[i].
			reels[i].ResultIndex = centerNumbers == null ? Wheel.EMPTY_INDEX : (int)centerNumbers[i];
			reels[i].doSpin ();
		}
	}

	// the reels report as they stop, left to right
	public void onRotationFinished(string item){
		line[reported++] = item;

		if (reported == line.Length) {
			// The pay is worked out on a single line, with the bet index in use now.
			float win = resultChecker.processResult (new string[][] { line }, betAmount);
			SlotsPreferences.Instance.Credits += win;
			// Logs the line as "a b c wins N". The tests read their results from this line.
			Debug.Log (string.Join (" ", line) + " wins " + win);
		}
	}

	public void showMessage(string title, string message, MessageDialog.MessageType type, bool closable){
		messageDialog.show (title, message, type);
		messageClosable = closable;
	}

	public void hideMessage(){
		messageDialog.gameObject.SetActive (false);
		messageClosable = false;
	}

	// the bonus, once RechargePeriod has passed since it was last collected
	public float GiveCreditBonus(){
		// Milliseconds counted from the DateTime epoch, in the same unit as LastTime and
		// RechargePeriod.
		long now = System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerMillisecond;

		// If the bonus is asked for too early, it returns 0 and changes neither the credits nor
		// the timestamp.
		if (now - SlotsPreferences.Instance.LastTime < SlotsPreferences.Instance.RechargePeriod) {
			return 0;
		}

		SlotsPreferences.Instance.Credits += creditBonus;
		SlotsPreferences.Instance.LastTime = now;
		return creditBonus;
	}
}
