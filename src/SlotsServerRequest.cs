using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlotsServerRequest : MonoBehaviour {

	// the address of the apps request, set in the scene
	[SerializeField]
	private string serverUrl;

	public event Action<Texture2D, int> OnServerTextureResponse;
	public event Action<ICollection> OnComplexServerResponse;
	public event Action<string> OnServerError;

	public void sendAllAppsRequest(Dictionary<string, string> parameters){
		WWWForm form = new WWWForm ();

		foreach (KeyValuePair<string, string> parameter in parameters) {
			form.AddField (parameter.Key, parameter.Value);
		}

		StartCoroutine (allAppsCoroutine (new WWW (serverUrl, form)));
	}

	public void fetchTexture(string url, int index){
		StartCoroutine (textureCoroutine (new WWW (url), index));
	}

	IEnumerator allAppsCoroutine(WWW www){
		yield return www;

		if (www.error != null) {
			serverError (www.error);
		} else if (OnComplexServerResponse != null) {
			OnComplexServerResponse (new JSONObject (www.text).list);
		}
	}

	IEnumerator textureCoroutine(WWW www, int index){
		yield return www;

		if (www.error != null) {
			serverError (www.error);
		} else if (OnServerTextureResponse != null) {
			Texture2D texture = new Texture2D (2, 2);
			texture.LoadImage (www.bytes);
			OnServerTextureResponse (texture, index);
		}
	}

	private void serverError(string message){
		if (OnServerError != null) {
			OnServerError (message);
		}
	}
}
