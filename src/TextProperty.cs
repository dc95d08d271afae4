using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The caption. Styled text (with attributes) is an image that the host draws and that is shown
/// on mTextObject, a quad in front of the second camera that the user can drag; a plain caption is
/// shown by the host itself (OnSetSubTitle) and, in a made video, on mCaption. Positions written
/// while recording are kept per frame in mFrameAddress and played back by updateByFrame.
/// </summary>
public class TextProperty
{
    public enum TextPropertyState
    {
        OnBeginCreate,
        OnCreating,
        OnBeginLoad,
        OnLoading,
        OnFinish,
    }

    private const string PREFAB = "Prefabs/Text";

    public GameObject mTextObject;
    public GameObject mCaption;
    public Texture2D mTexture;
    public string mText = string.Empty;
    public string mTextAttrib = string.Empty;
    public string mFilePath = string.Empty;
    public Vector3 mPos = ErrorHandle.mDefaultTextPos;
    public Vector2 mTextBounds = Vector2.zero;
    public bool mIsVisible = false;
    public bool mIsReady = false;
    public Dictionary<int, List<float>> mFrameAddress = new Dictionary<int, List<float>>();

    private TextPropertyState mState = TextPropertyState.OnFinish;
    private Vector3 mMarkPos;

    private static Texture2D mtransparentbackground;

    /// <summary>
    /// A fully transparent texture, shown when there is no styled text.
    /// </summary>
    public static Texture2D mTransparentBackground
    {
        get
        {
            if (mtransparentbackground == null)
            {
                mtransparentbackground = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                mtransparentbackground.SetPixels32(new Color32[] { new Color32(0, 0, 0, 0), new Color32(0, 0, 0, 0), new Color32(0, 0, 0, 0), new Color32(0, 0, 0, 0) });
                mtransparentbackground.Apply();
            }
            return mtransparentbackground;
        }
    }

    public TextProperty()
    {
    }

    /// <summary>
    /// A snapshot: it shares the scene objects but not the frame positions.
    /// </summary>
    public TextProperty(TextProperty property)
    {
        mTextObject = property.mTextObject;
        mCaption = property.mCaption;
        mTexture = property.mTexture;
        mText = property.mText;
        mTextAttrib = property.mTextAttrib;
        mFilePath = property.mFilePath;
        mPos = property.mPos;
        mTextBounds = property.mTextBounds;
        mIsVisible = property.mIsVisible;
        mIsReady = property.mIsReady;
        mState = property.mState;
        copyFrameAddress(property);
    }

    public TextProperty(IDictionary<string, object> json, RecordDataList list)
    {
        ReadJson(json);
    }

    public string TEXT
    {
        get
        {
            return mText;
        }
    }

    /// <summary>
    /// Shows the text object on the second camera's layer, or hides it.
    /// </summary>
    public bool isTextVisible
    {
        get
        {
            return mIsVisible;
        }
        set
        {
            mIsVisible = value;
            Utility.SetGameObjectLayer(mTextObject, LayerMask.NameToLayer(value ? "Default" : "Hide"));
        }
    }

    /// <summary>
    /// The image of a text is named after the text and its attributes, so the same text always
    /// gives the same file.
    /// </summary>
    public static string GetFileName(string text, string attrib)
    {
        string folder = FrameworkManager.mCatchFolder.Length > 0 ? FrameworkManager.mCatchFolder : FrameworkManager.Instance.GetPathOfDocument();
        return (folder + "/" + Utility.Md5Sum(text + "\n" + attrib) + ".png").Replace("//", "/");
    }

    /// <summary>
    /// Puts the caption objects into the scene: the prefab's child "text" is mTextObject and its
    /// child "caption" is mCaption.
    /// </summary>
    public void Init(bool isVisible)
    {
        GameObject root = (GameObject)GameObject.Instantiate(Resources.Load(PREFAB));
        mTextObject = root.transform.FindChild("text").gameObject;
        mCaption = root.transform.FindChild("caption").gameObject;
        SetPos(mPos);
        ChangeTexture(mTextObject, mTransparentBackground);
        ShowCaption(false);
        isTextVisible = isVisible;
    }

    public IDictionary<string, object> ToJson()
    {
        IDictionary<string, object> json = new Dictionary<string, object>();
        json.Add("text", mText);
        json.Add("attrib", mTextAttrib);
        json.Add("file", mFilePath);
        json.Add("pos", Utility.Vector3ToString(mPos));
        json.Add("visible", mIsVisible ? "1" : "0");
        json.Add("width", string.Empty + mTextBounds.x);
        json.Add("height", string.Empty + mTextBounds.y);
        Dictionary<string, object> address = new Dictionary<string, object>();
        foreach (KeyValuePair<int, List<float>> kvp in mFrameAddress)
        {
            address.Add(kvp.Key.ToString(), new List<float>(kvp.Value));
        }
        json.Add("frameaddress", address);
        return json;
    }

