// Stand-in for Unity's Input: touches, keys and gyro come from the host (stand-in-only setters).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public enum DeviceOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		FaceUp = 5,
		FaceDown = 6
	}

	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Escape = 27,
		Space = 32
	}

	public struct Touch
	{
		int mFingerId;
		TouchPhase mPhase;
		Vector2 mPosition;
		Vector2 mDeltaPosition;

		public Touch(int fingerId, TouchPhase phase, Vector2 position)
		{
			mFingerId = fingerId;
			mPhase = phase;
			mPosition = position;
			mDeltaPosition = Vector2.zero;
		}

		public int fingerId { get { return mFingerId; } }
		public TouchPhase phase { get { return mPhase; } internal set { mPhase = value; } }
		public Vector2 position { get { return mPosition; } }
		public Vector2 deltaPosition { get { return mDeltaPosition; } internal set { mDeltaPosition = value; } }
	}

	public class Gyroscope
	{
		public bool enabled { get; set; }
		public Quaternion attitude { get; internal set; } = Quaternion.identity;
	}

	// Not static: the code takes it as a parameter type.
	public class Input
	{
		static Touch[] sTouches = new Touch[0];
		static readonly Gyroscope sGyro = new Gyroscope();
		static KeyCode sKeyDown = KeyCode.None;
		static DeviceOrientation sOrientation = DeviceOrientation.Portrait;

		public static Touch[] touches { get { return (Touch[])sTouches.Clone(); } }
		public static int touchCount { get { return sTouches.Length; } }
		public static Touch GetTouch(int index) { return sTouches[index]; }

		public static DeviceOrientation deviceOrientation { get { return sOrientation; } }
		public static Gyroscope gyro { get { return sGyro; } }

		// The first touch also acts as mouse button 0, as on a device.
		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && sTouches.Length > 0 && sTouches[0].phase == TouchPhase.Began;
		}
		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && sTouches.Length > 0
				&& (sTouches[0].phase == TouchPhase.Ended || sTouches[0].phase == TouchPhase.Canceled);
		}

		// "Mouse X"/"Mouse Y": the first touch's move this frame, at the default sensitivity 0.1.
		public static float GetAxis(string axisName)
		{
			Vector2 d = sTouches.Length > 0 ? sTouches[0].deltaPosition : Vector2.zero;
			if (axisName == "Mouse X") return d.x * 0.1f;
			if (axisName == "Mouse Y") return d.y * 0.1f;
			throw new ArgumentException("Input Axis " + axisName + " is not setup.");
		}

		// The device has no keyboard; its back button is Escape, pressed for one frame by the host.
		public static bool GetKey(KeyCode key) { return key != KeyCode.None && key == sKeyDown; }
		public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && key == sKeyDown; }

		// Stand-in only: the touches of the coming frame. A finger that was down already gets its move
		// as deltaPosition; fingers not named keep their state. No touches at all lifts every finger.
		public static void SetTouches(params Touch[] t)
		{
			if (t == null || t.Length == 0)
			{
				sTouches = new Touch[0];
				return;
			}
			List<Touch> next = new List<Touch>(sTouches);
			foreach (Touch n in t)
			{
				Touch c = n;
				int i = next.FindIndex(o => o.fingerId == n.fingerId);
				if (i >= 0)
				{
					c.deltaPosition = n.position - next[i].position;
					next[i] = c;
				}
				else
					next.Add(c);
			}
			sTouches = next.ToArray();
		}

		// Stand-in only: a key pressed in the coming frame.
		public static void SetKeyDown(KeyCode key) { sKeyDown = key; }
		public static void SetDeviceOrientation(DeviceOrientation o) { sOrientation = o; }
		public static void SetGyroAttitude(Quaternion q) { sGyro.attitude = q; }

		// Called by the Player after each frame: ended fingers lift, the others hold still.
		internal static void EndFrame()
		{
			sKeyDown = KeyCode.None;
			List<Touch> next = new List<Touch>();
			foreach (Touch old in sTouches)
			{
				if (old.phase == TouchPhase.Ended || old.phase == TouchPhase.Canceled)
					continue;
				Touch s = old;
				s.phase = TouchPhase.Stationary;
				s.deltaPosition = Vector2.zero;
				next.Add(s);
			}
			sTouches = next.ToArray();
		}

		internal static void Reset()
		{
			sTouches = new Touch[0];
			sKeyDown = KeyCode.None;
			sOrientation = DeviceOrientation.Portrait;
			sGyro.enabled = false;
			sGyro.attitude = Quaternion.identity;
		}
	}
}
