using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Keeps the caption and text textures by the file path of their image. The host draws the
/// images: CreateText asks it to, and when it reports the file ready (SetTextReady) the texture is
/// put here. An image that is already on disk and not being drawn is loaded on first request.
/// </summary>
public class TextTexureManager
{
    public class TextureAttrib
    {
        public Texture2D mTexture2d;
        public float mWidth;
        public float mHeight;

        public TextureAttrib(Texture2D texture, float width, float height)
        {
            mTexture2d = texture;
            mWidth = width;
            mHeight = height;
        }
    }

    private Dictionary<string, TextureAttrib> mTextures = new Dictionary<string, TextureAttrib>();
    private List<string> mCreating = new List<string>();

    public TextTexureManager()
    {

    }

    /// <summary>
    /// Null while the image is not there yet or is still being drawn.
    /// </summary>
    public TextureAttrib GetTextureAttrib(string path)
    {
        if (mTextures.ContainsKey(path))
        {
            return mTextures[path];
        }
        if (!mCreating.Contains(path) && File.Exists(path))
        {
            Texture2D texture = FrameworkManager.Instance.mResourceManager.LoadTexture(path, 512, 512, TextureFormat.RGBA32);
            PutTexture(path, texture, texture.width, texture.height);
            return mTextures[path];
        }
        return null;
    }

    /// <summary>
    /// Asks the host to draw the text into path: styled text with its attributes, a plain caption
    /// as a subtitle. Nothing is asked when the image is already known or on disk.
    /// </summary>
    public void CreateText(string text, string attrib, string path)
    {
        if (mTextures.ContainsKey(path) || mCreating.Contains(path) || File.Exists(path))
        {
            return;
        }
        mCreating.Add(path);
        if (attrib.Length > 0)
        {
            XcodeToUnity.OnCreateTextFile(text, attrib, path);
        }
        else
        {
            XcodeToUnity.OnCreateSubTitle(text, path);
        }
    }

    public void PutTexture(string path, Texture2D texture, float width, float height)
    {
        mCreating.Remove(path);
        mTextures[path] = new TextureAttrib(texture, width, height);
    }

    /// <summary>
    /// Drops the references only: the caption on screen may still show one of the textures.
    /// </summary>
    public void clear()
    {
        mTextures.Clear();
        mCreating.Clear();
    }
}