    /// <summary>
    /// Reads what ToJson wrote; null (nothing saved yet) leaves the caption as it is. The texture
    /// is loaded again by OnCheckFileReady / OnCheckVideoReady.
    /// </summary>
    public void ReadJson(IDictionary<string, object> json)
    {
        if (json == null)
        {
            return;
        }
        mText = json["text"].ToString();
        mTextAttrib = json["attrib"].ToString();
        mFilePath = json["file"].ToString();
        mPos = Utility.ParserToVector3(json["pos"].ToString());
        mIsVisible = json["visible"].ToString().Equals("1");
        mTextBounds = new Vector2(float.Parse(json["width"].ToString()), float.Parse(json["height"].ToString()));
        mFrameAddress = new Dictionary<int, List<float>>();
        IDictionary<string, object> address = (IDictionary<string, object>)json["frameaddress"];
        foreach (KeyValuePair<string, object> kvp in address)
        {
            List<float> values = new List<float>();
            foreach (object value in (IEnumerable)kvp.Value)
            {
                values.Add(Convert.ToSingle(value));
            }
            mFrameAddress.Add(int.Parse(kvp.Key), values);
        }
        mTexture = null;
        mIsReady = false;
        mState = mText.Length > 0 ? TextPropertyState.OnBeginLoad : TextPropertyState.OnFinish;
    }

    /// <summary>
    /// Puts a caption read by ReadJson, once ready, on the scene and tells the host its subtitle.
    /// </summary>
    public void reload()
    {
        if (mText.Length > 0 && mTextAttrib.Length > 0)
        {
            ChangeTexture(mTextObject, mTexture);
            XcodeToUnity.OnSetSubTitle(string.Empty);
        }
        else
        {
            ChangeTexture(mTextObject, mTransparentBackground);
            XcodeToUnity.OnSetSubTitle(mText);
        }
        SetClickBounds(mTextBounds.x, mTextBounds.y);
        isTextVisible = mIsVisible;
    }

    /// <summary>
    /// The text as the host gives it: filename is the image it has drawn already.
    /// </summary>
    public void SetTextWithFile(string caption, string attrib, string filename)
    {
        mText = caption;
        mTextAttrib = attrib;
        mFilePath = filename;
        mTexture = null;
        mState = TextPropertyState.OnBeginLoad;
        if (filename.Length > 0 && System.IO.File.Exists(filename))
        {
            mTexture = new Texture2D(512, 512, TextureFormat.RGBA32, false);
            XcodeToUnity.OnLoadTexture(mTexture, filename, 32);
            mState = TextPropertyState.OnFinish;
        }
        if (mText.Length > 0 && mTextAttrib.Length > 0 && mTexture != null)
        {
            ChangeTexture(mTextObject, mTexture);
        }
        else
        {
            ChangeTexture(mTextObject, mTransparentBackground);
        }
        SetClickBounds(mTextBounds.x, mTextBounds.y);
        // While recording, the change is a step of the clip.
        VideoFramework videoFramework = FrameworkManager.Instance.mVideoFramework;
        if (videoFramework.mIsRecord && videoFramework.mCurrentData != null)
        {
            videoFramework.mCurrentData.AddProperty(new FrameDataProperty.TextDataProperty(filename, caption, attrib));
        }
    }

    public void SetPos(Vector3 pos)
    {
        mPos = pos;
        mTextObject.transform.localPosition = pos;
    }

    /// <summary>
    /// Keeps the position where a drag starts; setMove moves from there.
    /// </summary>
    public void MarkPos()
    {
        mMarkPos = mTextObject.transform.localPosition;
    }

    /// <summary>
    /// Moves the text by offset, in pixels of the second camera, from the marked position.
    /// </summary>
    public void setMove(Vector3 offset)
    {
        Vector2 pixels = getPixelsOfUnit(FrameworkManager.Instance.mSceneManager.mSecondCamera);
        mTextObject.transform.localPosition = new Vector3(mMarkPos.x + offset.x / pixels.x, mMarkPos.y + offset.y / pixels.y, mMarkPos.z);
    }

    /// <summary>
    /// Tells the host where the text is on the screen, after a drag.
    /// </summary>
    public void UpdatePos()
    {
        Vector3 pos = Utility.PosToScalePos(FrameworkManager.Instance.mSceneManager.mSecondCamera, mTextObject.transform.position);
        XcodeToUnity.OnSetTextPos(string.Empty + pos.x + "," + pos.y + "," + pos.z);
    }

    public void ShowCaption(bool isShow)
    {
        mCaption.SetActive(isShow);
    }

    public void ChangeTexture(GameObject target, Texture texture)
    {
        target.GetComponent<MeshRenderer>().material.mainTexture = texture;
    }

    public void SetCaptionShowLayer(int layer)
    {
        Utility.SetGameObjectLayer(mCaption, layer);
    }

