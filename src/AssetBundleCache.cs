/*
 * Reference-counts loaded objects by object name and their asset bundles by bundle name, in two
 * dictionaries that the nested counter classes update through a back-pointer to the cache.
 * SetAssetBundleObject registers an object or raises both counts. GetAssetBundleObject raises only
 * the object count, and DestoryPrefab lowers it. When an object count reaches zero, its entry is
 * removed and its bundle count drops by one. A bundle that reaches zero is unloaded with
 * Unload(false) and removed. Example: register then get "hero" gives object count 2 and bundle
 * count 1, and two DestoryPrefab("hero") calls then unload the bundle.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssetBundleCache
{
	public class ObjectCache
	{
		public Object mCreateObject;

		public string mAssetBundle;

		public int mRefCount;

		public AssetBundleCache mCache;

		public ObjectCache(Object o, string assetBundle, AssetBundleCache cache)
		{
			mCreateObject = o;
			mAssetBundle = assetBundle;
			mCache = cache;
			mRefCount = 1;
		}

		public Object GetCreateObject()
		{
			mRefCount++;
			return mCreateObject;
		}

		public void Destory()
		{
			mRefCount--;
			if (mRefCount == 0)
			{
				mCache.DestoryObjectCache(this);
			}
		}
	}

	public class AssetBundleRefCount
	{
		public AssetBundle mAssetBundle;

		public int mRefCount = 1;

		public AssetBundleCache mCache;

		public AssetBundleRefCount(AssetBundle bundle, AssetBundleCache cache)
		{
			mAssetBundle = bundle;
			mCache = cache;
		}

		public void DestoryAssetBundle()
		{
			Log.E("mAssetBundle:" + mAssetBundle.mainAsset.name);
			mRefCount--;
			if (mRefCount == 0)
			{
				mAssetBundle.Unload(false);
				mCache.DestoryAssetBundle(this);
			}
		}
	}

	public Dictionary<string, ObjectCache> mMapCacheObject = new Dictionary<string, ObjectCache>();

	public Dictionary<string, AssetBundleRefCount> mAssetBundleRef = new Dictionary<string, AssetBundleRefCount>();

	public void SetAssetBundleObject(Object o, string assetBundleName, AssetBundle assetBundle)
	{
		// A null object means nothing usable was loaded, so the bundle is unloaded together with
		// its loaded objects, unused assets are freed, and nothing is cached.
		if (null == o)
		{
			Log.E("assetbundle name = " + assetBundleName);
			assetBundle.Unload(true);
			FrameworkManager.Instance.UnloadUnusedAssets();
			return;
		}
		var objectCache = new ObjectCache(o, assetBundleName, this);
		if (mMapCacheObject.ContainsKey(o.name))
		{
			mMapCacheObject[o.name].mRefCount++;
		}
		else
		{
			mMapCacheObject.Add(o.name, objectCache);
		}
		if (mAssetBundleRef.ContainsKey(assetBundleName))
		{
			mAssetBundleRef[assetBundleName].mRefCount++;
		}
		else
		{
			mAssetBundleRef.Add(assetBundleName, new AssetBundleRefCount(assetBundle, this));
		}
	}

	public Object GetAssetBundleObject(string strAssetBundleName, string objname)
	{
		if (mMapCacheObject.ContainsKey(objname))
		{
			return mMapCacheObject[objname].GetCreateObject();
		}
		return null;
	}

	public AssetBundle GetAssetBundle(string strAssetBundle)
	{
		if (mAssetBundleRef.ContainsKey(strAssetBundle))
		{
			return mAssetBundleRef[strAssetBundle].mAssetBundle;
		}
		return null;
	}

	private void DestoryObjectCache(ObjectCache objcache)
	{
		mMapCacheObject.Remove(objcache.mCreateObject.name);
		mAssetBundleRef[objcache.mAssetBundle].DestoryAssetBundle();
	}

	private void DestoryAssetBundle(AssetBundleRefCount refCount)
	{
		string key = null;
		foreach (var pair in mAssetBundleRef)
		{
			if (pair.Value == refCount)
			{
				key = pair.Key;
				break;
			}
		}
		if (key != null)
		{
			mAssetBundleRef.Remove(key);
		}
	}

	public void DestoryPrefab(string prefab)
	{
		if (mMapCacheObject.ContainsKey(prefab))
		{
			mMapCacheObject[prefab].Destory();
		}
	}

	public void clearAll()
	{
		mMapCacheObject.Clear();
		// Iterates over a copy because DestoryAssetBundle removes entries from mAssetBundleRef,
		// which would break enumeration of the live dictionary.
		foreach (var pair in new List<KeyValuePair<string, AssetBundleRefCount>>(mAssetBundleRef))
		{
			if (!pair.Key.Equals("/Users/builder/Package/basic_character.assetbundle"))
			{
				// Forcing the count to 1 makes the single DestoryAssetBundle call reach zero and
				// unload the bundle regardless of outstanding references; the one exempted bundle
				// is not unloaded, but its entry is still dropped by the Clear below.
				if (pair.Value.mRefCount > 1)
				{
					pair.Value.mRefCount = 1;
				}
				pair.Value.DestoryAssetBundle();
			}
		}
		mAssetBundleRef.Clear();
	}
}
