/*
 * Runs a dialog that shows server-fetched apps as pages of six icons, plus HUD buttons for a
 * credit bonus, a leaderboard and rewarded ads. Awake subscribes to the request events and asks
 * for the app list. onAppsResponse builds one page per six apps and loads each icon from the
 * texture cache or the server, and textureResponseAction places each texture in its slot. Update
 * pairs each press with its release: the press swaps in a pressed sprite or shrinks an icon,
 * recorded in HUDElements, and the release restores it before acting. Coroutines count up credits
 * and count down to the next bonus, and a server error shows a message that is retried in
 * OnEnable.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;

using UnityEngine;

namespace dialogrequest {

	/// <summary>
	/// Inspector-set HUD renderers, texts and state sprites, plus what is currently shown pressed.
	/// </summary>
	[System.Serializable]
	class HUDElements{

		public SpriteRenderer leaderBoardButton;
		public SpriteRenderer moreCreditsButton;
		public SpriteRenderer collectBonus;
		public SpriteRenderer leftArrow;
		public SpriteRenderer rightArrow;

		public TextMesh creditsText;
		public TextMesh bonusText;

		public Sprite[] leaderBoardStates;
		public Sprite[] moreCredtisStates;
		public Sprite[] collectBonusStates;
		public Sprite[] leftArrowStates;
		public Sprite[] rightArrowStates;

		/// <summary>
		/// lastRenderers and lastSprites are parallel lists of each pressed button and the sprite
		/// to restore; gameObjects holds pressed icons.
		/// </summary>
		public ArrayList lastRenderers;
		public ArrayList lastSprites;
		public ArrayList gameObjects;


		public HUDElements(){
			lastSprites = new ArrayList();
			lastRenderers = new ArrayList();
			gameObjects = new ArrayList();
		}

		//used only for buttons with different on/off states
		public void AddUiElements(SpriteRenderer renderer, Sprite[] sprites){
			// sprites[1] is the pressed look and sprites[0] is restored on release, so every
			// states array needs at least two entries.
			renderer.sprite = sprites[1];
			lastRenderers.Add(renderer);
			lastSprites.Add(sprites[0]);
		}

		public void AddGameObject(GameObject gameObject){
			gameObjects.Add(gameObject);
		}
	}

	public class AppsDialogRequest : MonoBehaviour {

		[SerializeField]
		private HUDElements hudElements;
		[SerializeField]
		private IconScroller iconScroller;
		[SerializeField]
		private SlotsServerRequest request;
		[SerializeField]
		private GameObject iconObject;
		[SerializeField]
		private UiController uiController;
		[SerializeField]
		private GameObject iconContainer;

		private List<KeyValuePair<string,string>> appsList;
		private Dictionary<int, GameObject> iconObjects;
		/// <summary>
		/// Index of the visible page; assigning through CurrentIconSet keeps the arrows in step.
		/// </summary>
		private short currentIconSet;
		private ArrayList iconSetsList;
		/// <summary>
		/// Counts textures received for the first page, to decide when to reveal it.
		/// </summary>
		private short listCount;
		private TextureCache cache;

		private float mWinning;
		private float initialCredits;
		private bool hasError;

		public short CurrentIconSet{
			get {
				return currentIconSet;
			}
			set {
				currentIconSet = value;

				// The left arrow hides on the first page and the right arrow on the last.
				if(currentIconSet <= 0){
					this.hudElements.leftArrow.gameObject.SetActive(false);
				}else{
					this.hudElements.leftArrow.gameObject.SetActive(true);
				}

				if(currentIconSet < iconSetsList.Count - 1){
					this.hudElements.rightArrow.gameObject.SetActive(true);
				}else{
					this.hudElements.rightArrow.gameObject.SetActive(false);
				}
			}
		}

		void Awake(){
			this.iconObjects = new Dictionary<int, GameObject>();
			request.OnServerTextureResponse += textureResponseAction;
			request.OnComplexServerResponse += this.onAppsResponse;
			request.OnServerError += this.OnServerError;

			cache = new TextureCache ();

			iconSetsList = new ArrayList ();

			// The reply arrives through onAppsResponse, or through OnServerError on failure.
			request.sendAllAppsRequest (new Dictionary<string, string> ());

		}


		private void OnServerError(string message){
			this.hasError = true;

			if(this.gameObject.activeInHierarchy){
				this.uiController.showMessage (String.Empty, String.Empty, MessageDialog.MessageType.FALSE, false);
			}

		}

		void OnEnable(){
			
			// Replays the slide-in of the page that was visible when the dialog was last open.
			if(iconSetsList.Count >0){
				GameObject set = (GameObject)iconSetsList[currentIconSet];
				Animator animator = set.GetComponent<Animator>();
				animator.SetTrigger("inRight");
			}

			//update the credit and bonus texts
			initialCredits = SlotsPreferences.Instance.Credits;

			this.UpdateCreditText();

			// After a failed load, the message is shown again and the list is requested again.
			if (hasError) {
				this.uiController.showMessage (String.Empty, String.Empty, MessageDialog.MessageType.FALSE, false);
				this.request.sendAllAppsRequest (new Dictionary<string, string> ());
			}

			StartCoroutine ("freeCoinsTimerCoroutine");
		}

		void OnDisable() {

			if (hasError) {
				this.uiController.hideMessage ();
			}

		}

		public void UpdateCreditText(){
            this.hudElements.creditsText.text = string.Format(CultureInfo.InvariantCulture, "{0:#,0.#}", SlotsPreferences.Instance.Credits);
		}

		IEnumerator ScoreCoroutine(){
			yield return new WaitForSeconds (0.9f);

			float noCalls = 5.0f;
			// Counts up in about five steps while the remainder stays above 0.1, then shows the
			// real credits; 1000 gives steps of 200, showing +200 to +800 first, and amounts under
			// 5 step by 1.
			int decreaseAmount =(int) (System.Math.Abs (mWinning) / noCalls);

			if (decreaseAmount < 1) {
				decreaseAmount = 1;
			}

			while ((this.mWinning -= decreaseAmount) > 0.1f) {
				this.initialCredits += decreaseAmount;
				this.hudElements.creditsText.text = string.Format(CultureInfo.InvariantCulture, "{0:#,0.#}", this.initialCredits);
				yield return new WaitForSeconds(0.08f);		
			}

            this.hudElements.creditsText.text = string.Format(CultureInfo.InvariantCulture, "{0:#,0.#}", SlotsPreferences.Instance.Credits);
			this.initialCredits = SlotsPreferences.Instance.Credits;

		}

		public void StartWinningsCounter(float amount){

			this.initialCredits = SlotsPreferences.Instance.Credits;
			this.mWinning = amount;

			// Amounts of zero or less leave the text unchanged.
			if (mWinning > 0) {
				StartCoroutine ("ScoreCoroutine");
			}
		}

		void Update(){

			// Acts only on press and release frames; the touched collider is found by a 2D point
			// test at the pointer's world position.
			if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0)) {
				bool mouseDown = Input.GetMouseButtonDown(0);
                
				Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
                Vector2 touchPos = new Vector2(worldPos.x, worldPos.y);
                Collider2D Col2D = Physics2D.OverlapPoint(touchPos);
				GameObject lastTouchedObj = null;


				// A release first undoes the pressed look; lastTouchedObj ends as the last
				// restored button, or as the icon if the release lands on it.
				if (!mouseDown && hudElements.lastRenderers.Count > 0 && hudElements.lastSprites.Count > 0) {

					for (int i = 0; i < hudElements.lastRenderers.Count; i++) {
						((SpriteRenderer)hudElements.lastRenderers [i]).sprite = (Sprite)hudElements.lastSprites [i];
						lastTouchedObj = ((SpriteRenderer)hudElements.lastRenderers [i]).gameObject;
					}
					hudElements.lastRenderers.Clear ();
					hudElements.lastSprites.Clear ();

				} else if (!mouseDown && hudElements.gameObjects.Count > 0) {

					foreach (GameObject go in hudElements.gameObjects) {
						go.transform.localScale = new Vector3 (4.4f, 4.4f, 1.0f);

						//if mouse up is on the same object - start game
						if (Col2D != null && go == Col2D.gameObject)
							lastTouchedObj = Col2D.gameObject;
					}

					hudElements.gameObjects.Clear ();

				}


				if (Col2D != null) {
					if(Col2D.gameObject == hudElements.collectBonus.gameObject){

						if (mouseDown) {
							hudElements.AddUiElements (hudElements.collectBonus, hudElements.collectBonusStates);
						} else {
							// The bonus, leaderboard and ads buttons act on any release over them,
							// without checking where the press began.
							mWinning = uiController.GiveCreditBonus();

							if (mWinning > 0) {
								StartCoroutine ("ScoreCoroutine");
							}
						}

					}else if(Col2D.gameObject == hudElements.leaderBoardButton.gameObject){

						if (mouseDown) {
							hudElements.AddUiElements (hudElements.leaderBoardButton, hudElements.leaderBoardStates);
						} else {
							// When not signed in, showing the leaderboard waits on the
							// authentication success event, and the sign-in flag is saved right
							// after authentication is requested.
							if(!playgames.GameManager.Instance.Authenticated){
								playgames.GameManager.Instance.AuthenticationSuccessEvent += playgames.GameManager.Instance.PostAndShowLeaderboard;
								playgames.GameManager.Instance.Authenticate();
								SlotsPreferences.Instance.HasLogInGplus = true;
							}else{
								playgames.GameManager.Instance.PostAndShowLeaderboard();
							}
						}

					}else if(Col2D.gameObject == hudElements.moreCreditsButton.gameObject){

						if (mouseDown) {
							hudElements.AddUiElements(hudElements.moreCreditsButton, hudElements.moreCredtisStates);
						} else {
							UnityAdsExample.Instance.ShowRewardedAd();
						}

					}else if(Col2D.gameObject == hudElements.leftArrow.gameObject && !iconScroller.IsScrolling){

						if (mouseDown) {
							hudElements.AddUiElements(hudElements.leftArrow, hudElements.leftArrowStates);
						} else if(lastTouchedObj == Col2D.gameObject){

							// Arrows act only when pressed and released on the same arrow and the
							// scroller is idle; the current page slides out, the neighbour is
							// activated and slides in from the other side, and the scroller gets
							// the new index.
							if(currentIconSet > 0){

								Animator currentSet = ((GameObject)iconSetsList[currentIconSet]).GetComponent<Animator>();
								currentSet.SetTrigger("outRight");

								GameObject nextSetGameObj = (GameObject)iconSetsList[currentIconSet - 1]; 
								nextSetGameObj.SetActive(true);
								Animator nextSet = nextSetGameObj.GetComponent<Animator>();

								// Decrementing through the property refreshes arrow visibility.
								CurrentIconSet --;

								nextSet.SetTrigger("inLeft");

								iconScroller.LastSelectedObjectIndex = currentIconSet;
							}

						}

					}else if(Col2D.gameObject == hudElements.rightArrow.gameObject && !iconScroller.IsScrolling){

						if (mouseDown) {
							hudElements.AddUiElements(hudElements.rightArrow, hudElements.rightArrowStates);
						} else if(lastTouchedObj == Col2D.gameObject){

							if(currentIconSet < iconSetsList.Count - 1){

								Animator currentSet = ((GameObject)iconSetsList[currentIconSet]).GetComponent<Animator>();
								currentSet.SetTrigger("outLeft");

								GameObject nextSetGameObj = (GameObject)iconSetsList[currentIconSet + 1]; 
								nextSetGameObj.SetActive(true);
								Animator nextSet = nextSetGameObj.GetComponent<Animator>();

								nextSet.SetTrigger("inRight");
								CurrentIconSet ++;

								iconScroller.LastSelectedObjectIndex = currentIconSet;
							}

						}

					}else if(Col2D.gameObject.name == "Icon" && !iconScroller.IsScrolling){
						
						if (mouseDown) {

							// Pressed icons shrink to 4.0 and return to 4.4 on release.
							Col2D.gameObject.transform.localScale = new Vector3(4.0f,4.0f, 1.0f);
							hudElements.AddGameObject(Col2D.gameObject);

						} else {

							if (lastTouchedObj == Col2D.gameObject) {
								IconExtras iconExtras = Col2D.gameObject.GetComponent<IconExtras> ();

								// Only the one package id written here closes the dialog instead
								// of opening an app.
								if (iconExtras.Package != "com.gamma.s7b") {
									iconExtras.showApp ();
								} else {
									this.uiController.dialogShown = false;
									this.gameObject.SetActive(false);
								}
							}

						}
					}
				}

			}

		}

		IEnumerator freeCoinsTimerCoroutine(){
			while (true) {
				// Milliseconds until the bonus, clamped at zero; 125000 shows "BONUS 02:05", and
				// minutes wrap at 60, so hours are not shown.
				long rechargeTime = SlotsPreferences.Instance.RechargePeriod - ((System.DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond) - SlotsPreferences.Instance.LastTime);

				if (rechargeTime < 0)
					rechargeTime = 0;

				int seconds = (int)((rechargeTime / 1000) % 60);
				int minutes = (int)((rechargeTime / (60000) % 60));

				if(rechargeTime == 0){
					this.hudElements.bonusText.text = "BONUS READY";
				}else{
					this.hudElements.bonusText.text = "BONUS " + (minutes >= 10 ? (minutes+"") : ("0"+minutes)) + ":"
					+ (seconds >= 10 ? (seconds+"") : ("0"+seconds));
				}

				yield return new WaitForSeconds (1.0f);

			}
		}

		private void textureResponseAction(Texture2D texture, int index){
			textureResponseAction (texture, index, true);
		}

        /**
         * Server response
         * */
        private void textureResponseAction(Texture2D texture, int index, bool writeToDisk){

			// Icon i goes to page i / 6, child i % 6; icon 8 is slot 2 of page 1.
			GameObject iconSet = (GameObject)iconSetsList[index/6];

			if (index / 6 == 0) {
				this.listCount++;
			}

			// Reveals the first page after six first-page icons, or after appsList.Count - 1 for
			// short lists; currentIconSet is set directly, so the arrows are not refreshed here.
			if (listCount >= 6 || listCount >= appsList.Count -1) {

				iconSet.SetActive (true);
				Animator animatorSlide = iconSet.GetComponent<Animator>();
				animatorSlide.SetTrigger("inRight");

				this.iconScroller.Initialized = true;

				this.currentIconSet = 0;
				this.listCount = 0;
			}

			GameObject iconObj = iconSet.transform.GetChild(index%6).gameObject;

			iconObj.name = "Icon";

			IconExtras iconExtras = iconObj.AddComponent<IconExtras>();
			// appsList must already hold this index; onAppsResponse adds each entry before loading
			// its texture.
			iconExtras.Package = appsList[index].Key;

			SpriteRenderer sRenderer = iconObj.GetComponent<SpriteRenderer>();

			sRenderer.sprite = Sprite.Create(texture, new Rect(0f,0f,texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);

			iconObj.SetActive (true);

			// Server textures are saved under their image URL; cache hits pass false so they are
			// not written again.
			if (writeToDisk) {
				cache.saveExternalData (appsList [index].Value, texture.EncodeToPNG ());
			}
		}

		private void onAppsResponse(System.Collections.ICollection result){

			this.hasError = false;
			this.uiController.hideMessage ();

			// Unsubscribes so that only the first app list is handled.
			this.request.OnComplexServerResponse -= this.onAppsResponse;

			List<JSONObject> objects = (List<JSONObject>) result;

			// One page per six apps, rounded up, so 13 apps give 3 pages.
			if (objects.Count % 6 == 0) {
				iconScroller.levelObjects = new GameObject[objects.Count / 6];
			} else {
				iconScroller.levelObjects = new GameObject[objects.Count / 6 + 1];
			}

			int noSets =0;

			for (int i = 0; i < objects.Count; i+=6) {
				if (i % 6 == 0) {
					// Each page is placed at a fixed spot slightly in front of the dialog and
					// recorded for both the scroller and the arrows.
					GameObject set = (GameObject)Instantiate (iconContainer, new Vector3 (52, 3.5f, this.gameObject.transform.position.z - 0.1f), Quaternion.identity);
					set.SetActive(true);
	                iconScroller.levelObjects[noSets++] = set;
					set.transform.parent = this.transform;

					this.iconSetsList.Add (set);
				}
			}

			appsList = new List<KeyValuePair<string,string>> ();

			for (int i = 0; i < objects.Count; i++) {
				Dictionary<string,string> app = objects [i].ToDictionary ();

				string key = string.Empty;
				string val = string.Empty;

				// A missing key leaves the string null.
				app.TryGetValue ("appid", out key);

				app.TryGetValue ("imgurl", out val);

				KeyValuePair<string,string> pair = new KeyValuePair<string,string> (key, val);

				appsList.Add (pair);

				// The image URL is the cache key; hits render immediately, and misses request the
				// texture with the icon index so the reply lands in the right slot.
				Texture2D fromCache = cache.GetFromCache (val);

				if (fromCache != null) {
					textureResponseAction (fromCache, i, false);
				} else {
					request.fetchTexture (pair.Value, i);
				}
			}

			// Shows the right arrow directly, because the page index was reset without the
			// property.
			if (appsList.Count > 6) {
				this.hudElements.rightArrow.gameObject.SetActive (true);
			}

		}
}

}
