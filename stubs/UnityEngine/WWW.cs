// Stand-in for UnityEngine.WWW and AsyncOperation: file:// is read at once, http(s) is never fetched.
using System;
using System.IO;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }

	}

	public sealed class WWW : IDisposable
	{
		readonly string mUrl;
		byte[] mBytes;
		string mError;
		AssetBundle mAssetBundle;

		public WWW(string url)
		{
			mUrl = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = Uri.UnescapeDataString(url.Substring("file://".Length));
				try
				{
					mBytes = File.ReadAllBytes(path);
				}
				catch (Exception e)
				{
					mError = "Couldn't open file " + path + ": " + e.Message;
				}
			}
			else
			{
				mError = "not fetched by the stand-in";
			}
		}

		// Everything is settled at creation.
		public bool isDone
		{
			get { return true; }
		}

		public string error
		{
			get { return mError; }
		}

		// A new texture from the downloaded image each time, as in Unity.
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				if (mBytes != null)
					t.LoadImage(mBytes);
				return t;
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (mAssetBundle == null && mBytes != null)
					mAssetBundle = AssetBundle.FromBytes(mBytes, mUrl);
				return mAssetBundle;
			}
		}

		public void Dispose()
		{
			mBytes = null;
		}
	}
}
