/*
 * Loads translation sheets for one language and answers text and image lookups from them. Awake
 * must run first: it makes one Translator per sheet identifier, keyed in lowercase, plus a
 * "mirror" one, all starting from an empty sheet. Initialize then reads the language parameter,
 * fetches an index file from the localization directory, downloads the file listed for each known
 * sheet and language, loads it into that sheet's translator and downloads its images. Lookups on
 * an unknown sheet go to the mirror translator, whose empty dictionary returns each key unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class Localization : Initializer {
	public struct Replacement {
		public string key;
		public string value;
		public Replacement(string key, string value) {
			this.key = key;
			this.value = value;
		}
	}

	const string MIRROR_TEXT = "{\"sheet\":{}}";
	public static string language = "en-us";
	const string DEFAULT_LANGUAGE = "en-us";
	public const string INDEX_FILE = "index.json";
	public const string DEFAULT_IMG_SHEET = "Images";

	private static Dictionary<string, Translator> translators;
	public string editorRoot = "external/localization/";
	public string[] sheetIdentifiers = new string[] { "Game", "Images" };

	public static bool loadingFinished { get; private set; }

	public override bool finished
	{
		get { return loadingFinished; }
	}

	void Awake() {
		translators = sheetIdentifiers.ToDictionary(
			(id) => { return id.ToLower(); },
			(id) => { return new Translator(MIRROR_TEXT, id.ToLower()); });
		translators.Add("mirror", new Translator(MIRROR_TEXT, "mirror"));
	}

	/// <summary>
	/// Returns whichever translator the dictionary enumerates first; throws only when it holds
	/// none.
	/// </summary>
	private static Translator GetTranslator() {
		foreach(Translator t in translators.Values) {
			return t;
		}

		throw new System.Exception("Localization isn't initialized yet.");
	}

	private static Translator GetTranslator(string sheet) {
		Translator t;
		return translators.TryGetValue(sheet.ToLower(), out t) ?
			t : translators["mirror"];
	}

	public static string Translate(string key, params Replacement[] replacements) {
		return Translate("game", key, replacements);
	}

	/// <summary>
	/// Each "&lt;&lt;key&gt;&gt;" in the translation is replaced by its value, e.g. "Score:
	/// &lt;&lt;n&gt;&gt;" with Replacement("n", "5") gives "Score: 5".
	/// </summary>
	public static string Translate(string sheet, string key, params Replacement[] replacements) {
		string translation = GetTranslator(sheet).Translate(key);
		if(replacements.Length > 0) {
			StringBuilder sb = new StringBuilder(translation);
			foreach(Replacement r in replacements) {
				sb.Replace(string.Format("<<{0}>>", r.key), r.value);
			}
			translation = sb.ToString();
		}
		return translation;
	}

	public static Texture2D GetImage(string sheet, string key) {
		return GetTranslator(sheet).GetTexture(key);
	}

	/// <summary>
	/// loadingFinished is set even when the index or a sheet failed, since those paths only log and
	/// return.
	/// </summary>
	public override IEnumerator Initialize() {
		yield return ParameterGetter.WaitForParameters();

		RetreiveLanguage();
		yield return StartCoroutine(RetreiveTranslator());
		loadingFinished = true;
	}

	private void RetreiveLanguage() {
		string param = ParameterGetter.GetParameter("language", string.Empty);
		if(string.IsNullOrEmpty(param)) {
			language = DEFAULT_LANGUAGE;
		} else {
			language = param;
		}
	}

	private string GetFileDirectory() {
		if(Application.isEditor) {
			string fixRoot = editorRoot.EndsWith("/") ? editorRoot : string.Format("{0}/", editorRoot);
			return fixRoot.StartsWith("https://") ? fixRoot :
				string.Format("{0}{1}", ExternalFolder.www, fixRoot);
		} else {
			return ParameterGetter.GetParameter("localization_url", "external/localization/");
		}
	}

	private IEnumerator RetreiveTranslator() {
		string fileDir = GetFileDirectory();
		string url = string.Format("{0}{1}", fileDir, INDEX_FILE);
		WWW www = new WWW(url);
		yield return www;
		if(!string.IsNullOrEmpty(www.error)) {
			Debug.LogError(string.Format("[Localization] Unable to retreive index file:\n{0}\n{1}", www.error, www.url), this);
			yield break;
		}

		Dictionary<string, Translator> downloads = new Dictionary<string, Translator>();
		try {
			Hashtable table = (Hashtable)JSON.JsonDecode(www.text);
			Hashtable sheets = (Hashtable)table["sheets"];
			foreach(DictionaryEntry sheetEntry in sheets) {
				string key = sheetEntry.Key.ToString();
				string lowerKey = key.ToLower();
				if(!translators.Keys.Contains(lowerKey)) {
					continue;
				}

				try {
					Hashtable sheetData = (Hashtable)sheets[key];
					// Falls back to the default language; if neither exists, info is null, the
					// next line throws, and the catch below skips only this sheet.
					Hashtable info = (Hashtable)(sheetData.ContainsKey(language) ?
						sheetData[language] : sheetData[DEFAULT_LANGUAGE]);
					string filename = info["filename"].ToString();
					string fileUrl = string.Format("{0}{1}", fileDir, filename);
					// Keyed by URL, so two sheets naming the same file make Add throw and the
					// second is skipped.
					downloads.Add(fileUrl, GetTranslator(lowerKey));
				} catch(Exception e) {
					Debug.LogError(string.Format("[Localization] Error in parsing sheet:\n{0}", e), this);
				}
			}
		} catch(Exception e) {
			Debug.LogError(string.Format("[Localization] Error in parsing index file:\n{0}\n{1}", e, www.text), this);
			// Clearing means a malformed index downloads no sheets at all, not just some.
			downloads.Clear();
		}

		foreach(KeyValuePair<string, Translator> entry in downloads) {
			www = new WWW(entry.Key);
			yield return www;
			if(!string.IsNullOrEmpty(www.error)) {
				Debug.LogError(string.Format("[Localization] Unable to retreive translation file:\n{0}\n{1}", www.error, www.url), this);
				continue;
			}

			try {
				// On failure LoadDictionary throws before assigning, so the translator keeps its
				// previous dictionary; its images are still fetched below.
				entry.Value.LoadDictionary(www.text, www.url);
			} catch(Exception e) {
				Debug.LogError(string.Format("[Localization] Error in parsing translation file: {0}\n{1}\n{2}", www.url, e, www.text), this);
			}
			yield return entry.Value.DownloadImages(fileDir);
		}
	}
}
