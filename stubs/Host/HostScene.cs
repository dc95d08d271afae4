// Stand-in for the Unity scene and the Android app's start: builds the scene's objects, sends InitResourceManager, relays host commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using com.bravenix.moment.framework.unity;

public static class HostScene
{
	// The object the Android app's UnitySendMessage names.
	public const string Receiver = "XcodeToUnity";
	const int MaxStartFrames = 300;

	/// <summary>
	/// Starts the program on a data folder (db/, packages/, custom_scene/, autosave/, made when
	/// missing) and returns once OnUnity3dReady came back. An init.json in the folder holds further
	/// InitResourceManager keys the Android app sends (default_character_model, default_animation, ...);
	/// a videoinfo.json the post information of its VR videos.
	/// </summary>
	public static void Start(string dataFolder)
	{
		Player.Reset();
		UnityToAndroid.Reset();
		string root = Path.GetFullPath(dataFolder);

		new GameObject("FrameworkManager").AddComponent<FrameworkManager>();
		new GameObject(Receiver).AddComponent<XcodeToUnity>();
		GameObject screen = new GameObject("ScreenRender");
		screen.AddComponent<MeshFilter>();
		// The scene gives it a material; the merge editor puts its render texture on it.
		screen.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Texture"));
		GameObject events = new GameObject("EventSystem");
		events.AddComponent<EventSystem>();
		events.AddComponent<TouchInputModule>();
		events.AddComponent<StandaloneInputModule>();
		events.AddComponent<GazeInputModule>();
		new GameObject("UIManager").AddComponent<UIManager>();
		new GameObject("MobileMovieTexture");
		// FrameworkManager.Start loads the frameworks that InitResourceManager uses.
		Player.Step();

		Dictionary<string, object> init = new Dictionary<string, object>();
		string extra = Path.Combine(root, "init.json");
		if (File.Exists(extra))
		{
			foreach (KeyValuePair<string, JsonElement> p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(extra)))
				init[p.Key] = p.Value;
		}
		// What the app knows of each VR video (videoid -> {"isvr":..,"scene_angle":..}), for onGetVideoInfo.
		string infos = Path.Combine(root, "videoinfo.json");
		if (File.Exists(infos))
		{
			foreach (KeyValuePair<string, JsonElement> p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(infos)))
				UnityToAndroid.VideoInfos[p.Key] = p.Value.GetRawText();
		}
		// The code joins file names straight onto the package folder, so it ends with '/'; it puts
		// its own '/' after the custom scene folder (StateData compares paths built that way).
		init["dbpath"] = Folder(root, "db") + "/";
		init["packagepath"] = Folder(root, "packages") + "/";
		init["custom_scene_path"] = Folder(root, "custom_scene");
		init["auto_save_path"] = Folder(root, "autosave") + "/";
		// The app's cache: the export's merged sound goes there.
		init["catch_folder"] = Folder(root, "catch");
		init["class"] = typeof(UnityToAndroid).FullName;
		Send("InitResourceManager", JsonSerializer.Serialize(init));

		for (int i = 0; i < MaxStartFrames && !Called("OnUnity3dReady"); i++)
			Player.Step();
		if (!Called("OnUnity3dReady"))
			throw new Exception("OnUnity3dReady did not come back within " + MaxStartFrames + " frames");
	}

	static string Folder(string root, string name)
	{
		string path = Path.Combine(root, name);
		Directory.CreateDirectory(path);
		return path;
	}

	static bool Called(string name)
	{
		return UnityToAndroid.Calls.Exists(c => c.Name == name);
	}

	// UnitySendMessage(Receiver, method, json).
	public static void Send(string method, string json)
	{
		// The app keeps the face it gives a character, and answers onInitFaceData with it.
		if (method == "ChangeCharacterFace")
		{
			JsonElement face = JsonDocument.Parse(json).RootElement;
			UnityToAndroid.Faces[face.GetProperty("characterId").ToString()] = face.GetProperty("facedata").ToString();
		}
		Player.SendMessage(Receiver, method, json);
	}

	public static void Step(int frames)
	{
		for (int i = 0; i < frames; i++)
			Player.Step();
	}

	// A touch for the coming frame: phase began, moved or ended; x, y in screen pixels.
	public static void Touch(string phase, float x, float y, int finger)
	{
		TouchPhase p = (TouchPhase)Enum.Parse(typeof(TouchPhase), phase, true);
		Input.SetTouches(new UnityEngine.Touch(finger, p, new Vector2(x, y)));
	}
}
