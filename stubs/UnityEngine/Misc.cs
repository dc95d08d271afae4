// Stand-in for Unity's GUI, GL, LayerMask, engine enums and script attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Immediate-mode GUI draws nothing: no button is ever pressed and a text field keeps its text.
	public static class GUI
	{
		public static bool Button(Rect position, string text) { return false; }
		public static void Label(Rect position, string text) { }
		public static string TextField(Rect position, string text) { return text; }
	}

	// Nothing is rasterised: GL calls only keep the matrix stack balanced.
	public static class GL
	{
		public const int QUADS = 7;
		static int sDepth;

		public static void PushMatrix() { sDepth++; }
		public static void PopMatrix()
		{
			if (sDepth == 0) throw new InvalidOperationException("GL.PopMatrix: matrix stack empty");
			sDepth--;
		}
		public static void LoadOrtho() { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void TexCoord2(float x, float y) { }
		public static void Vertex3(float x, float y, float z) { }
	}

	public struct LayerMask
	{
		// Unity's built-in layers, then the project's own from 8 on.
		static readonly string[] sNames = {
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Hide", "photo", "Second", "vr", "left", "right", "SecondCamera"
		};

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			return Array.IndexOf(sNames, layerName);
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < sNames.Length ? sNames[layer] : "";
		}
	}

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, RGB565 = 4, Default = 7 }
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		/// <summary>
		/// The menu name is dropped here, while Unity's attribute keeps it in its componentMenu
		/// property.
		/// </summary>
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		/// <summary>
		/// Only the one-type form exists here, while Unity also accepts two or three required
		/// types, kept in m_Type1 and m_Type2.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
