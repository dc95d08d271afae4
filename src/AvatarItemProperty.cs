/*
 * Holds one avatar part's load settings: its resource path, target name (set_to), offset and
 * texture-layer names, and render type. It also records the object the part was attached under and
 * the GameObject spawned for it. AvatarItem creates these in Equip and passes them as userData
 * through asynchronous loads, filling in the two object references as loading proceeds.
 * AvatarRowHelper builds them from table rows.
 */
using UnityEngine;

public class AvatarItemProperty
{
    private string mResourceName;
    private string mSetTo;
    private string mOffset;
    private string mLayer;

    public string mItemName;
    private int mRenderType;
    

    private GameObject mParentObject;
    private GameObject mGameObject;

    /// <summary>
    /// 身体属性构造函数
    /// </summary>
    public AvatarItemProperty(string itemName, int avatarType, int renderType, string resource, string setTo, string offset, string layer)
    {
        mItemName = itemName;
        mRenderType = renderType;
        mResourceName = resource;
        mSetTo = setTo;
        mLayer = layer;
        mOffset = offset;
        mParentObject = null;
        mGameObject = null;
        AvatarType = avatarType;
    }

    /// <summary>
    /// This row-based constructor leaves mItemName null, so it carries no item name into later load
    /// calls.
    /// </summary>
    public AvatarItemProperty(int avatarType, int renderType, string resource, string setTo, string offset, string layer)
    {
        mRenderType = renderType;
        mResourceName = resource;
        mSetTo = setTo;
        mLayer = layer;
        mOffset = offset;
        mParentObject = null;
        mGameObject = null;
        AvatarType = avatarType;
    }

    public int AvatarType { get; private set; }
    public string GetResourceName()
    {
        return mResourceName;
    }

    public string GetSetTo()
    {
        return mSetTo;
    }

    public string GetTextureLayer()
    {
        return mLayer;
    }

    public int GetRenderType()
    {
        return mRenderType;
    }

    public string getOffsetName()
    {
        return mOffset;
    }

    public void SetParentObject(GameObject gameobject)
    {
        mParentObject = gameobject;
    }

    /// <summary>
    /// Stays null until a load callback succeeds; AvatarItem.GetGameObjects skips properties still
    /// null.
    /// </summary>
    public void SetSelfGameObject(GameObject gameobject)
    {
        mGameObject = gameobject;
    }

    public GameObject GetParentObject()
    {
        return mParentObject;
    }

    public GameObject GetGameObject()
    {
        return mGameObject;
    }
}
