// Stand-in for the Unity 4 engine (UnityEngine): asset bundles, Resources and TextAsset. The assets
// are objects the host registers in memory (there are no asset files in the stand-in).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; private set; }

		public TextAsset(string text) { this.text = text; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		// Host hook: the asset found at path in the game's Resources folders.
		public static void Register(string path, Object asset) { assets[path] = asset; }

		// A registered asset, else a blank 8x8 texture named after the path (kept, so the same
		// path gives the same texture again).
		public static Object Load(string path)
		{
			Object o;
			if (!assets.TryGetValue(path, out o)) { assets[path] = o = new Texture2D(8, 8) { name = path }; }
			return o;
		}
	}

	// A set of named objects. WWW hands out a fresh bundle for an address the host registered.
	public class AssetBundle : Object
	{
		static readonly Dictionary<string, Object[]> registered = new Dictionary<string, Object[]>();

		Object[] assets;

		AssetBundle(Object[] assets) { this.assets = assets; }

		// Host hook: the bundle found at url (the address exactly as the game requests it).
		public static void Register(string url, params Object[] assets) { registered[url] = assets; }

		internal static AssetBundle Open(string url)
		{
			Object[] a;
			return registered.TryGetValue(url, out a) ? new AssetBundle(a) { name = url } : null;
		}

		internal static bool IsRegistered(string url) { return registered.ContainsKey(url); }

		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			foreach (Object o in assets) {
				if (o.name == name && type.IsInstanceOfType(o)) return new AssetBundleRequest(o);
			}
			return new AssetBundleRequest(null);
		}

		// Empties this bundle; the objects already loaded from it stay as they are.
		public void Unload(bool unloadAllLoadedObjects) { assets = new Object[0]; }
	}

	// Done at once: the stand-in's assets are already in memory.
	public class AssetBundleRequest : IPendingOperation
	{
		internal AssetBundleRequest(Object asset) { this.asset = asset; }

		public Object asset { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
	}
}
