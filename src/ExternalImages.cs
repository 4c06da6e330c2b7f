using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Loads images from an external location
/// Especially for loading an image for each language
/// </summary>
public class ExternalImages : Initializer
{
	/// <summary>
	/// Image data.
	/// </summary>
	[Serializable] public class Image
	{
		public string identifier;
		public string fileName;
	}

	/// <summary>
	/// Images to download.
	/// </summary>
	public List<Image> imagesToLoad = new List<Image>();

	/// <summary>
	/// Language to download for (using ISO country codes i.e. 'us' or 'jp')
	/// </summary>
	public static string language = "us";

	/// <summary>
	/// base URL to look in. will be overwritten with file://path/to/game/
	/// if run locally
	/// </summary>
	public static string baseURL = string.Empty;

	/// <summary>
	/// Directory after baseURL to look in
	/// </summary>
	public static string directory = "external/img/";

	/// <summary>
	/// Dictionary of images which can be accessed from *anywhere*.
	/// Once the value is filled with an image, that image is not destroyed
	/// when a new level is loaded!
	/// </summary>
	private static Dictionary<string, Texture2D> images = new Dictionary<string, Texture2D>();

	/// <summary>
	/// List of which images are currently being downloaded,
	/// so they won't be downloaded twice.
	/// </summary>
	public static List<string> downloading = new List<string>();

