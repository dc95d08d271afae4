// Stand-in for Unity's Time, Screen and Application: values the Player sets each frame.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Reset()
		{
			time = 0f;
			deltaTime = 0f;
			unscaledDeltaTime = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 720;
		public static int height { get; internal set; } = 1280;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool fullScreen { get; set; } = true;

		// Player.SetScreen: the orientation follows the shape.
		internal static void Set(int w, int h)
		{
			width = w;
			height = h;
			orientation = w > h ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
		}

		internal static void Reset()
		{
			Set(720, 1280);
			fullScreen = true;
		}
	}

	public static class Application
	{
		// -1: the platform's default rate (the Player steps 1/30 s then).
		public static int targetFrameRate { get; set; } = -1;
		public static string dataPath { get; internal set; } = Path.Combine(AppContext.BaseDirectory, "Data");
		public static string loadedLevelName { get; private set; } = "";

		// There are no engine scenes: loading a level only records its name.
		public static void LoadLevel(string name)
		{
			loadedLevelName = name;
			Debug.Log("LoadLevel " + name + " (no engine scenes in the stand-in)");
		}

		internal static void Reset()
		{
			targetFrameRate = -1;
			loadedLevelName = "";
		}
	}
}
