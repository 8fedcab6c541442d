/*
 * Plays the rewarded video when it is ready. Only if it is watched to the end does it start the
 * dialog's winnings counter, then add the reward, 50 by default, to the stored credits.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using dialogrequest;

public class UnityAdsExample : MonoBehaviour {

	public static UnityAdsExample Instance;

	[SerializeField]
	private float reward = 50f;

	void Awake(){
		Instance = this;
	}

	public void ShowRewardedAd(){
		if (Advertisement.IsReady ("rewardedVideo")) {
			ShowOptions options = new ShowOptions ();
			options.resultCallback = HandleShowResult;
			Advertisement.Show ("rewardedVideo", options);
		}
	}

	private void HandleShowResult(ShowResult result){
		if (result == ShowResult.Finished) {
			// the counter starts from the credits before the reward
			GetComponent<AppsDialogRequest> ().StartWinningsCounter (reward);
			SlotsPreferences.Instance.Credits += reward;
		}
	}
}
