/*
 * Holds one sheet of translations as a lowercase-keyed string dictionary parsed from JSON text
 * whose "sheet" member is an object. Entries whose value ends in an image extension get a holder
 * recording the file name; GetTexture hands out a clear 1x1 texture per key, and DownloadImages
 * later loads the file into that same holder texture, so references taken early show the image
 * once it arrives. Holders survive LoadDictionary, which replaces only the string dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Translator {
	private class ImageHolder {
		public string filename;
		public Texture2D texture;
	}

	public static readonly string[] IMAGE_EXTENSIONS = new string[] { ".jpg", ".jpeg", ".png", ".gif" };
	private Dictionary<string, ImageHolder> imageHolders = new Dictionary<string, ImageHolder>();

	public Dictionary<string, string> dictionary { get; private set; }
	public string language { get; private set; }

	private Translator() { }
	private Translator(string text) : this(text, "<unnamed>") { }
	public Translator(TextAsset textFile) : this (textFile.text, textFile.name) {}
	
	public Translator(string text, string name) {
		LoadDictionary(text, name);
	}

	/// <summary>
	/// Returns the whole table, not the sheet, and only when decoding succeeded and "sheet" is a
	/// table; an error is logged only for failed decoding.
	/// </summary>
	protected static Hashtable Parse(string text)
	{
		object result = JSON.JsonDecode(text);
		if(result == null || !JSON.LastDecodeSuccessful())
		{
			Debug.LogError(JSON.GetLastErrorIndex() + ": " + JSON.GetLastErrorSnippet());
		}
		else if(result is Hashtable)
		{
			Hashtable ht = (Hashtable) result;
			if(ht.Contains("sheet") && ht["sheet"] is Hashtable)
			{
				return ht;
			}
		}

		return null;
	}

	private Dictionary<string, string> MakeDictionary(Hashtable ht)
	{
		var dict = new Dictionary<string, string>();
		
		foreach(DictionaryEntry entry in ht)
		{
			// Keys are lowercased, so two keys differing only in case make Add throw.
			string key = entry.Key.ToString().ToLower();
			string val = entry.Value.ToString();
			dict.Add(key, val);
			
			if(IsImage(val))
			{
                // The file name is the text after the last '/', e.g. "img/title.png" gives
                // "title.png"; a value with no '/' is used whole.
                string filename = val.Substring(val.LastIndexOf("/") + 1);
				GetImageHolder(key).filename = filename;
			}
		}
		
		return dict;
	}

	private static bool IsImage(string val)
	{
		foreach(string ext in IMAGE_EXTENSIONS)
		{
			if(val.ToLower().EndsWith(ext.ToLower()))
			{
				return true;
			}
		}
		return false;
	}

	public Coroutine DownloadImages(string fileDir)
	{
		return Coroutines.Run(_DownloadImages(fileDir));
	}

	private IEnumerator _DownloadImages(string fileDir)
	{
		// A copy is walked, as GetTexture may add holders while a download is waited for.
		foreach(KeyValuePair<string, ImageHolder> entry in imageHolders.ToList()) {
			ImageHolder holder = entry.Value;
			if(holder.texture != null || string.IsNullOrEmpty(holder.filename)) {
				continue;
			}
			
			string url = string.Format("{0}{1}", fileDir, holder.filename);
			WWW www = new WWW(url);
			yield return www;
			if(string.IsNullOrEmpty(www.error))
			{
				Texture2D tex = GetTexture(entry.Key);
				// Loads into the texture already handed out by GetTexture, so the image appears in
				// place; failed downloads are only disposed.
				www.LoadImageIntoTexture(tex);
			}
			www.Dispose();
		}
	}

	public void LoadDictionary(string text, string name) {
		Hashtable result = Parse(text);
		if(result != null) {
			dictionary = MakeDictionary((Hashtable)result["sheet"]);
		} else {
			// Throwing before the assignment leaves any earlier dictionary in use, and makes the
			// public constructors throw on invalid text.
			throw new Exception(string.Format("TextAsset '{0}' is invalid!\n\"{1}\"\n", name, text));
		}
	}

	/// <summary>
	/// Translate a word using the attached dictionary
	/// </summary>
	/// <param name="word">Word to translate.</param>
	/// <returns>The translation.</returns>
	public string Translate(string word) {
		string translation;
		if(dictionary != null && dictionary.TryGetValue(word.ToLower(), out translation)) {
			return translation;
		}

		// A missing key or unloaded dictionary yields the word itself in its original case.
		return string.Format("{0}", word);
	}

	private ImageHolder GetImageHolder(string key) {
		ImageHolder holder;
		if(!imageHolders.TryGetValue(key, out holder)) {
			holder = new ImageHolder();
			imageHolders.Add(key, holder);
		}
		return holder;
	}

	/// <summary>
	/// Gets the texture.
	/// </summary>
	/// <returns>The texture.</returns>
	/// <param name="key">Key.</param>
	public Texture2D GetTexture(string key) {
		ImageHolder holder = GetImageHolder(key);
		if(holder.texture == null) {
			Texture2D tex = new Texture2D(1, 1);
			tex.SetPixel(0, 0, Color.clear);
			tex.Apply();
			// DontDestroyOnLoad keeps the texture across scene loads.
			GameObject.DontDestroyOnLoad(tex);
			holder.texture = tex;
		}
		return holder.texture;
	}

	public void DebugContent()
	{
		Debug.Log("Dictionary:");
		foreach(KeyValuePair<string, string> entry in dictionary)
		{
			Debug.Log(entry.Key + " : " + entry.Value);
		}
	}
}
