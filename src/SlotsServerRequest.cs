/*
 * Sends requests and hands the results out through events. A form POST goes to serverUrl and its
 * JSON reply goes to OnComplexServerResponse; image downloads are passed on with the caller's
 * index. Each request runs in requestCoroutine, and with no subscriber a result is dropped.
 */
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

		StartCoroutine (requestCoroutine (new WWW (serverUrl, form), (WWW www) => {
			if (OnComplexServerResponse != null) {
				// Only the top-level list of the parsed reply is passed on.
				OnComplexServerResponse (new JSONObject (www.text).list);
			}
		}));
	}

	public void fetchTexture(string url, int index){
		StartCoroutine (requestCoroutine (new WWW (url), (WWW www) => {
			if (OnServerTextureResponse != null) {
				// The 2×2 size is only a start; LoadImage resizes the texture to the image.
				Texture2D texture = new Texture2D (2, 2);
				texture.LoadImage (www.bytes);
				OnServerTextureResponse (texture, index);
			}
		}));
	}

	// waits for the request, then hands its response on, or its error to OnServerError
	IEnumerator requestCoroutine(WWW www, Action<WWW> onResponse){
		yield return www;

		if (www.error == null) {
			onResponse (www);
		} else if (OnServerError != null) {
			OnServerError (www.error);
		}
	}
}
