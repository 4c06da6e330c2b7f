using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Reference-counted cache of asset bundles keyed by name; each LoadAsset must be matched by one
/// ReleaseHandle.
/// </summary>
public class BundleLibrary : MonoBehaviour
{
    Dictionary<string, InternalHandle> bundles = new Dictionary<string, InternalHandle>();

    public Coroutine LoadAsset(string name, out BundleHandle bundle)
    {
        if (!bundles.ContainsKey(name))
        {
            InternalHandle handle = new InternalHandle(name);
            bundle = handle; // assigning early instead of returning InternalHandle, because we need it for ReleaseHandle later on
            handle.handleCount = 1;
            bundles.Add(name, handle); // new bundle; add to stored bundles and start loading in bg
            // The handle is stored before loading starts, so concurrent requests share it instead
            // of loading twice.
            return StartCoroutine(LoadBundle(GetPath(name), handle));
        }
        else
        {
            bundles[name].handleCount++; // new request for already loaded bundle; increase request count
            bundle = bundles[name]; // bundle will still be in loading state
            // May finish at once if the bundle already loaded, because isDone is checked first.
            return StartCoroutine(WaitForHandle(bundle)); // after this coroutine executes bundle will be loaded
        }
    }

    private IEnumerator WaitForHandle(BundleHandle handle)
    {
        while (!handle.isDone) { yield return null; }
    }

    public void ReleaseHandle(BundleHandle handle)
    {
        InternalHandle intHandle = handle as InternalHandle;

        // Unloads at zero; releasing a handle not from this library throws a null reference.
        if (--intHandle.handleCount <= 0) // update handle count, if count is 0 then we need to destroy bundle
        {
            intHandle.Unload();
            bundles.Remove(intHandle.name); // remove from stored bundles
        }
    }

    private IEnumerator LoadBundle(string path, InternalHandle handle)
    {
        string fileName = Path.GetFileNameWithoutExtension(path);
        WWW download = new WWW(path);
        while (!download.isDone)
        {
            // Download fills the first half of progress, asset loading the second: a 40 percent
            // download shows 0.2.
            handle.progress = download.progress * 0.5f;
            yield return null;
        }
        // Throwing stops the coroutine, so the handle is marked done first (with no content) to
        // release its waiters.
        if (!string.IsNullOrEmpty(download.error)) { handle.progress = 1; throw new System.Exception("Error downloading bundle " + fileName + ": " + download.error); }
        handle.bundle = download.assetBundle;
        download.Dispose();

        Application.backgroundLoadingPriority = ThreadPriority.Low;
        // The asset inside must share the bundle's file name.
        AssetBundleRequest req = handle.bundle.LoadAsync(fileName, typeof(Object));
        while (!req.isDone)
        {
            handle.progress = 0.5f + req.progress * 0.5f;
            yield return null;
        }
        // Set to 1 only after the request finishes, so isDone means content is ready.
        handle.progress = 1;
        handle.content = req.asset;
        // Released to zero while loading: nobody holds the handle any more, so its bundle goes too.
        if (handle.handleCount <= 0) { handle.Unload(); }
    }
    
    public void UnloadAll()
    {
        foreach (InternalHandle handle in bundles.Values)
        {
            handle.Unload();
        }
        bundles.Clear();
    }

    private void OnDestroy()
    {
        UnloadAll();
    }

    string GetPath(string file)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("file://");
        builder.Append(Application.dataPath);
        builder.Append('/');
        builder.Append("bundles/");
        builder.Append(file);
        builder.Append(".unity3d");
        return builder.ToString();
    }

    class InternalHandle : BundleHandle
    {
        public readonly string name;

        public InternalHandle(string name)
        {
            this.name = name;                
        }

        public float progress { get; set; }
        public bool isDone { get { return progress >= 1f; } }
        public Object content { get; set; }
        public AssetBundle bundle { get; set; }
        public int handleCount { get; set; }

        public void Unload()
        {
            // Unload(true) also destroys objects loaded from the bundle.
            if (bundle != null) { bundle.Unload(true); }
        }
    }
}
