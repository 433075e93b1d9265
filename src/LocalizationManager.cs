/*
 * Loads a JSON string table from streaming assets into a dictionary and answers lookups. It
 * returns a fixed placeholder for a missing key, or for any key before loading.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Utils;

[System.Serializable]
public class LocalizationItem {
	public string key;
	public string value;
}

[System.Serializable]
public class LocalizationData {
	public LocalizationItem[] items;
}

public class LocalizationManager: Singleton<LocalizationManager> {
	private Dictionary<string, string> localizedText;
	private string missingTextString = "TEXT_NOT_FOUND";

	public void LoadLocalizedText (string fileName) {
		localizedText = new Dictionary<string, string>();

		string dataAsJson = string.Empty;
		string filePath = Application.streamingAssetsPath + "/" + fileName;

		WWW www = new WWW (filePath);
		// Spins until the request finishes, so the call blocks until the file is read.
		while (!www.isDone) {}

		dataAsJson = www.text;
		LocalizationData loadedData = JsonUtility.FromJson<LocalizationData> (dataAsJson);
		for (int i = 0; i < loadedData.items.Length; i++) {
			// Keys must be unique, because Dictionary.Add throws on a repeated key.
			localizedText.Add (loadedData.items [i].key, loadedData.items [i].value);
		}
	}
		
	public string GetLocalizedValue (string key) {
		string result = missingTextString;
		if (localizedText != null && localizedText.ContainsKey (key)) {
			result = localizedText [key];
		}

		return result;
	}
}