	/// <summary>
	/// Whether or not images are done downloading
	/// </summary>
	/// <value><c>true</c> if finished; otherwise, <c>false</c>.</value>
	public override bool finished
	{
		// Always reports done; callers that need to wait should use loadingFinished or
		// WaitUntilReady.
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Whether or not the loading has finished
	/// </summary>
	public static bool loadingFinished = false;
	private static bool loading = false;
 
	/// <summary>
	/// Initialize object (Call-able)
	/// </summary>
	public override IEnumerator Initialize()
	{
		// A second call while loading waits for the first to finish instead of downloading again.
		if(loading)
		{
			yield return WaitUntilReady();
			yield break;
		}
		
		loading = true;

		// Wait for Parameters
		yield return ParameterGetter.WaitForParameters();

		// The current language is passed as the default, so an empty result means the parameter
		// came back empty.
		string newLang = ParameterGetter.GetParameter("language", language);
		if(!string.IsNullOrEmpty(newLang))
			language = ParameterGetter.GetParameter("language", language);
		else
		{
			// if no language was found in the javascript, then what we are passing is our default value.
			Debug.LogError("Could not retrieve language parameter! Defaulting to '" + language + "'");
		}

		// Entries are removed as they are handled, so a later call only sees images added since.
		while(imagesToLoad.Count > 0)
		{
			Image img = imagesToLoad[0];
			if(!images.ContainsKey(img.identifier))
			{
				// A transparent 2x2 placeholder, so the texture can be drawn before the download
				// fills it or if it fails.
				Texture2D holder = new Texture2D(2, 2, TextureFormat.ARGB32, false);
 
				Color[] colors = { Color.clear, Color.clear, Color.clear, Color.clear };

				holder.SetPixels(colors);
				holder.wrapMode = TextureWrapMode.Clamp;
				holder.Apply();

				string address = GetAddress(img.fileName);
				yield return Coroutines.Run(LoadImage(img.identifier, holder, address));
			}

			// Removal happens even when the identifier was already loaded, so duplicates are
			// skipped.
			imagesToLoad.RemoveAt(0);
		}

		loading = false;
		loadingFinished = true;
		yield break;
	}
 
	/// <summary>
	/// Loads an image.
	/// </summary>
	/// <returns>The image.</returns>
	/// <param name="imageID">Image ID.</param>
	/// <param name="img">Img.</param>
	/// <param name="address">Address.</param>
	private static IEnumerator LoadImage(string imageID, Texture2D img, string address)
	{
		yield return Coroutines.Run(LoadImage(imageID, img, address, false));
	}
 
	/// <summary>
	/// Loads an image.
	/// </summary>
	/// <returns>The image.</returns>
	/// <param name="imageID">Image ID.</param>
	/// <param name="img">Img.</param>
	/// <param name="address">Address.</param>
	/// <param name="reload">If set to <c>true</c> reload.</param>
	private static IEnumerator LoadImage(string imageID, Texture2D img, string address, bool reload)
	{
		// Another coroutine is fetching this id; wait until it is stored rather than downloading
		// it twice.
		if(downloading.Contains(imageID))
		{
			yield return WaitForImage(imageID);
		}
 
		if(images.ContainsKey(imageID))
		{
            if (!reload)
            {
                // Only the local parameter is reassigned; the caller's texture is not replaced by
                // the cached one.
                img = GetImage(imageID);
                yield break;
            }
            else
                images.Remove(imageID);
		}
 
		downloading.Add(imageID);
		// Keeps the texture alive across level loads, matching the images cache that outlives
		// scenes.
		DontDestroyOnLoad(img);

        yield return Coroutines.Run(DownloadImage(img, address));

		downloading.Remove(imageID);
		// Added even after a failed download, so the id maps to the placeholder and waiters are
		// released.
		images.Add(imageID, img);
	}
 
	/// <summary>
	/// Download the image from the specified address and place it into the texture img.
	/// </summary>
	/// <param name="img">Img.</param>
	/// <param name="address">Address.</param>
	public static IEnumerator DownloadImage(Texture2D img, string address)
	{
		WWW www = new WWW(address);
		yield return www;
		// On error the texture is left as it was.
		if(!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError("EXTERNAL IMAGES: Error downloading image from: " + address + "\n" + www.error);
			www.Dispose();
			yield break;
		}
		
		www.LoadImageIntoTexture(img);
		www.Dispose();
	}
	
	/// <summary>
	/// Gets the address.
	/// </summary>
	/// <returns>The address.</returns>
	/// <param name="filename">Filename.</param>
	public static string GetAddress(string filename)
	{
		// In the editor baseURL is overwritten with the local data folder on every call.
		if((Application.platform == RuntimePlatform.WindowsEditor
		    || Application.platform == RuntimePlatform.OSXEditor))
		{
			baseURL = "file://" + Application.dataPath + "/";
		}
		
		// Example: baseURL + "external/img/" + "us" + "." + "logo.png" gives
		// ".../external/img/us.logo.png".
		StringBuilder full = new StringBuilder();
		full.Append(baseURL);
		full.Append(directory);
		full.Append(language);
		full.Append(".");
		full.Append(filename);
		return full.ToString();
	}
 
	/// <summary>
	/// Gets the image with the specified imageName.
	/// </summary>
	/// <returns>The image.</returns>
	/// <param name="imageID">Image ID.</param>
	public static Texture2D GetImage(string imageID)
	{
		if(images.ContainsKey(imageID))
		{
			return images[imageID];
		}
 
		Debug.LogWarning("Image " + imageID + " not loaded.");
		return null;
	}
 
	public static Coroutine WaitUntilReady()
	{
		return Coroutines.Run(Wait());
	}
 
	/// <summary>
	/// Wait until this class is ready (finished loading)
	/// </summary>
	private static IEnumerator Wait()
	{
		// Polls once per frame; never ends if loading never completes.
		while(!loadingFinished)
		{
			yield return null;
		}
	}
 
	/// <summary>
	/// Wait for the specified image to finish downloading
	/// </summary>
	/// <param name="imageId">Image identifier.</param>
	public static Coroutine WaitForImage(string imageId)
	{
		return Coroutines.Run(WaitImage(imageId));
	}
	
	/// <summary>
	/// Polls once per frame; never ends if the id never gets stored.
	/// </summary>
	private static IEnumerator WaitImage(string id)
	{
		while(!images.ContainsKey(id))
		{
			yield return null;
		}
	}
}
