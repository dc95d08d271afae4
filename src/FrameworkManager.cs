/*
 * Hosts one Unity component that builds the app's subsystems, keeps them in a list, and passes
 * Unity's per-frame callbacks on to registered handlers. Awake stores the component as the static
 * Instance, so reading Instance before any Awake has run throws. Start then creates the subsystems
 * and initializes them in a fixed order, with config first. Update fires the update handlers. When
 * no video is playing or recording, and at least UNLOAD_ASSET_PERIOD seconds have passed since the
 * last unload began, it also starts a coroutine that unloads unused assets and collects garbage.
 * OnDestroy calls Destroy on each loaded subsystem.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

[AddComponentMenu("MELNOVIA/FrameworkManager")]
public class FrameworkManager :MonoBehaviour {

	/// <summary>
	/// Read once when the class is initialized, so later resolution changes are not reflected here.
	/// </summary>
	public static int ScreenWidth = Screen.width; 
	public static int ScreenHeight = Screen.height; 

	private static FrameworkManager _Instance = null;

	const float UNLOAD_ASSET_PERIOD = 100;

	public static String CUSTOM_SCENE;

	public delegate void UnityUpdateEventHandler();
	private event UnityUpdateEventHandler UnityUpdate;
	private event UnityUpdateEventHandler UnityOnGui;
	private List<Framework> mFrameworks;
	public static string mCatchFolder = string.Empty; 
	public static string DB_FOLDER = null;
	public static string PACKAGE_FOLDER = null;
	public static string AUTO_SAVE_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/autosave/";
	public static string VR_AUTO_SAVE_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/vr_autosave/";

	float mLastUnloadUnusedAssetsTime;
	bool mIsUnloading;
	
	// Framework
	public ResourceManager mResourceManager;
	public SceneManager mSceneManager;
	public StateMachine mStateMachine;
	public VideoFramework mVideoFramework;
	public StickerManager mStickerFramework;

	public static FrameworkManager Instance
	{
		get 
		{
			if (_Instance == null)
			{
				throw new Exception("[ Unity ] FrameworkLoader is missing");
			}
			return _Instance;
		}
	}
	
	void Awake()
	{
		_Instance = this;
	}
	
	void Start()
	{
		mFrameworks = new List<Framework>();
		LoadFrameworks ();
	}
	
	void Update()
	{
		if (UnityUpdate != null) 
		{
			UnityUpdate();
		}

		// Example: the last unload began at 30s, so at Time.time 130.5 the gap is over 100 and an
		// unload starts, unless the video framework is playing or recording.
		if (Time.time - 	mLastUnloadUnusedAssetsTime > UNLOAD_ASSET_PERIOD && !mVideoFramework.mIsPlay && !mVideoFramework.mIsRecord) {
			UnloadUnusedAssets();
		}
	}

	void OnGUI()
	{
		if (UnityOnGui != null)
		{
			UnityOnGui();
		}		
	}
	
	void OnDestroy()
	{
		foreach (Framework f in mFrameworks)
		{
			f.Destroy();
		}

		Destroy(gameObject);
	}

	void LoadFrameworks()
	{
		mResourceManager = new ResourceManager();
		mSceneManager = new SceneManager();
		mStateMachine = new StateMachine();
		mVideoFramework = new VideoFramework();
		mStickerFramework = new StickerManager ();

		// Init calls run one after another in this order; ConfigLoader has no field and is
		// reachable only through mFrameworks.
		LoadFramework(new ConfigLoader());
		LoadFramework(mResourceManager);
		LoadFramework(mSceneManager);
		LoadFramework(mStateMachine);
		LoadFramework(mVideoFramework);
		LoadFramework(mStickerFramework);
	}
	
	void LoadFramework (Framework framework)
	{
		// Init runs before Add, so a subsystem whose Init throws never enters mFrameworks and is
		// skipped by OnDestroy.
		framework.Init ();
		mFrameworks.Add(framework);
	}
	
	void UnloadFramework(Framework framework)
	{
		framework.Destroy();
		mFrameworks.Remove(framework);
	}

	public void Reload()
	{
		Application.LoadLevel ("Dorrefen");
	}


	/// <summary>
	/// Handlers run from Update every frame until removed with UnRegisterUpdate.
	/// </summary>
	public void RegisterUpdate(UnityUpdateEventHandler onUpdate)
	{
		UnityUpdate += onUpdate;
	}
	
	public void UnRegisterUpdate(UnityUpdateEventHandler onUpdate)
	{
		UnityUpdate -= onUpdate;
	}
	
	public void RegisterOnGui(UnityUpdateEventHandler onGui)
	{
		UnityOnGui += onGui;
	}
	
	public void UnRegisterOnGui(UnityUpdateEventHandler onGui)
	{
		UnityOnGui -= onGui;
	}	

	public void UnloadUnusedAssets()
	{
		// The coroutine sets mIsUnloading before its first yield, so a second call in the same
		// frame already sees the flag and returns.
		if (mIsUnloading)
			return ;
		
		StartCoroutine(_UnloadUnusedAssets());
	}

	IEnumerator _UnloadUnusedAssets()
	{
		if (mIsUnloading)
			yield break;
		
		mIsUnloading = true;
		// The time is stamped when unloading starts, so the period counts from the start, not the
		// end.
		mLastUnloadUnusedAssetsTime = Time.time;
		
		yield return Resources.UnloadUnusedAssets();
		
		// Runs only after Unity's unload completes, because the yield waits on its operation.
		GC.Collect();
		

		mIsUnloading = false;
	}

	public string GetPathOfDocument()
	{
		string path = PACKAGE_FOLDER;
		
		// Creates PACKAGE_FOLDER when it is missing; GetPathOfPackage returns the same value
		// without this check.
		if (!Directory.Exists(path)) {
			Log.E("need to create directory !!!"+path);
			Directory.CreateDirectory(path);
		}
		
		return path;
	}



	public string GetPathOfPackage()
	{
		return PACKAGE_FOLDER;
	}






}
