/*
 * Stores images on disk, one file per URL, named by the escaped URL inside the persistent data
 * folder; GetFromCache gives null for a URL never saved.
 */
using System;
using System.IO;
using UnityEngine;

public class TextureCache {

	public Texture2D GetFromCache(string url){
		string path = pathOf (url);

		if (!File.Exists (path)) {
			return null;
		}

		Texture2D texture = new Texture2D (2, 2);
		texture.LoadImage (File.ReadAllBytes (path));
		return texture;
	}

	public void saveExternalData(string url, byte[] bytes){
		File.WriteAllBytes (pathOf (url), bytes);
	}

	private string pathOf(string url){
		return Path.Combine (Application.persistentDataPath, Uri.EscapeDataString (url));
	}
}
