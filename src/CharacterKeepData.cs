/*
 * Holds a snapshot of one character's position, rotation, outfit, animation, visibility and face,
 * filled either from a live Character (UpdateData) or from a saved JSON record (ReadJson) and
 * written out again by ToJson. The Set* methods push the snapshot back onto mCharacter. The JSON
 * uses short keys such as "pos", "anid" and "ftp", and vectors are stored as comma-separated
 * invariant-culture floats. Faces are saved either inline as type plus data, or as an id into the
 * record list's resource table that ReadJson maps back to a file name. Face textures load through
 * callbacks, so mFaceTexture can stay null until loading finishes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class CharacterKeepData
{
    public Character mCharacter;

    public Vector3 mPos;

    public Vector3 mRot;

    public string mAvatarItems;

    public bool mIsVisible;

    /// <summary>
    /// Database rows for the current animation; row 0's "animation_name" and "type" columns drive
    /// isAction and getAnimationType.
    /// </summary>
    public List<IDictionary<string, string>> mAnimationDatas;

    public Texture mFaceTexture;

    public string mFaceData;

    /// <summary>
    /// Zero means no animation; both ReadJson and UpdateData replace it with the character's first
    /// idle animation.
    /// </summary>
    public int mAnimationId;

    public bool mIsPassive;

    public string userId;

    /// <summary>
    /// Playback time captured from the running animation, saved as "ant" and passed to
    /// AnimationControl.setBeginFrame by SetBeginFrame.
    /// </summary>
    public float mBeginTime;

    public int mFaceIndex;

    public int mAnimationType;

    public Character.FaceType mFacetype;

    public bool mIsAction;

    /// <summary>
    /// Resolved face path, copied onto the character just before changeFace in SetFace and
    /// ResetFace.
    /// </summary>
    public string mFacePath = string.Empty;

    /// <summary>
    /// mCharacter comes from the saved "uid" user's focus character, so that user must already be
    /// in CharacterManager.mUsers or the lookup throws.
    /// </summary>
    public CharacterKeepData(ref IDictionary<string, object> json, ref RecordDataList datalist)
    {
        this.ReadJson(json, ref datalist);
    }

    /// <summary>
    /// Captures the character's current live state through UpdateData.
    /// </summary>
    public CharacterKeepData(Character character, RecordDataList list, RecordData data)
    {
        this.mCharacter = character;
        this.UpdateData(this.mCharacter, list, data);
    }

    /// <summary>
    /// Needs at least one animation row; the first row's animation name starting with "action"
    /// marks it as an action.
    /// </summary>
    public bool isAction
    {
        get
        {
            return this.mAnimationDatas[0]["animation_name"].StartsWith("action");
        }
    }

    /// <summary>
    /// Besides building the dictionary, this registers every avatar item, the animation id and the
    /// face resource in resource, so the JSON and the resource list stay consistent.
    /// </summary>
    public IDictionary<string, object> ToJson(ref RecordDataList datalist, ref RecordDataList.RecordDataListResource resource, RecordData data)
    {
        IDictionary<string, object> json = new Dictionary<string, object>();
        json.Add("vs", this.mIsVisible);
        json.Add("ant", this.mBeginTime);
        json.Add("uid", this.mCharacter.UserId);
        json.Add("pos", string.Concat(new object[]
        {
                    string.Empty,
                    this.mPos.x.ToString(CultureInfo.InvariantCulture),
                    ",",
                    this.mPos.y.ToString(CultureInfo.InvariantCulture),
                    ",",
                    this.mPos.z.ToString(CultureInfo.InvariantCulture)
        }));
        json.Add("rot", string.Concat(new object[]
        {
                    string.Empty,
                    this.mRot.x.ToString(CultureInfo.InvariantCulture),
                    ",",
                    this.mRot.y.ToString(CultureInfo.InvariantCulture),
                    ",",
                    this.mRot.z.ToString(CultureInfo.InvariantCulture)
        }));
        json.Add("avitems", this.mAvatarItems);
        // Avatar items are a comma-separated id list; empty pieces are skipped, e.g. "12,34,"
        // registers 12 and 34.
        string[] avatarItemIds = this.mAvatarItems.Split(new char[]
        {
                    ','
        });
        for (int i = 0; i < avatarItemIds.Length; i++)
        {
            if (avatarItemIds[i].Length > 0)
            {
                resource.AddAvatarItemString(int.Parse(avatarItemIds[i]));
            }
        }
        json.Add("anid", this.mAnimationId);
        resource.AddAnimationId(this.mAnimationId);
        // Draft records keep the face inline as type and data, with no resource entry.
        if (FrameworkManager.Instance.mVideoFramework.mRecordDataList.mIsDraft)
        {
            json.Add("ftp", string.Empty + (int)this.mFacetype);
            json.Add("fd", this.mFaceData);
        }
        else if (datalist.Count == 1 && data.mPropertys.Count == 1)
        {
            if (this.mIsVisible && Utility.getAnimationType(this.mAnimationId, 11) != 3)
            {
                string path = FrameworkManager.Instance.mResourceManager.mFaceTextureControl.GetPath(this.mFacetype, this.mFaceData);
                Log.E(string.Concat(new object[]
                {
                            "facetype = ",
                            (int)this.mFacetype,
                            ":",
                            this.mFaceData,
                            ":",
                            path
                }));
                // FramyStar faces stay inline and are counted with IncFaceType. Any other type is
                // saved as the resource index of its resolved path and tagged FILE_PATH, which
                // ReadJson turns back into a file name.
                if (this.mFacetype == Character.FaceType.FramyStar)
                {
                    json.Add("ftp", string.Empty + (int)this.mFacetype);
                    json.Add("fd", this.mFaceData);
                    resource.IncFaceType((int)this.mFacetype, this.mFaceData);
                }
                else
                {
                    int resourceId = resource.GetResourceFileName(path);
                    json.Add("resid", resourceId);
                    json.Add("ftp", string.Empty + (int)Character.FaceType.FILE_PATH);
                }
            }
        }
        else
        {
            string path = FrameworkManager.Instance.mResourceManager.mFaceTextureControl.GetPath(this.mFacetype, this.mFaceData);
            Log.E(string.Concat(new object[]
            {
                        "facetype = ",
                        (int)this.mFacetype,
                        ":",
                        this.mFaceData,
                        ":",
                        path
            }));
            if (this.mFacetype == Character.FaceType.FramyStar)
            {
                json.Add("ftp", string.Empty + (int)this.mFacetype);
                json.Add("fd", this.mFaceData);
                resource.IncFaceType((int)this.mFacetype, this.mFaceData);
            }
            else
            {
                int resourceId = resource.GetResourceFileName(path);
                json.Add("resid", resourceId);
                json.Add("ftp", string.Empty + (int)Character.FaceType.FILE_PATH);
            }
        }
        json.Add("anp", this.mIsPassive);
        json.Add("ac", this.mIsAction);
        return json;
    }

    /// <summary>
    /// Parses the "type" column of the first row, giving 0 when there are no rows.
    /// </summary>
    public int getAnimationType()
    {
        if (this.mAnimationDatas.Count > 0)
        {
            return int.Parse(this.mAnimationDatas[0]["type"].ToString());
        }
        return 0;
    }

    /// <summary>
    /// Keys "vs", "anid", "uid", "ant", "pos", "rot", "avitems" and "anp" are read without checks,
    /// so a missing one throws; only "ftp" is optional.
    /// </summary>
    public void ReadJson(IDictionary<string, object> json, ref RecordDataList list)
    {
        this.mIsVisible = bool.Parse(json["vs"].ToString());
        this.mAnimationId = int.Parse(json["anid"].ToString());
        this.mCharacter = FrameworkManager.Instance.mCharacterManager.mUsers[json["uid"].ToString()].mFocusCharacter;
        // Id 0 falls back to the first idle animation, and the character's last animation id is
        // set to match.
        if (this.mAnimationId == 0)
        {
            this.mAnimationId = this.mCharacter.mSpecialAnimations.Idles[0];
            this.mCharacter.mLastAnimationId = this.mAnimationId;
            this.mAnimationType = 0;
        }
        // Fetches this character's rows for the animation joined with its icon type; when nothing
        // matches, the first idle animation is queried instead.
        string sql = string.Format("SELECT animations.* , animation_icon.type FROM animation_icon, animations WHERE animation_icon.id = animations.id and animation_icon.id = '{0}' and animations.character_id = '{1}'", this.mAnimationId, this.mCharacter.CharacterId);
        this.mAnimationDatas = FrameworkManager.Instance.mResourceManager.Query(sql);
        if (this.mAnimationDatas == null || this.mAnimationDatas.Count == 0)
        {
            sql = string.Format("SELECT animations.* , animation_icon.type FROM animation_icon, animations WHERE animation_icon.id = animations.id and animation_icon.id = '{0}' and animations.character_id = '{1}'", this.mCharacter.mSpecialAnimations.Idles[0], this.mCharacter.CharacterId);
            this.mAnimationDatas = FrameworkManager.Instance.mResourceManager.Query(sql);
        }
        // Recomputed from the fetched rows, replacing the 0 set in the fallback branch above.
        this.mAnimationType = this.getAnimationType();
        this.mBeginTime = float.Parse(json["ant"].ToString());
        // "pos" holds "x,y,z", e.g. "0.5,0,-1.25" gives (0.5, 0, -1.25); fewer than three parts
        // throws.
        string[] coords = json["pos"].ToString().Split(new char[]
        {
                    ','
        });
        this.mPos.Set(float.Parse(coords[0], CultureInfo.InvariantCulture), float.Parse(coords[1], CultureInfo.InvariantCulture), float.Parse(coords[2], CultureInfo.InvariantCulture));
        coords = json["rot"].ToString().Split(new char[]
        {
                    ','
        });
        this.mRot.Set(float.Parse(coords[0], CultureInfo.InvariantCulture), float.Parse(coords[1], CultureInfo.InvariantCulture), float.Parse(coords[2], CultureInfo.InvariantCulture));
        this.mAvatarItems = json["avitems"].ToString();
        Log.E("mAnimationId");
        this.mIsPassive = bool.Parse(json["anp"].ToString());
        // A type-3 animation or a hidden character takes the face currently on the character; a
        // saved "ftp" below still overrides it.
        if (this.mAnimationType == 3 || !this.mIsVisible)
        {
            this.mFaceData = this.mCharacter.mCharacterFaceData;
            this.mFacetype = this.mCharacter.mFaceType;
            this.mFaceIndex = this.mCharacter.mFaceIndex;
        }
        if (json.ContainsKey("ftp"))
        {
            this.mFacetype = (Character.FaceType)Enum.Parse(typeof(Character.FaceType), json["ftp"].ToString());
            // For FILE_PATH, "resid" indexes the list's resource table to get the file name;
            // mFacePath is then recomputed by GetPath.
            if (this.mFacetype == Character.FaceType.FILE_PATH)
            {
                int resourceId = int.Parse(json["resid"].ToString());
                this.mFaceData = list.mResource.GetFileNameById(resourceId);
                this.mFacePath = this.mFaceData;
            }
            else
            {
                this.mFaceData = json["fd"].ToString();
            }
            this.mFacePath = FrameworkManager.Instance.mResourceManager.mFaceTextureControl.GetPath(this.mFacetype, this.mFaceData);
            // Loading finishes in the callback; on failure mFaceTexture keeps its previous value.
            FrameworkManager.Instance.mResourceManager.mFaceTextureControl.LoadTexture(this.mFacetype, this.mFaceData, delegate(bool isSuccess, Texture texture)
            {
                if (isSuccess)
                {
                    this.mFaceTexture = texture;
                }
                else
                {
                    Log.E("face not found!!!");
                }
            });
        }
    }

    public void UpdateData(Character character, RecordDataList list, RecordData data)
    {
        this.mAnimationType = character.getAnimationType();
        // Current playback time of the character's running animation, so playback can resume at
        // the same point.
        this.mBeginTime = AnimationControl.getAnimationTime(character, character.AnimationName);
        Vector3 localPosition = character.GameObject.transform.localPosition;
        this.mPos = new Vector3(localPosition.x, localPosition.y, localPosition.z);
        Vector3 localEulerAngles = character.GameObject.transform.localEulerAngles;
        this.mRot = new Vector3(localEulerAngles.x, localEulerAngles.y, localEulerAngles.z);
        this.mAvatarItems = character.Avatar.GetEquipItem();
        this.mIsVisible = character.IsVisible;
        // The rows are copied into new dictionaries, so later changes to the character's own list
        // leave this snapshot untouched.
        this.CopyDataRows(ref character.manimationdatas, out this.mAnimationDatas);
        this.mAnimationId = character.mLastAnimationId;
        this.mAnimationType = character.getAnimationType();
        // Same idle fallback as in ReadJson when the character has no last animation.
        if (this.mAnimationId == 0)
        {
            this.mAnimationId = character.mSpecialAnimations.Idles[0];
            character.mLastAnimationId = this.mAnimationId;
            this.mAnimationType = 0;
        }
        this.mFaceData = character.mCharacterFaceData;
        this.mIsPassive = character.mIsPassive;
        // The texture comes from the user's entry in mUsers, which must exist for this character's
        // UserId.
        this.mFaceTexture = FrameworkManager.Instance.mCharacterManager.mUsers[character.UserId].mTexture;
        this.mFacetype = character.mFaceType;
        // Registers the face type and data with the record list's resources at capture time.
        list.mResource.IncFaceType((int)this.mFacetype, this.mFaceData);
    }

    public bool isAnimationReady
    {
        get
        {
            return this.mCharacter.mAnimatinPlayer.isReady;
        }
    }

    public float AnimationSpeed
    {
        set
        {
            AnimationControl.setSpeed(this.mCharacter, value);
        }
    }

    public void SetBeginFrame()
    {
        AnimationControl.setBeginFrame(this.mCharacter, this.mBeginTime);
    }

    /// <summary>
    /// Like SetBeginFrame, but with an explicit time instead of mBeginTime.
    /// </summary>
    public void SetBeginAnimationPos(float pos)
    {
        Log.E("set begin time= " + pos);
        AnimationControl.setBeginFrame(this.mCharacter, pos);
    }

    public void SetPos()
    {
        this.mCharacter.GameObject.transform.localPosition = this.mPos;
        this.mCharacter.GameObject.transform.localEulerAngles = this.mRot;
    }

    /// <summary>
    /// Clears first so items from the current outfit do not remain next to the saved set.
    /// </summary>
    public void SetAvatarItems()
    {
        this.mCharacter.Avatar.Clear();
        this.mCharacter.Avatar.Equip(this.mAvatarItems, false);
    }

    /// <summary>
    /// Each row becomes a new Dictionary with the same string keys and values, so source and target
    /// share no dictionary instance.
    /// </summary>
    public void CopyDataRows(ref List<IDictionary<string, string>> source, out List<IDictionary<string, string>> target)
    {
        target = new List<IDictionary<string, string>>();
        foreach (IDictionary<string, string> row in source)
        {
            Dictionary<string, string> rowCopy = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> pair in row)
            {
                rowCopy.Add(pair.Key, pair.Value);
            }
            target.Add(rowCopy);
        }
    }

    /// <summary>
    /// Hidden characters only get Show(false). Visible ones replay their rows through the passive
    /// or the normal handler. For a normal animation of type 1 or 3, the character is then moved to
    /// the local origin with zero rotation, which undoes an earlier SetPos.
    /// </summary>
    public void SetAnimation()
    {
        if (this.mIsVisible)
        {
            if (this.mIsPassive)
            {
                this.mCharacter.OnPassiveAnimationDataFound(this.mAnimationDatas, true);
            }
            else
            {
                this.mCharacter.OnAnimationDataFound(this.mAnimationDatas, true);
                int animationType = this.getAnimationType();
                if (animationType == 1 || animationType == 3)
                {
                    this.mCharacter.GameObject.transform.localPosition = Vector3.zero;
                    this.mCharacter.GameObject.transform.localEulerAngles = Vector3.zero;
                }
            }
        }
        else
        {
            Log.E("SetAnimation is show = " + this.userId + ":" + this.mIsVisible + ":" + this.mCharacter.IsVisible);
            this.mCharacter.Show(this.mIsVisible);
        }
    }

    /// <summary>
    /// Drops the cached texture and reloads it even when one is present, then applies it; hidden
    /// characters are skipped.
    /// </summary>
    public void ResetFace()
    {
        if (this.mIsVisible)
        {
            this.mFaceTexture = null;
            FrameworkManager.Instance.mResourceManager.mFaceTextureControl.LoadTexture(this.mFacetype, this.mFaceData, delegate(bool isSuccess, Texture texture)
            {
                if (isSuccess)
                {
                    this.mFaceTexture = texture;
                    this.mCharacter.mFacePath = this.mFacePath;
                    this.mCharacter.changeFace(this.mFaceTexture);
                }
                else
                {
                    Log.E("load face error!!!!" + this.mFaceData);
                }
            });
        }
    }

    public void ResetAnimation()
    {
    }

    /// <summary>
    /// Reuses mFaceTexture when it is set and loads it otherwise; both paths copy mFacePath to the
    /// character before changeFace.
    /// </summary>
    public void SetFace()
    {
        if (this.mFaceTexture == null)
        {
            FrameworkManager.Instance.mResourceManager.mFaceTextureControl.LoadTexture(this.mFacetype, this.mFaceData, delegate(bool isSuccess, Texture texture)
            {
                if (isSuccess)
                {
                    this.mFaceTexture = texture;
                    this.mCharacter.mFacePath = this.mFacePath;
                    this.mCharacter.changeFace(this.mFaceTexture);
                }
                else
                {
                    Log.E("load face error!!!!" + this.mFaceData);
                }
            });
        }
        else
        {
            this.mCharacter.mFacePath = this.mFacePath;
            this.mCharacter.changeFace(this.mFaceTexture);
        }
    }

    public void SetShow()
    {
        this.mCharacter.Show(this.mIsVisible);
    }
}
