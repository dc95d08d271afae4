/*
 * Caches character face textures keyed by face type and face data, loading missing ones through
 * the native texture loader into 512x512 textures. The load and put paths keep a most-recent-first
 * key list capped at 30 and evict the least recent texture from the map. Native folder lookups are
 * cached separately and are never evicted. Clear empties only the texture map and then asks the
 * framework to unload unused assets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class FaceTextureControl
{
    /// <summary>
    /// Textures stored by the key that GetKey builds.
    /// </summary>
    private IDictionary<string, Texture2D> mFaceTexture = new Dictionary<string, Texture2D>();

    /// <summary>
    /// Recency order for texture keys, most recent at index 0; only LoadTexture and putFace reorder
    /// it.
    /// </summary>
    private List<string> mTextureFaceList = new List<string>();

    public delegate void OnLoadTextureFinishCallBack(bool isSuccess, Texture texture);
    /// <summary>
    /// Caches the native face path for each type and data pair, using the same key shape as GetKey.
    /// </summary>
    private Dictionary<string, string> mDirectroyFolder = new Dictionary<string, string>();

    public void GetTexture(Character.FaceType facetype, string facedata,
                  OnLoadTextureFinishCallBack callback)
    {
        Log.E("face data = " + facedata);
        string key = GetKey(facetype, facedata);
        // A cache hit runs the callback at once and does not refresh the key's recency.
        if (mFaceTexture.ContainsKey(key))
        {
            callback(true, mFaceTexture[key]);
        }
        else
        {
            LoadTexture(facetype, facedata, callback);
        }
    }

    public Texture GetTexture(Character.FaceType facetype, string facedata)
    {
        // The dictionary indexer throws KeyNotFoundException if the face has not been loaded or
        // put yet.
        return mFaceTexture[GetKey(facetype, facedata)];
    }

    public string GetKey(Character.FaceType facetype, string facedata)
    {
        // An enum concatenates as its name, so FILE_PATH with "a.jpg" gives "FILE_PATH_a.jpg".
        return "" + facetype + "_" + facedata;
    }

    public void LoadTexture(Character.FaceType facetype, string facedata,
                   OnLoadTextureFinishCallBack callback)
    {
        string path = GetPath(facetype, facedata);
        if (!File.Exists(path))
        {
            // Replace swaps every ".jpg" in the path for ".png", but only when the .jpg file is
            // missing.
            path = path.Replace(".jpg", ".png");
        }
        string key = GetKey(facetype, facedata);

        if (mFaceTexture.ContainsKey(key))
        {
            callback(true, mFaceTexture[key]);
        }
        else
        {
            Log.E("begin load texture!!!");
            // The loader fills this new texture synchronously, and the callback then reports true.
            Texture2D texture = new Texture2D(512, 512, TextureFormat.ARGB32, false, false);
            string strFileName = FrameworkManager.Instance.mResourceManager.getCurrentTextureFilename(path);
            XcodeToUnity.OnLoadTexture(texture, strFileName, 32);
            mFaceTexture[key] = texture;
            callback(true, texture);
        }
        // Removing the key first keeps it unique in the list. With 31 keys, the one at index 30 is
        // dropped from both the list and the map.
        mTextureFaceList.Remove(key);
        mTextureFaceList.Insert(0, key);
        if (mTextureFaceList.Count > 30)
        {
            string strKey = mTextureFaceList[mTextureFaceList.Count - 1];
            mTextureFaceList.Remove(strKey);
            mFaceTexture.Remove(strKey);
        }
    }

    public string GetPath(Character.FaceType facetype, string facedata)
    {
        // A FILE_PATH face carries its path directly, so no native lookup is needed.
        if (facetype == Character.FaceType.FILE_PATH)
        {
            return facedata;
        }
        string folder;
        if (!mDirectroyFolder.TryGetValue(facetype.ToString() + "_" + facedata, out folder))
        {
            folder = XcodeToUnity.OnGetCharacterFacePath((int)facetype, facedata);
            mDirectroyFolder.Add(facetype.ToString() + "_" + facedata, folder);
        }
        return folder;
    }

    public void Clear()
    {
        // The recency list keeps its keys, so a later eviction of a cleared key finds nothing to
        // remove from the map.
        mFaceTexture.Clear();
        FrameworkManager.Instance.UnloadUnusedAssets();
    }

    public void reloadFace(Character.FaceType facetype, string facedata)
    {
        Texture2D texture;
        string key = GetKey(facetype, facedata);
        if (mFaceTexture.ContainsKey(key))
        {
            // The existing texture object is reused so anything already holding it sees the
            // reloaded pixels. This path does not change recency.
            texture = mFaceTexture[key];
        }
        else
        {
            texture = new Texture2D(512, 512, TextureFormat.RGBA32, false, false);
        }

        string path = GetPath(facetype, facedata);
        string strFileName = FrameworkManager.Instance.mResourceManager.getCurrentTextureFilename(path);
        
        XcodeToUnity.OnLoadTexture(texture, strFileName, 32);
        mFaceTexture[key] = texture;
    }

    public void putFace(Character.FaceType facetype, string facedata, Texture2D texture)
    {
        string path = GetPath(facetype, facedata);
        if (!File.Exists(path))
        {
            path = path.Replace(".jpg", ".png");
        }
        string key = GetKey(facetype, facedata);
        string strFileName = FrameworkManager.Instance.mResourceManager.getCurrentTextureFilename(path);

        // Stores a texture supplied by the caller under the key and applies the same 30-entry
        // recency eviction as LoadTexture.
        mFaceTexture[key] = texture;
        mTextureFaceList.Remove(key);
        mTextureFaceList.Insert(0, key);
        if (mTextureFaceList.Count > 30)
        {
            string strKey = mTextureFaceList[mTextureFaceList.Count - 1];
            mTextureFaceList.Remove(strKey);
            mFaceTexture.Remove(strKey);
        }
    }
}
