// Stand-in for the Unity player and the Android app: starts the program on a data folder and relays commands from standard input.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	// dotnet run --project stubs/Host -- <data folder>
	// Input lines: "Method {json}", "touch began|moved|ended x y [finger]", "gyro x y z", "key Escape", "orientation LandscapeLeft", "pause|focus true|false", "wait N"; '#' starts a comment.
	public static int Main(string[] args)
	{
		if (args.Length < 1)
		{
			Console.Error.WriteLine("usage: Host <data folder>");
			return 2;
		}
		HostScene.Start(args[0]);

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words[0] == "wait")
			{
				HostScene.Step(int.Parse(words[1]));
			}
			else if (words[0] == "key")
			{
				// A key for the next frame: Escape is the device's back button.
				Input.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
			}
			else if (words[0] == "gyro")
			{
				// The device's attitude (the head pose in VR) as Euler angles in degrees.
				Input.SetGyroAttitude(Quaternion.Euler(Number(words[1]), Number(words[2]), Number(words[3])));
			}
			else if (words[0] == "orientation")
			{
				// How the device is held: Portrait, LandscapeLeft, LandscapeRight, ...
				Input.SetDeviceOrientation((DeviceOrientation)Enum.Parse(typeof(DeviceOrientation), words[1], true));
			}
			else if (words[0] == "pause" || words[0] == "focus")
			{
				// The app goes to the background and back ("pause true|false"), or loses and gets the focus.
				if (words[0] == "pause")
					Player.ApplicationPause(bool.Parse(words[1]));
				else
					Player.ApplicationFocus(bool.Parse(words[1]));
			}
			else if (words[0] == "touch")
			{
				int finger = words.Length > 4 ? int.Parse(words[4]) : 0;
				HostScene.Touch(words[1], Number(words[2]), Number(words[3]), finger);
			}
			else
			{
				int space = line.IndexOf(' ');
				HostScene.Send(space < 0 ? line : line.Substring(0, space), space < 0 ? string.Empty : line.Substring(space + 1).Trim());
			}
		}
		// One more second of frames.
		HostScene.Step(Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
		return 0;
	}

	static float Number(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}
}
