/*
 * Stores a package string and hands it to the shared SlotsPreferences instance when showApp runs.
 */
using UnityEngine;

public class IconExtras : MonoBehaviour {

	private string package;

	public string Package{
		get{
			return package;
		}

		set{
			package = value;
		}
	}

	public void showApp(){
		SlotsPreferences.Instance.callShowApp(this.package);
	}
}
