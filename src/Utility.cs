using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Shared helpers: the replacement shaders, layers, the "x,y,z" vector form of the saved data,
/// md5 names, frame bytes, character names, and the touch and VR angle math.
/// </summary>
public static class Utility
{
	public static Shader colorspaceYUV;
	public static Shader unlitTextureShader;
	public static Shader alphaBlendingShader;
	public static Shader alphaTestingShader;
	/// <summary>
	/// Mirrored effect shaders: 0 transparent, 1 alpha test, 2 illumination.
	/// </summary>
	public static Shader[] mEffectshaders;

	private static byte[] mFrameBytes;
	private static CheckTimeWait mCheckTimeWait = new CheckTimeWait();

	/// <summary>
	/// The mirrored (x scale -1) models need the cull-off versions of their shaders.
	/// </summary>
	public static void InitShader()
	{
		colorspaceYUV = Shader.Find("Color Space/YCrCbtoRGB");
		unlitTextureShader = Shader.Find("Unlit/Texture");
		alphaBlendingShader = Shader.Find("UtwCustom/AlphaControl CullOff Transparency");
		alphaTestingShader = Shader.Find("UtwCustom/Simple CullOff AlphaTest");
		mEffectshaders = new Shader[] { alphaBlendingShader, alphaTestingShader, Shader.Find("UtwCustom/IlluminationControl") };
	}

	/// <summary>
	/// Sets the layer of the object and of all its children.
	/// </summary>
	public static void SetGameObjectLayer(this GameObject gameObject, int layer)
	{
		if (gameObject == null)
			return;
		gameObject.layer = layer;
		Transform transform = gameObject.transform;
		for (int i = 0; i < transform.childCount; i++) {
			SetGameObjectLayer(transform.GetChild(i).gameObject, layer);
		}
	}

