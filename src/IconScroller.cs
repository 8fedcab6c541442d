using UnityEngine;
using dialogrequest;

public class IconScroller : MonoBehaviour {

	private const float DRAG_DISTANCE = 1f;
	private const float SWIPE_DISTANCE = 5f;

	// the icon sets
	public GameObject[] levelObjects;

	private float startX;

	// set once the first set shows; from then on it takes swipes
	public bool Initialized { get; set; }

	// true while a horizontal drag is under way
	public bool IsScrolling { get; private set; }

	// the set on show
	public int LastSelectedObjectIndex { get; set; }

	void Update(){
		if (!Initialized) {
			return;
		}

		float x = Input.mousePosition.x;

		if (Input.GetMouseButtonDown (0)) {
			startX = x;
		} else if (Input.GetMouseButton (0)) {
			if (System.Math.Abs (x - startX) > DRAG_DISTANCE) {
				IsScrolling = true;
			}
		} else if (Input.GetMouseButtonUp (0) && IsScrolling && System.Math.Abs (x - startX) > SWIPE_DISTANCE) {
			if (x < startX) {
				scrollTo (LastSelectedObjectIndex + 1, "outLeft", "inRight");
			} else {
				scrollTo (LastSelectedObjectIndex - 1, "outRight", "inLeft");
			}
		}
	}

	// after every Update of the frame, so that the dialog ignores the release that ends a swipe
	void LateUpdate(){
		if (!Input.GetMouseButton (0)) {
			IsScrolling = false;
		}
	}

	private void scrollTo(int index, string outTrigger, string inTrigger){
		if (index < 0 || index >= levelObjects.Length) {
			return;
		}

		levelObjects[LastSelectedObjectIndex].GetComponent<Animator> ().SetTrigger (outTrigger);
		levelObjects[index].SetActive (true);
		levelObjects[index].GetComponent<Animator> ().SetTrigger (inTrigger);

		LastSelectedObjectIndex = index;
		GetComponent<AppsDialogRequest> ().CurrentIconSet = (short)index;
	}
}
