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
		// The device's screen, portrait.
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
		public static ScreenOrientation orientation { get { return ScreenOrientation.Portrait; } }
		public static bool fullScreen { get; set; } = true;
	}

	public static class Application
	{
		// -1: the platform's default rate (the Player steps 1/30 s then).
		public static int targetFrameRate { get; set; } = -1;
		public static string dataPath { get; } = Path.Combine(AppContext.BaseDirectory, "Data");

		// There are no engine scenes: loading a level only logs its name.
		public static void LoadLevel(string name)
		{
			Debug.Log("LoadLevel " + name + " (no engine scenes in the stand-in)");
		}

		internal static void Reset()
		{
			targetFrameRate = -1;
		}
	}
}