	/// <summary>
	/// Reads the "x,y,z" form that Vector3ToString writes.
	/// </summary>
	public static Vector3 ParserToVector3(string value)
	{
		string[] parts = value.Split(',');
		return new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture),
		                   float.Parse(parts[1], CultureInfo.InvariantCulture),
		                   float.Parse(parts[2], CultureInfo.InvariantCulture));
	}

	public static string Vector3ToString(Vector3 value)
	{
		return value.x.ToString(CultureInfo.InvariantCulture) + ","
			+ value.y.ToString(CultureInfo.InvariantCulture) + ","
			+ value.z.ToString(CultureInfo.InvariantCulture);
	}

	public static string Md5Sum(string value)
	{
		return Md5Sum(Encoding.UTF8.GetBytes(value));
	}

	/// <summary>
	/// Lowercase hex of the md5 hash.
	/// </summary>
	public static string Md5Sum(byte[] bytes)
	{
		byte[] hash;
		using (MD5 md5 = MD5.Create()) {
			hash = md5.ComputeHash(bytes);
		}
		StringBuilder builder = new StringBuilder();
		for (int i = 0; i < hash.Length; i++) {
			builder.Append(hash[i].ToString("x2"));
		}
		return builder.ToString();
	}

	/// <summary>
	/// RGBA bytes of the pixels. The buffer is reused from frame to frame while the size stays,
	/// until clearFrameBytes releases it at the end of an export.
	/// </summary>
	public static byte[] Color32ArrayToByteArray(Color32[] colors)
	{
		if (mFrameBytes == null || mFrameBytes.Length != colors.Length * 4)
			mFrameBytes = new byte[colors.Length * 4];
		for (int i = 0; i < colors.Length; i++) {
			mFrameBytes[i * 4] = colors[i].r;
			mFrameBytes[i * 4 + 1] = colors[i].g;
			mFrameBytes[i * 4 + 2] = colors[i].b;
			mFrameBytes[i * 4 + 3] = colors[i].a;
		}
		return mFrameBytes;
	}

	public static void clearFrameBytes()
	{
		mFrameBytes = null;
	}

	public static CheckTimeWait getCheckTimeWait()
	{
		return mCheckTimeWait;
	}

	/// <summary>
	/// Name of the character the object belongs to, "character_&lt;stickerId&gt;_&lt;position&gt;",
	/// found from the object up through its parents; null when it is in no character.
	/// </summary>
	public static string getChatacterName(GameObject gameObject)
	{
		GameObject character = findCharacter(gameObject);
		return character == null ? null : character.name;
	}

	/// <summary>
	/// The character object the object belongs to; an object in no character is given back as it is.
	/// </summary>
	public static GameObject getCharacterGameObject(GameObject gameObject)
	{
		GameObject character = findCharacter(gameObject);
		return character == null ? gameObject : character;
	}

	private static GameObject findCharacter(GameObject gameObject)
	{
		Transform transform = gameObject.transform;
		while (transform != null && !transform.name.StartsWith("character_")) {
			transform = transform.parent;
		}
		return transform == null ? null : transform.gameObject;
	}

	public static VR_BGMODEL getVRModelById(int id)
	{
		return Enum.IsDefined(typeof(VR_BGMODEL), id) ? (VR_BGMODEL)id : VR_BGMODEL.VR_UNKNOW;
	}

	public static int getVRModelId(VR_BGMODEL model)
	{
		return (int)model;
	}

	/// <summary>
	/// Screen position to the viewport position of the portrait picture: the screen quad shows
	/// the picture turned by the orientation (the uvs of CheckRotationEvent.setUVS).
	/// </summary>
	public static Vector3 getViewPos(Camera camera, Vector3 pos, ScreenOrientation orientation)
	{
		Vector3 view = camera.ScreenToViewportPoint(pos);
		switch (orientation) {
		case ScreenOrientation.LandscapeLeft:
			return new Vector3(view.y, 1 - view.x, view.z);
		case ScreenOrientation.LandscapeRight:
			return new Vector3(1 - view.y, view.x, view.z);
		case ScreenOrientation.PortraitUpsideDown:
			return new Vector3(1 - view.x, 1 - view.y, view.z);
		}
		return view;
	}

	public static RaycastHit[] getHitObjectsFromViewPos(Camera camera, Vector3 viewPos)
	{
		return Physics.RaycastAll(camera.ViewportPointToRay(viewPos));
	}

	public static bool HitObject(Camera camera, Vector3 screenPos, out RaycastHit hit)
	{
		return Physics.Raycast(camera.ScreenPointToRay(screenPos), out hit);
	}

	/// <summary>
	/// The position as a part of the camera's view, 0 to 1 on each side.
	/// </summary>
	public static Vector3 PosToScalePos(Camera camera, Vector3 pos)
	{
		return camera.WorldToViewportPoint(pos);
	}

	/// <summary>
	/// An x or y at depth z moved to depth newZ so it stays at the same place on screen (the camera
	/// looks from the origin).
	/// </summary>
	public static float getFarPos(float z, float value, float newZ)
	{
		return value * newZ / z;
	}

	/// <summary>
	/// Horizontal field of view in degrees (Camera.fieldOfView is the vertical one).
	/// </summary>
	public static float getCurrentScreenFov(Camera camera)
	{
		double half = camera.fieldOfView * 0.5f * Mathf.Deg2Rad;
		return (float)(2 * Math.Atan(Math.Tan(half) * camera.aspect)) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// Direction of a yaw angle on the x-z plane; the cross product's y of two of them is
	/// sin(first - second).
	/// </summary>
	public static Vector3 degreeToVector(float degree)
	{
		float rad = degree * Mathf.Deg2Rad;
		return new Vector3(Mathf.Cos(rad), 0, Mathf.Sin(rad));
	}

	/// <summary>
	/// Angle in degrees between the two directions, from their dot product.
	/// </summary>
	public static float dot(Vector3 from, Vector3 to)
	{
		return Vector3.Angle(from, to);
	}

	/// <summary>
	/// Whether turning from the first direction to the second the way the degrees grow takes more
	/// than 180 degrees.
	/// </summary>
	public static bool check_angle_more180(Vector3 from, Vector3 to)
	{
		double angle = (Math.Atan2(to.z, to.x) - Math.Atan2(from.z, from.x)) * Mathf.Rad2Deg;
		if (angle < 0)
			angle += 360;
		return angle > 180;
	}

	/// <summary>
	/// Sets the video background back to play from its first frame to its end (-1), as a new
	/// background does.
	/// </summary>
	public static void resetVideoToDefault()
	{
		SceneManager sceneManager = FrameworkManager.Instance.mSceneManager;
		sceneManager.mVBGStartTime = 0;
		sceneManager.mVBGEndTime = -1;
		sceneManager.mVBGFrame = 0;
		sceneManager.sendBeginFrame = 0;
		sceneManager.sendEndFrame = -1;
		sceneManager.sendCurrentFrame = 0;
	}
}
