// Stand-in for Unity's Texture, Texture2D, RenderTexture, Shader, Material and Mesh: state and pixel buffers, no GPU.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Texture : Object
	{
		static int sNextNativeId = 1;

		internal int mWidth;
		internal int mHeight;
		internal int mNativeId = sNextNativeId++;
		// Row 0 is the bottom row, as in Unity.
		internal Color32[] mPixels = new Color32[0];

		public virtual int width
		{
			get { return mWidth; }
			set { throw new NotSupportedException("Texture.width can't be set on " + GetType().Name); }
		}

		public virtual int height
		{
			get { return mHeight; }
			set { throw new NotSupportedException("Texture.height can't be set on " + GetType().Name); }
		}

		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;

		public Vector2 texelSize
		{
			get { return new Vector2(mWidth > 0 ? 1f / mWidth : 0f, mHeight > 0 ? 1f / mHeight : 0f); }
		}

		// The id the native side would bind: distinct for every texture.
		public int GetNativeTextureID()
		{
			return mNativeId;
		}

		internal void Allocate(int w, int h)
		{
			mWidth = w;
			mHeight = h;
			mPixels = new Color32[w * h];
		}

		internal override Object CloneObject()
		{
			Texture t = (Texture)base.CloneObject();
			t.mPixels = (Color32[])mPixels.Clone();
			t.mNativeId = sNextNativeId++;
			return t;
		}
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			if (width < 0 || height < 0)
				throw new ArgumentException("Texture2D: negative size " + width + "x" + height);
			// The mipmap and linear arguments are ignored here, unlike Unity, where they set
			// whether a mip chain is made and whether the data is read as linear rather than sRGB.
			this.format = format;
			Allocate(width, height);
			if (!HasAlpha)
				Fill(new Color32(0, 0, 0, 255));
		}

		public TextureFormat format { get; private set; }

		bool HasAlpha
		{
			get { return format != TextureFormat.RGB24 && format != TextureFormat.RGB565; }
		}

		void Fill(Color32 c)
		{
			for (int i = 0; i < mPixels.Length; i++)
				mPixels[i] = c;
		}

		Color32 Store(Color32 c)
		{
			if (!HasAlpha) c.a = 255;
			return c;
		}

		public void SetPixel(int x, int y, Color color)
		{
			// A coordinate outside the texture is dropped here, unlike Unity, where SetPixel
			// repeats or clamps it according to the texture's wrap mode.
			if (x < 0 || y < 0 || x >= mWidth || y >= mHeight)
				return;
			mPixels[y * mWidth + x] = Store(color);
		}

		public void SetPixels32(Color32[] colors)
		{
			SetPixels32(0, 0, mWidth, mHeight, colors);
		}

		// Writes a blockWidth x blockHeight block, row by row from the bottom, at (x, y).
		public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
		{
			if (colors == null)
				throw new ArgumentNullException("colors");
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > mWidth || y + blockHeight > mHeight)
				throw new ArgumentException("Texture2D.SetPixels32: block is outside the texture");
			if (colors.Length < blockWidth * blockHeight)
				throw new ArgumentException("Texture2D.SetPixels32: size of data to be filled was larger than the size of data");
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					mPixels[(y + j) * mWidth + x + i] = Store(colors[j * blockWidth + i]);
		}

		public Color32[] GetPixels32()
		{
			return (Color32[])mPixels.Clone();
		}

		// The pixels become undefined (blank), as in Unity.
		public bool Resize(int width, int height)
		{
			Allocate(width, height);
			if (!HasAlpha)
				Fill(new Color32(0, 0, 0, 255));
			return true;
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			this.format = format;
			return Resize(width, height);
		}

		// Nothing is uploaded: the buffer is the texture.
		public void Apply()
		{
		}

		// Copies the source rectangle of RenderTexture.active (or of the blank screen) to (destX, destY).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			ReadPixels(source, destX, destY, true);
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			RenderTexture rt = RenderTexture.active;
			int sw, sh;
			Color32[] src;
			if (rt != null)
			{
				rt.EnsureCreated();
				sw = rt.width;
				sh = rt.height;
				src = rt.mPixels;
			}
			else
			{
				sw = Screen.width;
				sh = Screen.height;
				src = null;
			}
			int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
			if (sx < 0 || sy < 0 || sx + w > sw || sy + h > sh)
				Debug.LogError("Trying to read pixel out of bounds");
			for (int j = 0; j < h; j++)
			{
				int ry = sy + j, dy = destY + j;
				if (ry < 0 || ry >= sh || dy < 0 || dy >= mHeight)
					continue;
				for (int i = 0; i < w; i++)
				{
					int rx = sx + i, dx = destX + i;
					if (rx < 0 || rx >= sw || dx < 0 || dx >= mWidth)
						continue;
					Color32 c = src == null ? new Color32(0, 0, 0, 255) : src[ry * sw + rx];
					mPixels[dy * mWidth + dx] = Store(c);
				}
			}
		}

		// Decodes PNG or JPG bytes; the texture takes the image's size. False when they are no image.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0)
				return false;
			StbImageSharp.ImageResult img;
			try
			{
				img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			if (img == null || img.Data == null)
				return false;
			bool jpg = data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8;
			format = jpg ? TextureFormat.RGB24 : TextureFormat.RGBA32;
			Allocate(img.Width, img.Height);
			for (int y = 0; y < img.Height; y++)
			{
				// Image row 0 is the top; texture row 0 is the bottom.
				int srcRow = (img.Height - 1 - y) * img.Width * 4;
				for (int x = 0; x < img.Width; x++)
				{
					int p = srcRow + x * 4;
					mPixels[y * mWidth + x] = new Color32(img.Data[p], img.Data[p + 1], img.Data[p + 2], img.Data[p + 3]);
				}
			}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			int n = HasAlpha ? 4 : 3;
			byte[] raw = new byte[mWidth * mHeight * n];
			for (int y = 0; y < mHeight; y++)
			{
				int dstRow = (mHeight - 1 - y) * mWidth * n;
				for (int x = 0; x < mWidth; x++)
				{
					Color32 c = mPixels[y * mWidth + x];
					int p = dstRow + x * n;
					raw[p] = c.r;
					raw[p + 1] = c.g;
					raw[p + 2] = c.b;
					if (n == 4) raw[p + 3] = c.a;
				}
			}
			using (MemoryStream ms = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WritePng(raw, mWidth, mHeight,
					n == 4 ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, ms);
				return ms.ToArray();
			}
		}
	}

	public class RenderTexture : Texture
	{
		bool mCreated;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			mWidth = width;
			mHeight = height;
			this.depth = depth;
			this.format = format;
		}

		// The texture the camera renders into, or null for the screen.
		public static RenderTexture active { get; set; }

		public override int width
		{
			get { return mWidth; }
			set { mWidth = value; mCreated = false; }
		}

		public override int height
		{
			get { return mHeight; }
			set { mHeight = value; mCreated = false; }
		}

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public int antiAliasing { get; set; } = 1;
		public bool useMipMap { get; set; }
		public bool enableRandomWrite { get; set; }

		public bool Create()
		{
			if (mWidth <= 0 || mHeight <= 0)
			{
				Debug.LogError("RenderTexture.Create failed: width & height must be larger than 0");
				return false;
			}
			Allocate(mWidth, mHeight);
			mCreated = true;
			return true;
		}

		// The next render may not keep the old contents: the colour buffer is cleared. Only colour is
		// kept in the buffer, so discarding depth alone changes nothing.
		public void DiscardContents(bool discardColor, bool discardDepth)
		{
			if (mCreated && discardColor)
				Array.Clear(mPixels, 0, mPixels.Length);
		}

		// Unity creates a render texture on first use.
		internal void EnsureCreated()
		{
			if (!mCreated || mPixels.Length != mWidth * mHeight)
				Create();
		}

		internal static void Reset()
		{
			active = null;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();

		// Every name is taken as a shader of the build: the same name gives the same shader.
		public static Shader Find(string name)
		{
			if (name == null)
				name = "";
			Shader s;
			// A name that matches nothing still yields a shader here, unlike Unity, where Find
			// gives null for a shader that is not in the build.
			if (!sShaders.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				sShaders[name] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> mOffsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> mScales = new Dictionary<string, Vector2>();
		Dictionary<string, int> mInts = new Dictionary<string, int>();
		Dictionary<string, Color> mColors = new Dictionary<string, Color>();
		int mRenderQueue = -1;

		// Stand-in only: a material with the default shader (prefab placeholders).
		internal Material() : this(Shader.Find("Standard"))
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
			name = "";
		}

		void CopyFrom(Material m)
		{
			shader = m.shader;
			mTextures = new Dictionary<string, Texture>(m.mTextures);
			mOffsets = new Dictionary<string, Vector2>(m.mOffsets);
			mScales = new Dictionary<string, Vector2>(m.mScales);
			mInts = new Dictionary<string, int>(m.mInts);
			mColors = new Dictionary<string, Color>(m.mColors);
			mRenderQueue = m.mRenderQueue;
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		// -1 means the shader's queue (Geometry, 2000).
		public int renderQueue
		{
			get { return mRenderQueue < 0 ? 2000 : mRenderQueue; }
			set { mRenderQueue = value; }
		}

		public void SetTexture(string propertyName, Texture texture) { mTextures[propertyName] = texture; }
		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return mTextures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { mOffsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return mOffsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public void SetTextureScale(string propertyName, Vector2 scale) { mScales[propertyName] = scale; }
		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return mScales.TryGetValue(propertyName, out v) ? v : Vector2.one;
		}

		public void SetInt(string propertyName, int value) { mInts[propertyName] = value; }

		public void SetColor(string propertyName, Color color) { mColors[propertyName] = color; }
		public Color GetColor(string propertyName)
		{
			Color c;
			return mColors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		// Nothing is drawn; the shaders here have one pass.
		public bool SetPass(int pass)
		{
			return pass == 0;
		}

		internal override Object CloneObject()
		{
			Material m = (Material)base.CloneObject();
			m.CopyFrom(this);
			return m;
		}
	}

	public class Mesh : Object
	{
		Vector3[] mVertices = new Vector3[0];
		Vector2[] mUv = new Vector2[0];

		public Vector3[] vertices
		{
			get { return (Vector3[])mVertices.Clone(); }
			set { mVertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])mUv.Clone(); }
			set
			{
				if (value != null && value.Length != 0 && value.Length != mVertices.Length)
				{
					Debug.LogError("Mesh.uv is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
					return;
				}
				mUv = value == null ? new Vector2[0] : (Vector2[])value.Clone();
			}
		}

		// Nothing is drawn or culled: normals and bounds are not kept.
		public void RecalculateBounds()
		{
		}

		public void RecalculateNormals()
		{
		}

		internal override Object CloneObject()
		{
			Mesh m = (Mesh)base.CloneObject();
			m.mVertices = (Vector3[])mVertices.Clone();
			m.mUv = (Vector2[])mUv.Clone();
			return m;
		}
	}
}

namespace UnityEngine
{
	public static class Graphics
	{
		// Copies source into dest, scaled to dest's size (nearest texel); null dest is the screen, which keeps nothing.
		public static void Blit(Texture source, RenderTexture dest)
		{
			if (source == null || dest == null)
				return;
			RenderTexture srt = source as RenderTexture;
			if (srt != null)
				srt.EnsureCreated();
			dest.EnsureCreated();
			int sw = source.mWidth, sh = source.mHeight;
			if (sw <= 0 || sh <= 0 || source.mPixels.Length < sw * sh)
				return;
			int dw = dest.mWidth, dh = dest.mHeight;
			Color32[] dst = new Color32[dw * dh];
			// Sampling is always the nearest texel, whatever the source's filterMode, unlike
			// Unity, where Blit samples the source with its filter mode.
			for (int y = 0; y < dh; y++)
				for (int x = 0; x < dw; x++)
					dst[y * dw + x] = source.mPixels[(y * sh / dh) * sw + x * sw / dw];
			dest.mPixels = dst;
		}
	}
}
