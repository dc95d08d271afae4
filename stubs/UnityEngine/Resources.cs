// Stand-in for UnityEngine.Resources and AssetBundle: JSON placeholders instead of packed assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		// <ResourcesRoot>/<path>.json: a prefab, or an asset entry with a "type"; without a file, a blank
		// placeholder of the asked type.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			string file = Path.Combine(Player.ResourcesRoot, path + ".json");
			string name = path.Substring(path.LastIndexOf('/') + 1);
			bool exists = File.Exists(file);
			// One object per file (as in Unity); blanks are one per asked type.
			string key = exists ? path : path + "|" + systemTypeInstance.FullName;
			if (!sLoaded.TryGetValue(key, out asset) || !asset)
			{
				asset = exists ? Assets.FromFile(file, name) : Assets.Blank(systemTypeInstance, name);
				if (asset == null)
					return null;
				sLoaded[key] = asset;
			}
			return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		// Every placeholder of that type in the folder (and below it).
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> list = new List<Object>();
			string dir = Path.Combine(Player.ResourcesRoot, path);
			if (Directory.Exists(dir))
			{
				string[] files = Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories);
				Array.Sort(files, StringComparer.Ordinal);
				foreach (string f in files)
				{
					string rel = Path.GetRelativePath(Player.ResourcesRoot, f).Replace('\\', '/');
					Object o = Load(rel.Substring(0, rel.Length - ".json".Length), systemTypeInstance);
					if (o != null)
						list.Add(o);
				}
			}
			else if (File.Exists(dir + ".json"))
			{
				Object o = Load(path, systemTypeInstance);
				if (o != null)
					list.Add(o);
			}
			return list.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// The returned operation is already done and frees no asset, unlike Unity, where the
			// unload of unreferenced assets runs over later frames.
			AsyncOperation op = new AsyncOperation();
			op.isDone = true;
			return op;
		}

		internal static void Clear()
		{
			sLoaded.Clear();
		}
	}

	public class AssetBundle : Object
	{
		readonly List<Object> mAssets = new List<Object>();
		Object mMainAsset;
		bool mUnloaded;

		// The stand-in's bundle file: { "mainAsset": name, "assets": [ { "name", "type", ... } ] }.
		public static AssetBundle CreateFromFile(string path)
		{
			if (!File.Exists(path))
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			return FromBytes(File.ReadAllBytes(path), path);
		}

		internal static AssetBundle FromBytes(byte[] data, string source)
		{
			AssetBundle bundle = new AssetBundle();
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(data))
				{
					JsonElement root = doc.RootElement;
					JsonElement assets;
					if (root.TryGetProperty("assets", out assets))
					{
						foreach (JsonElement e in assets.EnumerateArray())
						{
							Object a = Assets.FromEntry(e, null);
							if (a != null)
								bundle.mAssets.Add(a);
						}
					}
					JsonElement main;
					if (root.TryGetProperty("mainAsset", out main))
						bundle.mMainAsset = bundle.Find(main.GetString(), typeof(Object));
					if (bundle.mMainAsset == null && bundle.mAssets.Count > 0)
						bundle.mMainAsset = bundle.mAssets[0];
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Failed to read data for the AssetBundle '" + source + "': " + e.Message);
				return null;
			}
			bundle.name = Path.GetFileNameWithoutExtension(source);
			return bundle;
		}

		public Object mainAsset
		{
			get { return mUnloaded ? null : mMainAsset; }
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return LoadAsset(name, typeof(T)) as T;
		}

		public Object LoadAsset(string name, Type type)
		{
			if (!Usable())
				return null;
			return Find(name, type);
		}

		public Object[] LoadAllAssets()
		{
			return LoadAllAssets(typeof(Object));
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in LoadAllAssets(typeof(T)))
				list.Add((T)o);
			return list.ToArray();
		}

		public Object[] LoadAllAssets(Type type)
		{
			List<Object> list = new List<Object>();
			if (Usable())
			{
				foreach (Object o in mAssets)
				{
					if (type.IsInstanceOfType(o))
						list.Add(o);
				}
			}
			return list.ToArray();
		}

		// unloadAllLoadedObjects: the assets read from it are destroyed too.
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (mUnloaded)
				return;
			mUnloaded = true;
			if (unloadAllLoadedObjects)
			{
				foreach (Object o in mAssets)
					o.DestroyNow();
			}
		}

		bool Usable()
		{
			if (mUnloaded)
				Debug.LogError("AssetBundle " + name + " was unloaded.");
			return !mUnloaded;
		}

		// By name, case-insensitive, with or without extension (or folder).
		Object Find(string name, Type type)
		{
			string bare = Path.GetFileNameWithoutExtension(name);
			foreach (Object o in mAssets)
			{
				if (!type.IsInstanceOfType(o))
					continue;
				if (string.Equals(o.name, name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(o.name, bare, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileNameWithoutExtension(o.name), bare, StringComparison.OrdinalIgnoreCase))
					return o;
			}
			return null;
		}
	}
}