    /// <summary>
    /// width and height are the size of the text image in pixels of the second camera; the text
    /// object, and so the area that takes its touches, gets that size.
    /// </summary>
    public void SetClickBounds(float width, float height)
    {
        mTextBounds = new Vector2(width, height);
        Camera camera = FrameworkManager.Instance.mSceneManager.mSecondCamera;
        if (camera == null || width <= 0 || height <= 0)
        {
            return;
        }
        Vector2 pixels = getPixelsOfUnit(camera);
        mTextObject.transform.localScale = new Vector3(width / Mathf.Abs(pixels.x), height / Mathf.Abs(pixels.y), 1);
    }

    /// <summary>
    /// The screen pixels of the second camera that one unit along x and along y covers where the
    /// text is; negative where the screen axis runs against the world axis.
    /// </summary>
    private Vector2 getPixelsOfUnit(Camera camera)
    {
        Vector3 pos = mTextObject.transform.position;
        Vector3 screen = camera.WorldToScreenPoint(pos);
        return new Vector2(camera.WorldToScreenPoint(pos + new Vector3(1, 0, 0)).x - screen.x, camera.WorldToScreenPoint(pos + Vector3.up).y - screen.y);
    }

    public void SetAnimation(int animationId)
    {
        new FrameDataProperty.TextAnimationProperty(animationId).Execute();
    }

    /// <summary>
    /// Plays the first text animation of the rows on the text object; no rows stop it.
    /// </summary>
    public void SetAnimation(List<IDictionary<string, string>> rows)
    {
        Animation animation = mTextObject.GetComponent<Animation>();
        if (rows.Count == 0)
        {
            if (animation != null)
            {
                animation.Stop();
            }
            return;
        }
        FrameworkManager.Instance.mResourceManager.LoadAnimation(rows[0]["animation_name"], (bool isSuccess, AnimationData data) =>
        {
            if (!isSuccess)
            {
                return;
            }
            if (animation == null)
            {
                animation = mTextObject.AddComponent<Animation>();
            }
            AnimationClip clip = data.animationLoop[1];
            animation.AddClip(clip, clip.name);
            animation.Play(clip.name);
        });
    }

    public void updateByFrame(int frame)
    {
        if (mFrameAddress.ContainsKey(frame))
        {
            List<float> pos = mFrameAddress[frame];
            mTextObject.transform.localPosition = new Vector3(pos[0], pos[1], pos[2]);
        }
    }

    /// <summary>
    /// A new map, so a snapshot that took the old one keeps it.
    /// </summary>
    public void clearFrameAddress()
    {
        mFrameAddress = new Dictionary<int, List<float>>();
    }

    public void copyFrameAddress(TextProperty property)
    {
        foreach (KeyValuePair<int, List<float>> kvp in property.mFrameAddress)
        {
            mFrameAddress[kvp.Key] = new List<float>(kvp.Value);
        }
    }

    /// <summary>
    /// Writes the text position for the frame being recorded.
    /// </summary>
    public void OnWriteFramePos()
    {
        int frame = FrameworkManager.Instance.mVideoFramework.mFrame;
        Vector3 pos = mTextObject.transform.localPosition;
        mFrameAddress[frame] = new List<float>() { pos.x, pos.y, pos.z };
    }

    /// <summary>
    /// Live play: only styled text needs its image, the host shows a plain caption.
    /// </summary>
    public bool OnCheckFileReady()
    {
        if (mText.Length == 0 || mTextAttrib.Length == 0)
        {
            mIsReady = true;
            return true;
        }
        return checkTexture();
    }

    /// <summary>
    /// A made video: every caption, plain ones too, is drawn from its image. One step a call; the
    /// caller polls until it returns true.
    /// </summary>
    public bool OnCheckVideoReady()
    {
        if (mText.Length == 0)
        {
            mTexture = mTransparentBackground;
            mIsReady = true;
            return true;
        }
        return checkTexture();
    }

    private bool checkTexture()
    {
        TextTexureManager manager = FrameworkManager.Instance.mResourceManager.mTextTextureManager;
        TextTexureManager.TextureAttrib attrib;
        switch (mState)
        {
            case TextPropertyState.OnBeginLoad:
                attrib = manager.GetTextureAttrib(mFilePath);
                if (attrib != null)
                {
                    mTexture = attrib.mTexture2d;
                    mState = TextPropertyState.OnFinish;
                }
                else
                {
                    mState = TextPropertyState.OnBeginCreate;
                }
                break;
            case TextPropertyState.OnBeginCreate:
                mFilePath = GetFileName(mText, mTextAttrib);
                manager.CreateText(mText, mTextAttrib, mFilePath);
                mState = TextPropertyState.OnCreating;
                break;
            case TextPropertyState.OnCreating:
                attrib = manager.GetTextureAttrib(mFilePath);
                if (attrib != null)
                {
                    mTexture = attrib.mTexture2d;
                    mTextBounds = new Vector2(attrib.mWidth, attrib.mHeight);
                    mState = TextPropertyState.OnFinish;
                }
                break;
            case TextPropertyState.OnFinish:
                mIsReady = true;
                return true;
        }
        mIsReady = false;
        return false;
    }
}
