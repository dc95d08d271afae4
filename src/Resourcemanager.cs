/*
 * Loads game resources and routes database access, returning results through the callback
 * delegates declared here. Textures, prefabs, animations and audio come either from Unity's
 * Resources folders or from asset bundle files on disk. InitResource must run first: it opens both
 * database helpers, loads the normal and VR state data and empties the save-data folder. A query
 * or statement runs at once when the main helper is open; otherwise a coroutine on
 * FrameworkManager.Instance waits for it to open. The asset-bundle prefab and animation loaders
 * keep bounded caches keyed by relative file path, holding at most 100 prefabs and 30 animation
 * bundles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

public class ResourceManager : Framework
{
    /// <summary>
    /// Main helper, opened on "resources2.db" in InitResource and read by Query, ExecuteSql, the
    /// SetDelegateForQuerySql overloads and getDBHelper. It stays null until InitResource runs.
    /// </summary>
    private DBHelper mDBHelper;
    /// <summary>
    /// Second helper, opened on the path in ErrorHandle.opendb. Only QueryMaterial,
    /// ExecuteMaterialSql and the null check in Destroy use it.
    /// </summary>
    private DBHelper mMaterialDbHelper;

    //global state
    public StateData mStateData;
    /// <summary>
    /// InitResource builds both state objects, passing true to the constructor for this one and
    /// false for mStateData, and loads each straight away.
    /// </summary>
    public StateData mVRStateData;

    public delegate void OnExecuteSqlFinishCallBack();

    public delegate void OnLoadAnimationFinishCallBack(bool isSuccess, AnimationData data);

    public delegate void OnLoadAudioFinishCallBack(bool isSuccess, AudioClip sound);

    public delegate object OnLoadErrorCallBack();

    /// <summary>
    /// userData is handed back unchanged, so a caller can match a result to the request that
    /// started it.
    /// </summary>
    public delegate void OnLoadPrefabFinishCallBack(bool isSuccess, GameObject prefab, object userData);

    public delegate void OnLoadTextureFinishCallBack(bool isSuccess, Texture texture2D, object userData);

    /// <summary>
    /// Each row is a dictionary from column name to text value, as DBHelper.Query returns it.
    /// </summary>
    public delegate void OnQuerySqlFinishCallBack(List<IDictionary<string, string>> list);

    public delegate void OnQuerySqlFinishCallBackWithUserData(List<IDictionary<string, string>> list, object userdata);

    /// <summary>
    /// WWW handles that OnLoadTexture keeps open, keyed by package path, so the texture or asset
    /// bundle they hold stays usable. A later load of the same path stores the new handle and
    /// disposes the old one.
    /// </summary>
    public Dictionary<string, WWW> mKeepAccessBundle = new Dictionary<string, WWW>();

    /// <summary>
    /// Every handle is disposed before the dictionary is cleared, so no handle is dropped while
    /// still open.
    /// </summary>
    public  void  UnloadAllAccessBundle()
    {
        foreach (WWW www in mKeepAccessBundle.Values)
        {
            www.Dispose();
        }
        mKeepAccessBundle.Clear();
    }
    
    /// <summary>
    /// Sets the frame rate and reopens both database helpers. It then builds and loads the two
    /// state objects and makes sure the save-data folder exists and holds no files.
    /// </summary>
    public void InitResource()
    {
        Application.targetFrameRate = ErrorHandle.mDefaultFps;
        // Closing any earlier helper first means a repeated call replaces the old connection
        // instead of leaving it open.
        if (mDBHelper != null)
        {
            mDBHelper.Close();
            mDBHelper = null;
        }
        mDBHelper = new DBHelper();

        Utility.InitShader();

        mDBHelper.Open("resources2.db"); 

        mMaterialDbHelper = new DBHelper();
        mMaterialDbHelper.Open(ErrorHandle.opendb);


        mStateData = new StateData(false);
        mStateData.Load();

        mVRStateData = new StateData(true);
        mVRStateData.Load();
        // The two Replace passes are needed because one pass turns "///" into "//". For example,
        // "pkg//" + "/savedata/" gives "pkg///savedata/", then "pkg//savedata/", then
        // "pkg/savedata/".
        string autosavefolder = (FrameworkManager.PACKAGE_FOLDER + "/savedata/").Replace("//", "/").Replace("//", "/");
        if (!Directory.Exists(autosavefolder))
        {
            Directory.CreateDirectory(autosavefolder);
        }
        else
        {
            // GetFiles does not recurse, so only files at the top level are deleted. Subfolders
            // and their contents are left in place.
            string[] files = Directory.GetFiles(autosavefolder);
            for (int i = 0; i < files.Length; i++)
            {
                File.Delete(files[i]);
            }
        }
    }

    /// <summary>
    /// Closes the material database and disposes the kept WWW handles. Both steps sit inside the
    /// null check, so nothing is released if InitResource never created the material helper.
    /// </summary>
    public override void Destroy()
    {
        if (mMaterialDbHelper != null)
        {
            mMaterialDbHelper.Close();
            
            //destory all accessbundle
            foreach (WWW www in mKeepAccessBundle.Values)
            {
                www.Dispose();
            }
            mKeepAccessBundle.Clear();
        }
    }

    public override void Init()
    {
    }

    /// <summary>
    /// Runs synchronously on the main database. mDBHelper is null until InitResource runs.
    /// </summary>
    public List<IDictionary<string, string>> Query(string sql)
    {
        return mDBHelper.Query(sql);
    }

    /// <summary>
    /// useCache is passed straight to DBHelper.Query. The one-argument overload below passes false.
    /// </summary>
    public List<IDictionary<string, string>> QueryMaterial(string sql, bool useCache)
    {
        return mMaterialDbHelper.Query(sql, useCache);
    }

    public List<IDictionary<string, string>> QueryMaterial(string sql)
    {
        return mMaterialDbHelper.Query(sql, false);
    }

    public void ExecuteSql(string sql)
    {
        mDBHelper.ExecuteSql(sql);
    }

    public void ExecuteMaterialSql(string sql)
    {
        mMaterialDbHelper.ExecuteSql(sql);
    }

    /// <summary>
    /// If the helper is open, the callback runs before this method returns. Otherwise it runs later
    /// from a coroutine, so callers must handle either timing.
    /// </summary>
    public void SetDelegateForQuerySql(string sqlcommand, ResourceManager.OnQuerySqlFinishCallBackWithUserData doCallBack, object userdata)
    {
        if (mDBHelper.IsOpen == true)
        {
            doCallBack(mDBHelper.Query(sqlcommand), userdata);
        }
        else
        {
            FrameworkManager.Instance.StartCoroutine(OnQuerySqlWithUserDataFinish(sqlcommand, mDBHelper, doCallBack, userdata));
        }
    }

    public void SetDelegateForQuerySql(string sqlcommand, ResourceManager.OnQuerySqlFinishCallBack doCallBack)
    {
        if (mDBHelper.IsOpen == true)
        {
            doCallBack(mDBHelper.Query(sqlcommand));
        }
        else
        {
            FrameworkManager.Instance.StartCoroutine(OnQuerySqlFinish(sqlcommand, mDBHelper, doCallBack));
        }
    }

    /// <summary>
    /// method may be null; the statement still runs, now or once the helper opens.
    /// </summary>
    public void ExecuteSql(string sql, OnExecuteSqlFinishCallBack method)
    {
        if (mDBHelper.IsOpen == true)
        {
            mDBHelper.ExecuteSql(sql);
            if (method != null)
            {
                method();
            }
        }
        else
        {
            FrameworkManager.Instance.StartCoroutine(OnExecuteSqlFinish(sql, mDBHelper, method));
        }
    }

    /// <summary>
    /// Passes no callback and no user data, so the caller receives no texture. A bundle opened
    /// along the way still stays in mKeepAccessBundle.
    /// </summary>
    public void LoadTexture(string filename)
    {
        LoadTexture(filename, null, null);
    }

    /// <summary>
    /// Same call as LoadTexture(string). Nothing is removed from mTextures first.
    /// </summary>
    public void reloadTexture(string filename)
    {
        LoadTexture(filename, null, null);
    }

    /// <summary>
    /// Empties only the cache used by the synchronous overload. The Texture2D objects are not
    /// destroyed here, and mTextureList is left as it is.
    /// </summary>
    public void clearTextureCache()
    {
        mTextures.Clear();
    }

    /// <summary>
    /// Cache for the synchronous LoadTexture overload, keyed by the name as passed in, before any
    /// "collection_" mapping.
    /// </summary>
    public Dictionary<string, Texture2D> mTextures = new Dictionary<string, Texture2D>();
    public List<string> mTextureList = new List<string>();

    /// <summary>
    /// A cache hit returns the stored texture whatever width, height or format is passed now. On a
    /// miss it allocates an empty texture without mipmaps, has XcodeToUnity.OnLoadTexture fill it
    /// from the mapped file name, and caches it.
    /// </summary>
    public Texture2D LoadTexture(string textureFileName, int width, int height, TextureFormat format)
    {
        if (mTextures.ContainsKey(textureFileName))
        {
            return mTextures[textureFileName];
        }
        Texture2D texture = new Texture2D(width, height, format, false);
        // Only RGB24 maps to 24 bits per pixel; every other format, for example RGBA32, is
        // reported as 32.
        int bitsPerPixel = format == TextureFormat.RGB24 ? 24 : 32;
        string currentFilename = getCurrentTextureFilename(textureFileName);
        XcodeToUnity.OnLoadTexture(texture, currentFilename, bitsPerPixel);
        // Add cannot meet a duplicate key here, because the ContainsKey check above already
        // returned for any cached name.
        mTextures.Add(textureFileName, texture);
        return texture;
    }

    /// <summary>
    /// string.Format("{0}", name) returns the same text, except that a null name becomes an empty
    /// string. The result arrives later through the coroutine.
    /// </summary>
    public void LoadTexture(string textureFilename, OnLoadTextureFinishCallBack doCallBack, object userData)
    {
        string currentFilename = string.Format("{0}", textureFilename);
        FrameworkManager.Instance.StartCoroutine(OnLoadTexture(currentFilename, doCallBack, userData));
    }

    /// <summary>
    /// Both LoadPreab overloads load synchronously through LoadPrefabDirect, so the callback fires
    /// before they return.
    /// </summary>
    public void LoadPreab(string prefabFilename, ResourceManager.OnLoadPrefabFinishCallBack doCallBack, object userObject)
    {
        LoadPrefabDirect(prefabFilename, Vector3.zero, doCallBack, userObject);
    }

    public void LoadPreab(string prefabFilename, Vector3 pos, ResourceManager.OnLoadPrefabFinishCallBack doCallBack, object userObject)
    {
        LoadPrefabDirect(prefabFilename, pos, doCallBack, userObject);
    }

    public void LoadAnimation(string animationFilename, OnLoadAnimationFinishCallBack doCallBack)
    {
        LoadAnimationDirect(animationFilename, doCallBack);
    }

    /// <summary>
    /// Names containing "collection_" are mapped through XcodeToUnity.OnLoadEncodeImage; any other
    /// name, such as "bg.png", comes back unchanged.
    /// </summary>
    public string getCurrentTextureFilename(string textureFilename)
    {
        if (textureFilename.Length > 0 && textureFilename.Contains("collection_"))
        {
            return XcodeToUnity.OnLoadEncodeImage(textureFilename);
        }
        return textureFilename;
    }

    /// <summary>
    /// A file on disk at the mapped path takes priority. Otherwise the package lookup chooses
    /// between Resources.Load and a package file. On success the callback gets a copy made with
    /// Instantiate, so destroying it leaves the loaded source texture alone.
    /// </summary>
    private IEnumerator OnLoadTexture(string textureFilename, OnLoadTextureFinishCallBack doCallBack, object userData)
    {
        Texture2D loadedTexture = null;
        string currentFilename = getCurrentTextureFilename(textureFilename);
        if (File.Exists(currentFilename))
        {
            WWW filetexture = null;
            {
                filetexture = new WWW("file://" + currentFilename);
                // Yielding the WWW suspends the coroutine until the read has finished.
                yield return filetexture;
            }
            if (filetexture != null)
            {
                loadedTexture = filetexture.texture;
            }
        }
        else
        {
            string package = FindResourcePackage(currentFilename);
            // A null or empty package, or any package text containing "null", counts as no
            // package. Resources.Load then treats the mapped name as a path under a Resources
            // folder.
            if (package == null || package.Length == 0 || package.Contains("null"))
            {
                package = string.Empty;
                loadedTexture = Resources.Load<UnityEngine.Texture2D>(currentFilename);
            }
            else
            {
                WWW bundle = null;
                if (File.Exists(package))
                {
                    bundle = new WWW("file://" + package);
                    yield return bundle;
                    // Swapping in the new handle before disposing the old one keeps at most one
                    // open handle per package path.
                    if (mKeepAccessBundle.ContainsKey(package))
                    {
                        WWW oldWWW = mKeepAccessBundle[package];
                        mKeepAccessBundle[package] = bundle;
                        oldWWW.Dispose();
                    }
                    else
                    {
                        mKeepAccessBundle.Add(package, bundle);
                    }
                }
                else
                {
                    UnityEngine.Debug.LogError("file not found:" + package);
                }
            
                if (bundle != null)
                {
                    // Packages whose path contains "assetBundle" are opened as asset bundles and
                    // the texture is looked up by name. Any other package file is read directly as
                    // an image.
                    if (package.Contains("assetBundle"))
                    {
                        loadedTexture = bundle.assetBundle.LoadAsset(currentFilename) as Texture2D;
                    }
                    else
                    {
                        loadedTexture = bundle.texture;
                    }
                }
            }   
        }
        // On failure the callback receives a null texture and success false.
        if (null == loadedTexture)
        {
            if (doCallBack != null)
            {
                doCallBack(false, loadedTexture, userData);
            }
        }
        else
        {
            Texture2D texture = UnityEngine.Object.Instantiate(loadedTexture) as Texture2D;
            if (doCallBack != null)
            {
                doCallBack(true, texture, userData);
            }
        }
        
    }
      
    /// <summary>
    /// Loads and instantiates a prefab at pos synchronously. It tries the object cache first, then
    /// a bundle from mAssetBundleCache, then the package file itself. The bundle asset name is
    /// "pre_" plus the last path segment.
    /// </summary>
    public void LoadPrefabDirect(string prefabFilename, Vector3 pos, ResourceManager.OnLoadPrefabFinishCallBack doCallBack, object userObject)
    {
        // LastIndexOf returns -1 when the name has no slash, so Remove(0, 0) keeps the whole name:
        // "Models/hero" gives "pre_hero", and "hero" also gives "pre_hero".
        var file = "pre_" + prefabFilename.Remove(0, prefabFilename.LastIndexOf("/") + 1);
        string package = FindResourcePackage(file);
        AssetBundle bundle = null;
        UnityEngine.Object loadedPrefab = null;
        if (null == package || package.Length == 0 || package.Contains("null"))
        {
            loadedPrefab = Resources.Load(prefabFilename);
        }
        else
        {
            loadedPrefab = mAssetBundleCache.GetAssetBundleObject(package, file);
            if (loadedPrefab == null)
            {
                // Records the package as busy (true) on its first use. OnLoadAnimation waits while
                // a package's flag is true.
                if (!mAssetBundleState.ContainsKey(package))
                {
                    mAssetBundleState.Add(package, true);
                }

                bundle = mAssetBundleCache.GetAssetBundle(package);
                if (bundle != null)
                { 
                    loadedPrefab = bundle.LoadAsset(file);
                    if (loadedPrefab == null)
                    {
                        Log.E("mAssetBundleCache not find bundle:" + file + " in " + package);
                    }
                    else
                    {
                        // Storing the loaded object lets the next call for this package find it
                        // through GetAssetBundleObject.
                        mAssetBundleCache.SetAssetBundleObject(loadedPrefab, package, bundle);
                    }
                }
                else if (File.Exists(package))
                {
                    // A bundle opened from file here is not added to mAssetBundleCache.
                    bundle = AssetBundle.CreateFromFile(package);
                    loadedPrefab = bundle.LoadAsset(file, typeof(GameObject));
                    // The flag goes back to false once the bundle has been created from file.
                    mAssetBundleState[package] = false;
                    if (loadedPrefab == null)
                    {
                      Log.E("mAssetBundleCache not find bundle:" + file + " in " + package);
                    }
                }
                else
                {
                    UnityEngine.Debug.LogError("prefab file not found:" + package);
                    // Removing the entry keeps a missing package file from staying recorded as
                    // busy.
                    mAssetBundleState.Remove(package);
                }
            }
        }

        if (null == loadedPrefab)
        {
            Log.E("not found :" + prefabFilename);
            // On failure the native side is told about the prefab name before the callback reports
            // false with a null object.
            XcodeToUnity.OnLoadAssetbundleFailed(prefabFilename);
            if (doCallBack != null)
            {
                doCallBack(false, null, userObject);
            }
        }
        else
        {
            GameObject instance = UnityEngine.Object.Instantiate(loadedPrefab, pos, Quaternion.identity) as GameObject;
            // Unload(false) frees the bundle's own data, while the loaded prefab and the new
            // instance stay usable.
            if (bundle != null)
            {
                bundle.Unload(false);
            }
            // Reading .material gives each renderer its own material copy. The shader is then
            // looked up again by name so the copy uses the shader known to the running player.
            MeshRenderer[] meshs = instance.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < meshs.Length; i++)
            {
                meshs[i].material.shader = UnityEngine.Shader.Find(meshs[i].material.shader.name);
            }
            if (doCallBack != null)
            {
                doCallBack(true, instance, userObject);
            }
        }
    }
    /// <summary>
    /// Same lookup order as the overload above, but the instance always spawns at the world origin.
    /// Here a cached bundle is used only when the package file exists, and a bundle opened from
    /// file is handed to mAssetBundleCache instead of being unloaded.
    /// </summary>
    public void LoadPrefabDirect(string prefabFilename,  ResourceManager.OnLoadPrefabFinishCallBack doCallBack, object userObject)
    {
        var file = "pre_" + prefabFilename.Remove(0, prefabFilename.LastIndexOf("/") + 1);
        string package = FindResourcePackage(file);
        UnityEngine.Object loadedPrefab = null;
        if (null == package || package.Length == 0 || package.Contains("null"))
        {
            loadedPrefab = Resources.Load(prefabFilename);
        }
        else
        {
            loadedPrefab = mAssetBundleCache.GetAssetBundleObject(package, file);
            if (loadedPrefab == null)
            {
                if (!mAssetBundleState.ContainsKey(package))
                {
                    mAssetBundleState.Add(package, true);
                }
                if (File.Exists(package))
                {
                    AssetBundle bundle = mAssetBundleCache.GetAssetBundle(package);
                    if (bundle != null)
                    {
                        loadedPrefab = bundle.LoadAsset(file);
                        mAssetBundleCache.SetAssetBundleObject(loadedPrefab, package, bundle);
                    }
                    else 
                    {
                        AssetBundle assetBundle = AssetBundle.CreateFromFile(package);
                        loadedPrefab = assetBundle.LoadAsset(file, typeof(GameObject));
                        mAssetBundleState[package] = false;
                        if (loadedPrefab == null)
                        {
                            Log.E("mAssetBundleCache not find bundle:" + file + " in " + package);
                        }
                        else
                        {
                            // A successfully loaded prefab and its bundle go into
                            // mAssetBundleCache, so later calls can return the object without
                            // reopening the file.
                            mAssetBundleCache.SetAssetBundleObject(loadedPrefab, package, assetBundle);
                        }
                    }
                }
                else
                {
                    Log.E("prefab not found in " + package);
                }
            }
        }

        if (null == loadedPrefab)
        {
            if (doCallBack != null)
            {
                doCallBack(false, null, userObject);
            }
        }
        else
        {
            GameObject instance = UnityEngine.Object.Instantiate(loadedPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            MeshRenderer[] meshs = instance.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < meshs.Length; i++)
            {
                meshs[i].material.shader = UnityEngine.Shader.Find(meshs[i].material.shader.name);
            }
            if (doCallBack != null)
            {
                doCallBack(true, instance, userObject);
            }
        }
    }
    
	
	/// <summary>
	/// Loads every animation clip for a name synchronously and sets each clip to loop before adding
	/// it to a new AnimationData. The asset name is the last path segment with no prefix.
	/// </summary>
	public void LoadAnimationDirect(string animationFilename, ResourceManager.OnLoadAnimationFinishCallBack doCallBack)
	{
        string file = animationFilename.Remove(0, animationFilename.LastIndexOf("/") + 1);
        string package = FindResourcePackage(file);
        AnimationData aniData = null;
		if (null == package || package.Length == 0 || package.Contains("null"))
		{
			// For example, "dance" becomes "Meshes/dance", and LoadAll returns every AnimationClip
			// at that Resources path.
			animationFilename = "Meshes/" + animationFilename;
			UnityEngine.Object[] objects = Resources.LoadAll(animationFilename, typeof(AnimationClip));
			aniData = new AnimationData(0);
            foreach (UnityEngine.Object asset in objects)
			{
				AnimationClip clip = asset as AnimationClip;
				clip.wrapMode = WrapMode.Loop;
				aniData.AddAnimations(clip);
			}
		}
		else
		{
            if (File.Exists(package))
            {
			    AssetBundle bundle = AssetBundle.CreateFromFile(package);
                // Every asset in the bundle is loaded. Objects that are not AnimationClip fail the
                // as cast and are skipped below.
                UnityEngine.Object[] objects = bundle.LoadAllAssets();
                if (objects == null)
                {
                    Log.E("mAssetBundleCache not find bundle:" + animationFilename + " in " + package);
                }
                aniData = new AnimationData(0);
                foreach (UnityEngine.Object asset in objects)
                {
                    AnimationClip clip = asset as AnimationClip;
                    if (clip != null)
                    {
                        clip.wrapMode = WrapMode.Loop;
                        aniData.AddAnimations(clip);
                    }
                }
                // Unload(false) releases the bundle, and the clips already added remain valid.
                bundle.Unload(false);
            }
            else
            {
                Log.E("animation not found in " + package);
            }
		}
		// An AnimationData with no clips is reported as a failure, with a null result.
		if (aniData != null && aniData.animationLoop.Count == 0)
		{
			UnityEngine.Debug.LogError("[ Unity ] Resource not found: " + file);
			if (doCallBack != null)
			{
				doCallBack(false, null);
			}
		}
		else
		{
			if (doCallBack != null)
			{
				doCallBack(true, aniData);
			}
		}
	}

    /// <summary>
    /// Coroutine form of LoadAnimationDirect. For a package, it waits at the end of each frame
    /// while mAssetBundleState marks that package busy, then claims it before reading the file.
    /// </summary>
    private IEnumerator OnLoadAnimation(string animationFilename, OnLoadAnimationFinishCallBack doCallBack)
    {
        string file = animationFilename.Remove(0, animationFilename.LastIndexOf("/") + 1);
        string package = FindResourcePackage(file);
        WWW www = null;
        AnimationData aniData = null;
        if (null == package || package.Length == 0 || package.Contains("null"))
        {
            UnityEngine.Object[] objects = Resources.LoadAll(animationFilename, typeof(AnimationClip));
            aniData = new AnimationData(0);

            foreach (UnityEngine.Object asset in objects)
            {
                AnimationClip clip = asset as AnimationClip;
                clip.wrapMode = WrapMode.Loop;
                aniData.AddAnimations(clip);
            }
        }
        else
        {
            while (mAssetBundleState.ContainsKey(package) && mAssetBundleState[package] == true)
            {
                yield return new WaitForEndOfFrame();
            }
            // Claiming the package before the next yield makes any other caller that checks after
            // this point wait in the loop above.
            mAssetBundleState[package] = true;
            Log.E("load assetbundle = " + package);
            yield return new WaitForEndOfFrame();
            AssetBundle bundle = AssetBundle.CreateFromFile(package);
            AnimationClip[] objects = bundle.LoadAllAssets<AnimationClip>();

            if (objects == null)
            {
                Log.E("mAssetBundleCache not find bundle:" + animationFilename + " in " + package);
            }
            aniData = new AnimationData(0);
            for (int i = 0; i < objects.Length; i++)
            {
                objects[i].wrapMode = WrapMode.Loop;
                aniData.AddAnimations(objects[i]);
            }
            bundle.Unload(false);
        }
        if (aniData != null && aniData.animationLoop.Count == 0)
        {
            UnityEngine.Debug.LogError("[ Unity ] Resource not found: " + file);
            if (doCallBack != null)
            {
                doCallBack(false, null);
            }
        }
        else
        {
            if (doCallBack != null)
            {
                doCallBack(true, aniData);
            }
        }
        if (www != null)
        {
            www.assetBundle.Unload(false);
            www.Dispose();
        }
    }

    /// <summary>
    /// OnLoadAudio does not yield before it calls the callback, so the callback runs during
    /// StartCoroutine, before this method returns.
    /// </summary>
    public void LoadAudio(string audioFilename, OnLoadAudioFinishCallBack doCallBack)
    {
        FrameworkManager.Instance.StartCoroutine(OnLoadAudio(audioFilename, doCallBack));
    }

    private IEnumerator OnLoadAudio(string audioFilename, OnLoadAudioFinishCallBack doCallBack)
	{
		// Asset name is "ogg_" plus the last path segment: "Sound/click" gives "ogg_click".
		var ogg_file = "ogg_" + audioFilename.Remove(0, audioFilename.LastIndexOf("/") + 1);
		string package = FindResourcePackage(ogg_file);
        UnityEngine.Object loadedAudio = null;
		if (null == package || package.Length == 0 || package.Contains("null"))
		{
            loadedAudio = Resources.Load(audioFilename);
		}
		else
		{
            if (File.Exists(package))
            {
                AssetBundle bundle = AssetBundle.CreateFromFile (package);
                if (bundle != null)
                {
                    loadedAudio = bundle.LoadAsset (ogg_file, typeof(AudioClip));
                    // The clip stays loaded after Unload(false), so it can be handed to the
                    // callback below.
                    bundle.Unload (false);
                }
                else
                {
                    Log.E ("[ Unity ] Create asset bundle failed: " + package);
                }
            }
            else
            {
                Log.E("file not found:" + package);
            }
		}
		if (null == loadedAudio)
		{
			Log.E ("[ Unity ] Resource not found: " + audioFilename);
			if (doCallBack != null)
			{
				doCallBack(false, null);
			}
		}
		else
		{			
			if (doCallBack != null)
			{
				doCallBack(true, loadedAudio as AudioClip);
			}
		}
		// This yield comes after the callback has run and simply ends the coroutine.
		yield return false;
    }
    
    /// <summary>
    /// Yields once per frame until the helper reports open, then queries and calls back. If the
    /// helper never opens, the coroutine keeps waiting.
    /// </summary>
    private IEnumerator OnQuerySqlWithUserDataFinish(string sqlcommand, DBHelper dbhelper, ResourceManager.OnQuerySqlFinishCallBackWithUserData docallback, object userdata)
    {
        while (dbhelper.IsOpen == false)
        {
            yield return false;
        }

        if (docallback != null)
        {
            docallback(dbhelper.Query(sqlcommand), userdata);
        }
    }

    private IEnumerator OnQuerySqlFinish(string sqlcommand, DBHelper dbhelper, ResourceManager.OnQuerySqlFinishCallBack docallback)
    {
        while (dbhelper.IsOpen == false)
        {
            yield return false;
        }

        if (docallback != null)
        {
            docallback(dbhelper.Query(sqlcommand));
        }
    }

    /// <summary>
    /// Same wait as the query coroutines. The statement runs even when method is null; only the
    /// notification is skipped.
    /// </summary>
    private IEnumerator OnExecuteSqlFinish(string sqlcommand, DBHelper dbhelper, ResourceManager.OnExecuteSqlFinishCallBack method)
    {
        while (dbhelper.IsOpen == false)
        {
            yield return false;
        }

        dbhelper.ExecuteSql(sqlcommand);

        if (method != null)
        {
            method();
        }
    }

    /// <summary>
    /// All equipItems are equipped first, then all removItems are unequipped, so an item that
    /// appears in both lists ends up unequipped. Both lists must be non-null for the foreach loops.
    /// </summary>
    public void EquipItems(List<AvatarItem> removItems, List<AvatarItem> equipItems, GameObject gameobject)
    {
        
        foreach (AvatarItem item in equipItems)
        {
            item.Equip(gameobject);
        }
        foreach (AvatarItem item in removItems)
        {
            item.UnEquip(gameobject);
        }
        
    }

    public DBHelper getDBHelper()
    {
        return mDBHelper;
    }

    /// <summary>
    /// Only builds the path and does not check that the file exists. For example, user "u1" and
    /// character 7 give "&lt;documents&gt;/.customphoto/2/u1_ch007_t.png". The "000" format pads to
    /// three digits, while 1234 stays "1234".
    /// </summary>
    public string getCustomPhotoTexture(string userId, int characterId)
    {
        string folder = FrameworkManager.Instance.GetPathOfDocument();
        string table = "2";
        string fileNameEx = userId + "_ch" + characterId.ToString("000") + "_t.png";
        string filename = string.Format("{0}/.customphoto/{1}/{2}", folder, table, fileNameEx);
        return filename;
    }

    private string FindResourcePackage(string resourceName)
    {
        return null;
    }

    /// <summary>
    /// Returns the handle OnLoadTexture kept for this package path, or null if there is none.
    /// </summary>
    public WWW getWWW(string filename)
    {
        if (mKeepAccessBundle.ContainsKey(filename))
        {
            return mKeepAccessBundle[filename];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Removes the entry without disposing the handle; whoever holds it must dispose it.
    /// </summary>
    public void removeWWW(string filename)
    {
        mKeepAccessBundle.Remove(filename);
    }

    /// <summary>
    /// General key-value store that callers share through this manager.
    /// </summary>
    Dictionary<string, object> mCacheValue = new Dictionary<string, object>();
    public void SetValue(string key, object data)
    {
        // Removing first turns Add into an overwrite: setting "a" twice keeps only the second
        // value and throws no duplicate-key exception. A null key throws.
        mCacheValue.Remove(key);
        mCacheValue.Add(key, data);
    }

    /// <summary>
    /// Returns null both for a missing key and for a key stored with null, so callers cannot tell
    /// the two apart.
    /// </summary>
    public object GetValue(string key)
    {
        if (mCacheValue.ContainsKey(key))
        {
            return mCacheValue[key];
        }
        return null;
    }

    public void DestoryObject(string prefab)
    {

    }

    /// <summary>
    /// Chooses the VR or the normal folder from mVideoFramework.mIsVr and creates it if it is
    /// missing, so callers can write into the returned path straight away.
    /// </summary>
    public string getAutoSaveFolder()
    {
        string folder;
        if (FrameworkManager.Instance.mVideoFramework.mIsVr)
        {
            folder = FrameworkManager.VR_AUTO_SAVE_FOLDER;
        }
        else
        {
            folder = FrameworkManager.AUTO_SAVE_FOLDER;
        }
        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }
        return folder;
    }

    public string getAutoSaveFrsData()
    {
        // The Replace collapses a doubled separator; for example, a folder ending in "/" gives
        // ".../frs43.data" instead of "...//frs43.data".
        return (getAutoSaveFolder() + "/frs43.data").Replace("//", "/");
    }

    /// <summary>
    /// These shared key strings are static fields rather than const, so code can reassign them at
    /// runtime.
    /// </summary>
    public static string ID = "id";
    public static string PKGID = "pkgid";
    public static string TYPE = "type";
    public static string IDS = "ids";
    public static string PKGIDS = "pkgids";
    public static string TYPES = "types";
    public static string DEFAULT_ANIMTION = "default_animation";
    public static string DEFAULT_ACCESSORYS = "default_accessorys";
    public static string DEFAULT_MODEL = "default_character_model";
    public static string DEFAULT_FILTER = "default_filter";
    public static string DEFAULT_FILTER_MODEL = "default_filter_model";
    public static string DEFAULT_FILTER_PKGID = "default_filter_model_pkgid";
    public static string DEFAULT_ENV = "default_env";
    public static string DEFAULT_ENV_MODEL = "default_env_model";
    public static string DEFAULT_ENV_PKGID = "default_env_model_pkgid";
    public static string DEFAULT_PHOTO_ANIMATION = "photo_animation";

    public static string DEFAULT_ANIMATION_ID = "default_animation_id";
    public static string DEFAULT_ANIMATION_PKGID = "default_animation_pkgid";
    public static string DEFAULT_ANIMATION_TYPE = "default_animation_type";
    public static string DEFAULT_ACCESSORY_IDS = "default_accessory_ids";
    public static string DEFAULT_ACCESSORY_PKGIDS = "default_accessory_pkgids";
    public static string DEFAULT_MODEL_ID = "default_model_id";
    public static string DEFAULT_MODEL_PKGID = "default_model_pkgids";
    public static string DEFAULT_PHOTO_ANIMATION_IDS = "photo_animation_ids";
    public static string DEFAULT_PHOTO_ANIMATION_PKGIDS = "photo_animation_pkgids";
    public static string DEFAULT_PHOTO_ANIMATION_TYPES = "phot_animation_types";

    public static string FLIP_BUTTON = "filp_button";
    public static string TRASH_BUTTON = "trash_button";

    public static string VRVIDEOTEXTURE = "vrtexture";
    public static string VRFOCUS = "vrfocus";
    public static string VRMAIN = "vrmain";
    public static string MAINOBJECT = "mainobject";
    public static string VRBGTEXTURE = "vrbgtexture";

    public static string DRAW_TEXTURE = "draw_texture";
    public static string DRAW_CAMERA = "draw_camera";
    public static string DRAW_RENDERTEXTURE = "draw_rendertexture";

    /// <summary>
    /// Prefab cache for loadPrefabFromAssetbundle, keyed by the relative filepath. bundleCacheList
    /// holds the same keys with the newest insert at index 0.
    /// </summary>
    public Dictionary<string, UnityEngine.Object> bundlecache = new Dictionary<string,UnityEngine.Object>();
    public List<string> bundleCacheList = new List<string>();
    /// <summary>
    /// Animation cache for loadAnimationFromAssetbundle with the same keying. animationCatchList
    /// orders the keys newest first, and entries past 30 are evicted.
    /// </summary>
    public Dictionary<string, AnimationContent> animationCache = new Dictionary<string, AnimationContent>();
    public List<string> animationCatchList = new List<string>();

    public AssetBundleCache mAssetBundleCache = new AssetBundleCache();
    /// <summary>
    /// Per-package busy flags. true means a load from this package is under way; false or no entry
    /// means the package is free.
    /// </summary>
    private Dictionary<string, bool> mAssetBundleState = new Dictionary<string, bool>();
    public FaceTextureControl mFaceTextureControl = new FaceTextureControl();

    /// <summary>
    /// Holds an open asset bundle together with its clips, so a cached animation can be reloaded
    /// from the bundle. unLoad releases the bundle.
    /// </summary>
    public class AnimationContent
    {
        AnimationClip[] animtionObjects;
        AssetBundle mBundle;

        public AnimationContent(string filepath)
        {
            // If CreateFromFile fails, reload is skipped and the clips stay null, so getClips
            // returns null.
            mBundle = AssetBundle.CreateFromFile(filepath);
            if (mBundle != null)
            {
                reload();
            }
        }

        public void reload()
        {
            animtionObjects = mBundle.LoadAllAssets<AnimationClip>();
            if (animtionObjects != null)
            {
                for (int i = 0; i < animtionObjects.Length; i++)
                {
                    animtionObjects[i].wrapMode = WrapMode.Loop;
                }
            }
        }

        /// <summary>
        /// A null name on the first clip triggers a reload of all clips from the kept bundle before
        /// they are returned.
        /// </summary>
        public AnimationClip[] getClips()
        {
            if (animtionObjects != null && animtionObjects.Length > 0 )
            {
                if (animtionObjects[0].name == null)
                {
                    reload();
                }
            }
            return animtionObjects;
        }

        /// <summary>
        /// Unload(false) keeps the clips already handed out valid. Clearing mBundle afterwards
        /// stops a second call from unloading the bundle again.
        /// </summary>
        public void unLoad()
        {
            if (mBundle != null)
            {
                mBundle.Unload(false);
            }
            mBundle = null;
        }
    }

    public TextTexureManager mTextTextureManager = new TextTexureManager();

    /// <summary>
    /// Drops the cached prefab for this path, so the next cached load opens the bundle file again.
    /// </summary>
    public void removeCache(string filepath)
    {
        bundlecache.Remove(filepath);
    }

    /// <summary>
    /// Loads filepath from Resources and instantiates it synchronously. The callback always runs
    /// last, with success false and a null instance after onLoadFailed when either step fails.
    /// </summary>
    public void loadPrefabFromInside(string prefabname, string filepath, ResourceManager.OnLoadPrefabFinishCallBack doCallBack, object userObject, bool useCache)
    {
        UnityEngine.GameObject prefab = null;
        bool isSuccess = false;
        GameObject instance = null;
        prefab = UnityEngine.Resources.Load<UnityEngine.GameObject>(filepath);
        
        if (prefab == null)
        {
             Log.E("file not found:" + filepath);
             onLoadFailed(filepath);
        }
        else
        {
            instance = GameObject.Instantiate<GameObject>(prefab);
            if (instance != null)
            {
                isSuccess = true;
            }
            else
            {
                onLoadFailed(filepath);
            }
        }
        if (doCallBack != null)
        {
            doCallBack(isSuccess, instance, userObject);
        }
    }

    public void loadPrefabFromAssetbundle(string prefabname, string filepath, ResourceManager.OnLoadPrefabFinishCallBack doCallBack, object userObject, bool useCache)
    {
        UnityEngine.GameObject prefab = null;
        // For example, "pkg/" + "/" + "a/b.ab" gives "pkg//a/b.ab", which the Replace turns into
        // "pkg/a/b.ab".
        string abfile = (FrameworkManager.PACKAGE_FOLDER + @"/" + filepath).Replace("//", "/");
        GameObject instance = null;
        bool isSuccess = false;
        // The bundle file must exist on disk even when a cached prefab for this path is available.
        if (File.Exists(abfile) == true)
        {
            // A cache hit instantiates the stored prefab without opening the bundle and does not
            // move its key in bundleCacheList.
            if (bundlecache.ContainsKey(filepath))
            {
                prefab = bundlecache[filepath] as GameObject;
                instance = GameObject.Instantiate<GameObject>(prefab);
                MeshRenderer[] meshs = instance.GetComponentsInChildren<MeshRenderer>();
                for (int i = 0; i < meshs.Length; i++)
                {
                    meshs[i].material.shader = UnityEngine.Shader.Find(meshs[i].material.shader.name);
                }
                isSuccess = true;
            }
            else
            {
                AssetBundle bundle = AssetBundle.CreateFromFile(abfile);
                if (bundle != null)
                {
                    prefab = bundle.LoadAsset<GameObject>(prefabname);
                    if (prefab != null)
                    {
                        instance = GameObject.Instantiate<GameObject>(prefab);
                        MeshRenderer[] meshs = instance.GetComponentsInChildren<MeshRenderer>();
                        for (int i = 0; i < meshs.Length; i++)
                        {
                            meshs[i].material.shader = UnityEngine.Shader.Find(meshs[i].material.shader.name);
                        }
                        isSuccess = true;

                        // The path moves to the front of bundleCacheList and the prefab is stored.
                        // Because cache hits do not reorder the list, eviction follows insertion
                        // order: the 101st stored prefab pushes out the oldest one.
                        if (useCache && prefab != null)
                        {
                            bundleCacheList.Remove(filepath);
                            bundleCacheList.Insert(0, filepath);
                            bundlecache.Add(filepath, prefab);
                            if (bundlecache.Count > 100)
                            {
                                string removeFile = bundleCacheList[bundleCacheList.Count - 1];
                                bundleCacheList.Remove(removeFile);
                                bundlecache.Remove(removeFile);
                                Log.E("remove prefab cache");
                            }

                        }
                    }
                    else
                    {
                        onLoadFailed(filepath);
                    }
                    // The bundle is unloaded with false, so the cached prefab and the new instance
                    // stay usable.
                    bundle.Unload(false);
                    bundle = null;
                }
                else
                {
                    onLoadFailed(filepath);
                    Log.E("bundle not found prefab:" + prefabname + ":" + filepath);
                }
            }
        }
        else
        {
            Log.E("file not found!!" + abfile);
            onLoadFailed(filepath);
        }

        if (doCallBack != null)
        {
            doCallBack(isSuccess, instance, userObject);
        }

    }

    public void loadPrefabFromAssetbundle(string prefabname, string filepath, ResourceManager.OnLoadPrefabFinishCallBack doCallBack, object userObject)
    {
        loadPrefabFromAssetbundle(prefabname, filepath, doCallBack, userObject, false);
    }

    /// <summary>
    /// Returns the clips from a cached AnimationContent, or opens the bundle file into a new one.
    /// It then wraps the clips in an AnimationData and reports success only if at least one clip
    /// was added.
    /// </summary>
    public void loadAnimationFromAssetbundle(string animationName, string filepath, ResourceManager.OnLoadAnimationFinishCallBack doCallBack, bool usecache)
    {
        AnimationData aniData = null;
        AnimationClip[] objects = null;
        AnimationContent content = null;
        if (animationCache.ContainsKey(filepath))
        {
            objects = animationCache[filepath].getClips();
        }
        else
        {
            string animationPath = (FrameworkManager.PACKAGE_FOLDER + @"/" + filepath).Replace("//", "/");

            if (File.Exists(animationPath))
            {
                content = new AnimationContent(animationPath);
                objects = content.getClips();
                if (objects == null)
                {
                    onLoadFailed(filepath);
                    Log.E("mAssetBundleCache not find bundle:" + animationName + " in " + filepath);
                }
                else if (usecache == true)
                {
                    animationCatchList.Remove(filepath);
                    animationCatchList.Insert(0, filepath);
                    animationCache.Add(filepath, content);
                    // When the cache holds more than 30 entries, the last key is evicted and its
                    // bundle unloaded. For example, the 31st insert removes the oldest path.
                    if (animationCatchList.Count > 30)
                    {
                        string removeFile = animationCatchList[animationCatchList.Count - 1];
                        AnimationContent removeContent = animationCache[removeFile];
                        animationCatchList.Remove(removeFile);
                        animationCache.Remove(removeFile);
                        removeContent.unLoad();
                        Log.E("remove animation cache" + removeFile);
                    }
                }
            }


        }
        if (objects != null)
        {
            aniData = new AnimationData(0);
            for (int i = 0; i < objects.Length; i++)
            {
                aniData.AddAnimations(objects[i]);
            }
        }
        // A missing file leaves objects null and aniData null, so it is reported here as a
        // failure.
        if (aniData == null || aniData.animationLoop.Count == 0)
        {
            UnityEngine.Debug.LogError("[ Unity ] Resource not found: " + animationName);
            if (doCallBack != null)
            {
                doCallBack(false, null);
            }
        }
        else
        {
            if (doCallBack != null)
            {
                doCallBack(true, aniData);
            }
        }
    }

    public void loadAnimationFromAssetbundle(string animationName, string filepath, ResourceManager.OnLoadAnimationFinishCallBack doCallBack)
    {
        // This overload caches by default, whereas the four-argument prefab overload passes false.
        loadAnimationFromAssetbundle(animationName, filepath, doCallBack, true);
    }

    /// <summary>
    /// If the state machine has a current state, that state's onError runs first; the native side
    /// is then told which file failed.
    /// </summary>
    public void onLoadFailed(string filename)
    {
        if (FrameworkManager.Instance.mStateMachine.CurrentState != null)
        {
            FrameworkManager.Instance.mStateMachine.CurrentState.onError();

        }
        XcodeToUnity.OnLoadAssetbundleFailed(filename);
    }

    IEnumerator OnLoadWWWTexture(string url, OnLoadTextureFinishCallBack doCallBack, object userData)
    {
        WWW www = new WWW(url);
        yield return www;

        if (www.error != null)
        {
            Log.E("www error = " + www.error);
            doCallBack(false, www.texture, userData);

        }
        else
        {
            doCallBack(true, www.texture, userData);
            www.Dispose();
        }
    }

    /// <summary>
    /// The callback arrives from the coroutine once the download finishes. It is called without a
    /// null check, so it must not be null.
    /// </summary>
    public void LoadWWWTexture(string url, OnLoadTextureFinishCallBack callBack, object userData)
    {
        FrameworkManager.Instance.StartCoroutine(OnLoadWWWTexture(url, callBack, userData));
    }
}
