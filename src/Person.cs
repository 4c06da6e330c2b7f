/*
 * Keeps one Person per id, built directly or from parsed hashtable data. Each person has a picture
 * texture that starts as a copy of a bundled default image. If the picture URL ends in a supported
 * extension, the constructor starts a download that loads the image into that same texture, so
 * code already holding picture sees it change in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Person
{
	static readonly string[] supportedImages = new string []{".png", ".jpg", ".jpeg"};
	private static Dictionary<string, Person> pool = new Dictionary<string, Person> ();
	private static Texture2D _defaultPicture;

	public static Texture2D defaultPicture {
		get {
			// Loaded once and kept across scene loads, since every picture holder copies its size
			// and pixels.
			if (_defaultPicture == null) {
				_defaultPicture = (Texture2D)Resources.Load ("facebook_user_icon");
				UnityEngine.Object.DontDestroyOnLoad (_defaultPicture);
			}
			return _defaultPicture;
		}
	}
	
	public static Person Create (string id, string facebookId, string name, string firstName, string pictureUrl)
	{
		Person pr;
		//Grab the Person if  we already got one, or create it if  we don't.
		if (!pool.TryGetValue (id, out pr)) {
			pr = new Person (id, facebookId, name, firstName, pictureUrl);
			pool.Add (id, pr);
		}
		
		return pr;
	}

	public string id {
		get;
		private set;
	}

	public string facebookId {
		get;
		private set;
	}

	public string name {
		get;
		private set;
	}

	public string firstName {
		get;
		private set;
	}

	public Texture2D picture {
		get;
		private set;
	}
	
	private Person (string id, string facebookId, string name, string firstName, string pictureUrl)
	{
		this.id = id;
		this.facebookId = facebookId;
		this.name = name;
		this.firstName = firstName;
		picture = CreatePictureHolder ();
		// The match is case-sensitive, so a URL ending in ".PNG" keeps the default picture.
		if (IsSupportedImage (pictureUrl))
			Coroutines.Run (DownloadPicture (pictureUrl));
	}

	private IEnumerator DownloadPicture (string url)
	{
		var www = new WWW (url);
		yield return www;

		if (string.IsNullOrEmpty (www.error)) {
			www.LoadImageIntoTexture (picture);
		} else {
			// On failure the picture keeps the default image and only an error is logged.
			Debug.LogError (String.Format ("[PERSON] Error downloading picture for user '{0}' ({1}).", name, url));
		}
		www.Dispose ();
	}

	private static Texture2D CreatePictureHolder ()
	{
		var emptyTexture = new Texture2D (defaultPicture.width, defaultPicture.height, TextureFormat.ARGB32, false);
		emptyTexture.SetPixels (defaultPicture.GetPixels ());
		emptyTexture.Apply ();
		UnityEngine.Object.DontDestroyOnLoad (emptyTexture);
		return emptyTexture;
	}
	
	private static bool IsSupportedImage (string url)
	{
		foreach (var supportedImage in supportedImages) {
			if (url.EndsWith(supportedImage)) // image.jpg
				return true;
		}
		return false;
	}
	
	public static Person Parse (object obj)
	{
		// Expects a Hashtable with id, fb_id, name, first_name and picture keys, and turns each
		// value into a string.
		Hashtable data = (Hashtable)obj;
		string id = data ["id"].ToString ();
		string facebookId = data ["fb_id"].ToString ();
		string name = data ["name"].ToString ();
		string firstName = data ["first_name"].ToString ();
		string picture = data ["picture"].ToString ();

		return Person.Create (id, facebookId, name, firstName, picture);
	}
}
