/*
 * Loads the asset-bundle prefabs that make up one avatar item and attaches them to an Avatar,
 * either parented to a named bone or re-skinned onto its skeleton. Materials and shaders are
 * chosen by the avatar's mirror state and the part's name. Equip creates one AvatarItemProperty
 * per AvatarItemData and starts an asynchronous ResourceManager load for each: render type 1 takes
 * the skin path and any other value the bone path. The load callbacks finish placement, record the
 * spawned object on its property, and keep it in mKeepObjects, or destroy it when the item was
 * unequipped or its target vanished. They then notify mInitOkFunc and set isReady. PropertyInitOK
 * runs the next queued AvatarTask, and UnEquip destroys the objects recorded on the properties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Avatar数据表类
/// </summary>
public class AvatarItem
{
    /// <summary>
    /// Invoked with mItemId from the load callbacks, once per finished part, so an item with
    /// several AvatarItemData entries reports several times.
    /// </summary>
    public delegate void InitOKDelegate(string Itemid);
    public InitOKDelegate mInitOkFunc;
    
    public const int PARENTS_GAMEOBJECT = 1;
    public const int PROPERTY = 2;
    
    private RenderFuncDelegate mRenderFunc;
    #region 字段
    /// <summary>
    /// Name of the object given to Equip; load callbacks look it up with GameObject.Find to decide
    /// whether to keep the spawned part.
    /// </summary>
    private string mGameObjectName;

    public string filepath = string.Empty;

    private bool mIsReady;
    public string mName;

    private Avatar mAvatar;     //身体数据类

    private GameObject mCharacterObject;

    public string mItemId;      //数据表id
    public string mPkgId;       //包id
    public string mSetTo;       //目标节点名
    private int mRender_Type;   //状态类型
    public List<AvatarItemData> mItems;
    /// <summary>
    /// Forwarded to every loadPrefabFromAssetbundle call; the six-argument constructor sets it
    /// false.
    /// </summary>
    private bool useCache;

    private List<RenderFuncDelegate> mRenderFuncs = new List<RenderFuncDelegate>();//物体所需处理方法
    /// <summary>
    /// One property per part from the latest Equip; it is cleared at the start of every Equip, and
    /// UnEquip collects the spawned objects from it.
    /// </summary>
    private List<AvatarItemProperty> mStatusProperties = new List<AvatarItemProperty>();
    #endregion

    /// <summary>
    /// AvatarItem构造函数
    /// </summary>
    public AvatarItem(string itemid, string pkgid, int avatar_type, List<AvatarItemData> items, Avatar avatar, AvatarRuleProperty ruleProperty, bool useCache)
    {
        // The constructors only store state; nothing loads until Equip is called.
        mItemId = itemid;
        mPkgId = pkgid;
        AvatarType = avatar_type;
        CheckRule = ruleProperty;
        mAvatar = avatar;
        mItems = items;
        mIsDelete = false;              //是否删除了身体数据类
        this.useCache = useCache;
    }

    /// <summary>
    /// Same setup as the constructor above, with useCache fixed to false.
    /// </summary>
    public AvatarItem(string itemid, string pkgid, int avatar_type, List<AvatarItemData> items, Avatar avatar, AvatarRuleProperty ruleProperty)
    {
        mItemId = itemid;
        mPkgId = pkgid;
        AvatarType = avatar_type;
        CheckRule = ruleProperty;
        mAvatar = avatar;
        mItems = items;
        mIsDelete = false;
        useCache = false;
    }


    /// <summary>
    /// Holds the resource path of the most recently started load; every assignment is also written
    /// to the log through Log.E.
    /// </summary>
    public string mFilePath
    {
        get
        {
            return filepath;
        }
        set
        {
            filepath = value;
            Log.E("avatar filepath = " + filepath);
        }
    }
    /// <summary>
    /// True whenever mQueueRender is empty, regardless of whether asynchronous prefab loads are
    /// still pending.
    /// </summary>
    public bool isInitOk
    {
        get
        {
            return mQueueRender.Count > 0 ? false : true;
        }
    }
    public int AvatarType { get; set; }

    /// <summary>
    /// Set by UnEquip; once true, PropertyInitOK stops running queued tasks and later load
    /// callbacks destroy their objects instead of keeping them.
    /// </summary>
    public bool mIsDelete
    {
        get;
        set;
    }

    public bool isReady
    {
        get
        {
            return mIsReady;
        }
        set
        {
            mIsReady = value;
        }
    }

    public AvatarRuleProperty CheckRule { get; private set; }

    /// <summary>
    /// Resource paths are mPkgId + "/" + itemid + ".assetbundle": package p1 with item 205 gives
    /// p1/205.assetbundle. Each part's property is added to mStatusProperties before its load is
    /// started, so UnEquip can find its object once the load has filled it in.
    /// </summary>
    public void Equip(GameObject gameobject)
    {
        mGameObjectName = gameobject.name;
        mCharacterObject = gameobject;
        mStatusProperties.Clear();
        for (int i = 0; i < mItems.Count; i++)
        {
            RenderFuncDelegate renderFunc = new RenderFuncDelegate(InitBone);
            if (mItems[i].rendertype == 1)
            {
                renderFunc = new RenderFuncDelegate(InitSkin);
            }
            AvatarItemProperty itemProperty = new AvatarItemProperty(mItems[i].itemid, AvatarType, mItems[i].rendertype, mPkgId + "/" + mItems[i].itemid + ".assetbundle", mItems[i].setto, string.Empty, string.Empty);
            mStatusProperties.Add(itemProperty);
            renderFunc(gameobject, itemProperty);
        }
    }

    /// <summary>
    /// Coroutine helper: the first yield postpones Destroy until the coroutine is resumed.
    /// </summary>
    public IEnumerator DestoryGameObject(GameObject gameobject)
    {
        yield return false;
        GameObject.Destroy(gameobject);
    }
    /// <summary>
    /// The flag is set first so that any load finishing later destroys its object rather than
    /// keeping it. Each spawned object is released from the ResourceManager by name, then
    /// destroyed.
    /// </summary>
    public void UnEquip(GameObject gameobject)
    {
        mIsDelete = true;
        List<GameObject> gameobjects = new List<GameObject>();

        GetGameObjects(ref gameobjects);

        ResourceManager resourcemanager = FrameworkManager.Instance.mResourceManager;
        for (int i = 0; i < gameobjects.Count; i++)
        {
            resourcemanager.DestoryObject(gameobjects[i].name);
            GameObject.Destroy(gameobjects[i]);
        }
    }

    /// <summary>
    /// Records the Equip target as the parent, then loads the prefab asynchronously, with the
    /// property travelling as userData to OnLoadPrefabBoneFinish.
    /// </summary>
    private void InitBone(GameObject parentGameObject, AvatarItemProperty property)
    {
        property.SetParentObject(parentGameObject);
        mFilePath = property.GetResourceName();
        GetResourceManager().loadPrefabFromAssetbundle(property.mItemName, property.GetResourceName(), OnLoadPrefabBoneFinish, property, useCache);
    }
    /// <summary>
    /// Keys are matched as substrings of existing shader names in SetMirrorMaterial, and "other" is
    /// the fallback. Shader.Find runs for every AvatarItem constructed and yields null for a
    /// missing shader, which SetMirrorMaterial logs for "other".
    /// </summary>
    Dictionary<string, Shader> mMapShaders = new Dictionary<string, Shader>() { { "AlphaControl", Shader.Find("UtwCustom/Simple CullOff AlphaTest") }, { "Transparent", Shader.Find("UtwCustom/AlphaControl CullOff Transparency") }, { "IlluminationControl", Shader.Find("UtwCustom/IlluminationControl") },{"other",Shader.Find("UtwCustom/Simple CullOff AlphaTest")} };

    /// <summary>
    /// Used for single-material renderers. The mirror flag is checked first, then "head" and then
    /// "body" in the object's name; any other name leaves the material untouched. SetNewMaterial
    /// passes the avatar root here, so the name tests read the root's name.
    /// </summary>
    private void SetOldMaterial(GameObject gameobject,Renderer render,bool isMirror)
    {
        if (isMirror)
        {
            SetMirrorMaterial(render);
        }
        else if (gameobject.name.Contains("head"))
        {
            SetHeadMaterial(render);
        }
        else if (gameobject.name.Contains("body"))
        {
            SetBodyMaterial(render);
        }       
    }

    /// <summary>
    /// For a renderer with several materials, the first one whose name-ends-with-condition test
    /// equals isMirror becomes the main material. For example, with materials [coat, coat_m], a
    /// mirrored avatar gets coat_m and an unmirrored one gets coat.
    /// </summary>
    private void SetNewMaterial(GameObject gameobject,string condition)
    {
        Renderer[] renders = gameobject.GetComponentsInChildren<Renderer>();
        // The load callbacks reach this method only when the root's x scale is not positive, so
        // from there isMirror is false and a material without the suffix is chosen.
        bool isMirror = mAvatar.GetGameObject().transform.localScale.x > 0;
        foreach (Renderer render in renders)
        {
            if (render is SkinnedMeshRenderer)
            {
                (render as SkinnedMeshRenderer).updateWhenOffscreen = true;
            }
            if (render.materials.Length > 1)
            {
                foreach (Material rm in render.materials)
                {
                    // Strips the suffix Unity adds to instantiated material names so EndsWith can
                    // see "_m". The rename persists on the material.
                    rm.name = rm.name.Replace(" (Instance)", string.Empty);
                    Log.E("m.name = "+rm.name+" "+gameobject.name);
                    if (rm.name.EndsWith(condition) == isMirror)
                    {
                        render.material = rm;
                        break;
                    }
                }
            }
            else
            {
                SetOldMaterial(mAvatar.GetGameObject(),render,isMirror);
            }
        }          
    }
    #region 回调函数
    /// <summary>
    /// On failure, this removes the item from the avatar, advances the queue, notifies, and sets
    /// isReady even though nothing loaded. If the avatar's object is gone, the prefab is destroyed
    /// and the queue advanced, with no notification and isReady unchanged.
    /// </summary>
    private void OnLoadPrefabBoneFinish(bool isSuccess, GameObject gameobject, object userData)
    {
        //回调加载失败
        if (!isSuccess)
        {
            Log.E("prefab is error!!!");
            mAvatar.RemoveItem(this);
            PropertyInitOK();
            if (mInitOkFunc != null)
            {
                mInitOkFunc(mItemId);
            }
            isReady = true;
            return;
        }
        //回调物体为空
        if (mAvatar.GetGameObject() == null)
        {
            GameObject.Destroy(gameobject);
            Log.E("[unity]:GameObject not found!!");
            PropertyInitOK();
            return;
        }
        // Removing "(Clone)" leaves the asset's own name, which the head/body tests and UnEquip's
        // DestoryObject-by-name rely on.
        gameobject.name = gameobject.name.Replace("(Clone)", string.Empty);
        Renderer[] renders = gameobject.GetComponentsInChildren<Renderer>();
        // A positive x scale on the avatar root means mirrored and takes precedence: every
        // renderer gets the mirror treatment whatever the part is named. Otherwise the part's name
        // picks head, then body, then SetNewMaterial.
        if (mAvatar.GetGameObject().transform.localScale.x > 0)
        {
            foreach (Renderer render in renders)
            {
                if (render is SkinnedMeshRenderer)
                {
                    (render as SkinnedMeshRenderer).updateWhenOffscreen = true;
                }
                SetMirrorMaterial(render);
            }
        }
        else if(gameobject.name.Contains("head"))
        {
            foreach (Renderer render in renders)
            {
                if (render is SkinnedMeshRenderer)
                {
                    (render as SkinnedMeshRenderer).updateWhenOffscreen = true;
                }
                SetHeadMaterial(render);
            }
        }
        else if (gameobject.name.Contains("body"))
        {
            foreach (Renderer render in renders)
            {
                if (render is SkinnedMeshRenderer)
                {
                    (render as SkinnedMeshRenderer).updateWhenOffscreen = true;
                }
                SetBodyMaterial(render);
            }
        }
        else
        {
            SetNewMaterial(gameobject, "_m");
        }
        // The local pose is captured before reparenting, because setting transform.parent keeps
        // the world pose and rewrites the local values. Restoring them afterwards makes the
        // prefab's authored offsets apply relative to the bone.
        Vector3 localposition = gameobject.transform.localPosition;
        Vector3 p = new Vector3(localposition.x, localposition.y, localposition.z);
        localposition = gameobject.transform.localEulerAngles;
        Vector3 r = new Vector3(localposition.x, localposition.y, localposition.z);
        localposition = gameobject.transform.localScale;
        Vector3 s = new Vector3(localposition.x, localposition.y, localposition.z);
        AvatarItemProperty property = userData as AvatarItemProperty;
        property.SetSelfGameObject(gameobject);
        Transform bone;
        // set_to is the key into mAvatar.Bones. When no bone matches, the part stays unparented
        // but still receives the saved local values.
        if (mAvatar.Bones.TryGetValue(property.GetSetTo(), out bone))
        {
            gameobject.transform.parent = bone;
        }
        else
        {
            Log.E("not fount bone!!!:" + property.GetSetTo());
        }
        // Copies the avatar root's layer onto the part and all of its descendants.
        ChangeLayer(gameobject.transform, mAvatar.GetGameObject().layer);
        property.GetGameObject().transform.localPosition = p;
        property.GetGameObject().transform.localEulerAngles = r;
        property.GetGameObject().transform.localScale = s;
        PropertyInitOK();

        // The part is kept only if the item was not unequipped and an object with the Equip
        // target's name still exists. GameObject.Find sees only active objects, so an inactive
        // target also leads to destruction.
        GameObject oldGameObject = GameObject.Find(mGameObjectName);
        if (mIsDelete || oldGameObject == null)
        {
            GameObject.Destroy(gameobject);
        }
        else
        {
            mKeepObjects.Add(gameobject);
        }
        if (mInitOkFunc != null)
        {
            mInitOkFunc(mItemId);
        }
        isReady = true;
    }

    /// <summary>
    /// First picks the first material whose name ends in "_m", falling back to the current main
    /// material. Then each material whose name contains "head" gets the fallback shader. Every
    /// other material gets the first mMapShaders entry whose key appears in its current shader
    /// name, or the fallback if none matches. A shader named Legacy Shaders/Transparent/Diffuse
    /// matches only "Transparent" and so receives that entry's shader.
    /// </summary>
    private void SetMirrorMaterial(Renderer render)
    {
        bool isok = false;
        Shader shader = mMapShaders["other"];
        if (shader == null)
        {
            Log.E("not found shader = UtwCustom/Simple CullOff AlphaTest");
        }
        Material mainMaterial = render.material;
        foreach (Material m in render.materials)
        {
            // Stripping the instance suffix here also affects the "head" name test in the second
            // loop.
            m.name = m.name.Replace(" (Instance)", string.Empty);
            if (m.name.EndsWith("_m"))
            {
                mainMaterial = m;
                break;
            }
        }
        foreach (Material m in render.materials)
        {
            isok = false;
            // The chosen "_m" material, or the original main material, is kept as the active one.
            render.material = mainMaterial;
            if (m.name.Contains("head"))
            {
                m.shader = shader;
            }
            else
            {
                foreach (KeyValuePair<string, Shader> pair in mMapShaders)
                {
                    if (m.shader.name.Contains(pair.Key))
                    {
                        m.shader = pair.Value;
                        isok = true;
                        break;
                    }
                }
                if (!isok)
                {
                    m.shader = shader;
                }
            }            
        }
    }

    /// <summary>
    /// The shader variable is never reset, so once one material's shader name contains
    /// "Transparent", it and every later material get the Transparent shader. Materials [A opaque,
    /// B transparent, C opaque] end up as other, Transparent, Transparent. The last material not
    /// ending in "_m" becomes the main one.
    /// </summary>
    private void SetHeadMaterial(Renderer render)
    {
        Shader shader = mMapShaders["other"];
        foreach (Material m in render.materials)
        {
            if (m.shader.name.Contains("Transparent"))
            {
                shader = mMapShaders["Transparent"];
            }
            m.shader = shader;
            // Each material name must contain " (Instance)", since IndexOf returns -1 otherwise
            // and Remove then throws ArgumentOutOfRangeException.
            m.name = m.name.Remove(m.name.IndexOf(" (Instance)"));
            if (!m.name.EndsWith("_m"))
            {
                render.material = m;
            }
        }
    }

    /// <summary>
    /// Every material gets the AlphaControl entry's shader, and the last one whose suffix-stripped
    /// name does not end in "_m" becomes main. Names must contain " (Instance)" for the Remove
    /// call, and they are left unrenamed.
    /// </summary>
    private void SetBodyMaterial(Renderer render)
    {
        Shader shader = mMapShaders["AlphaControl"];
        foreach (Material m in render.materials)
        {
            m.shader = shader;
            if (!m.name.Remove(m.name.IndexOf(" (Instance)")).EndsWith("_m"))
            {
                render.material = m;
            }
        }
    }

    /// <summary>
    /// Zeroes the part's local rotation and position under the avatar root. It then replaces each
    /// skinned renderer's bone array with the avatar's bones matched by name, index for index; a
    /// bone name missing from mAvatar.Bones leaves a null slot.
    /// </summary>
    private void SetSkin(GameObject gameobject)
    {
        gameobject.transform.localEulerAngles = Vector3.zero;
        gameobject.transform.localPosition = Vector3.zero;

        SkinnedMeshRenderer[] renders = gameobject.GetComponentsInChildren<SkinnedMeshRenderer>();
        if (renders == null)
        {
            Log.E(gameobject.name + " SkinnedMeshRenderer is empty");
            PropertyInitOK();
            return;
        }

        Transform bone;
        Transform[] transforms;

        foreach (SkinnedMeshRenderer render in renders)
        {
            transforms = new Transform[render.bones.Length];
            for (int i = 0, j = render.bones.Length; i < j; i++)
            {
                if (mAvatar.Bones.TryGetValue(render.bones[i].name, out bone))
                {
                    transforms[i] = bone;
                }
            }
            render.bones = transforms;
        }
    }

    /// <summary>
    /// Same as InitBone, except that the load result goes to OnLoadPrefabSkinFinish.
    /// </summary>
    private void InitSkin(GameObject parentGameObject, AvatarItemProperty property)
    {
        property.SetParentObject(parentGameObject);
        mFilePath = property.GetResourceName();
        GetResourceManager().loadPrefabFromAssetbundle(property.mItemName, property.GetResourceName(), OnLoadPrefabSkinFinish, property, useCache);
    }

    /// <summary>
    /// Differs from the bone callback in its early exits: a failed load does not set isReady, and a
    /// missing avatar object returns without advancing the queue.
    /// </summary>
    private void OnLoadPrefabSkinFinish(bool isSuccess, GameObject gameobject, object userData)
    {
        if (!isSuccess)
        {
            Log.E("prefab is error!!!");
            mAvatar.RemoveItem(this);
            PropertyInitOK();
            if (mInitOkFunc != null)
            {
                mInitOkFunc(mItemId);
            }
            return;
        }

        if (mAvatar.GetGameObject() == null)
        {
            GameObject.Destroy(gameobject);
            Log.E("[unity]:GameObject not found!!");
            return;
        }
        gameobject.name = gameobject.name.Replace("(Clone)", string.Empty);
        gameobject.transform.localPosition = Vector3.zero;
        // The part is parented to the avatar root rather than to a bone; its bones are rebound
        // afterwards by SetSkin, which also zeroes the local pose again.
        gameobject.transform.parent = mAvatar.GetGameObject().transform;
        
        Renderer[] renders = gameobject.GetComponentsInChildren<Renderer>();
        if (mAvatar.GetGameObject().transform.localScale.x > 0)
        {
            foreach (Renderer render in renders)
            {
                if (render is SkinnedMeshRenderer)
                {
                    (render as SkinnedMeshRenderer).updateWhenOffscreen = true;
                }
                SetMirrorMaterial(render);
            }
        }
        else if(gameobject.name.Contains("head"))
        {
            foreach (Renderer render in renders)
            {
                if (render is SkinnedMeshRenderer)
                {
                    (render as SkinnedMeshRenderer).updateWhenOffscreen = true;
                }
                SetHeadMaterial(render);
            }
        }
        else if (gameobject.name.Contains("body"))
        {
            foreach (Renderer render in renders)
            {
                if (render is SkinnedMeshRenderer)
                {
                    (render as SkinnedMeshRenderer).updateWhenOffscreen = true;
                }
                SetBodyMaterial(render);
            }
        }
        else
        {
            SetNewMaterial(gameobject, "_m");
        }
        
        // Material selection happens before the bone rebind and layer change, so all three work on
        // the same renderer set.
        SetSkin(gameobject);    //换骨骼
        ChangeLayer(gameobject.transform, mAvatar.GetGameObject().layer);

        AvatarItemProperty property = userData as AvatarItemProperty;
        property.SetSelfGameObject(gameobject);
        PropertyInitOK();
        GameObject oldGameObject = GameObject.Find(mGameObjectName);
        if (mIsDelete || oldGameObject == null)
        {
            GameObject.Destroy(gameobject);
        }
        else
        {
            mKeepObjects.Add(gameobject);
        }
        if (mInitOkFunc != null)
        {
            mInitOkFunc(mItemId);
        }
        isReady = true;
    }

    //验证并换贴图
    private void InitTexture(GameObject parentGameObject, AvatarItemProperty property)
    {
        // Loads the texture asynchronously, with the property passed as userData to
        // OnLoadTextureFinish.
        GetResourceManager().LoadTexture(property.GetResourceName(), OnLoadTextureFinish, property);
    }

    //设置贴图
    private void OnLoadTextureFinish(bool isSuccess, Texture texture, object userData)
    {
        // A failed load returns without PropertyInitOK, so any remaining queued tasks do not
        // advance from this path.
        if (!isSuccess)
            return;

        if (mAvatar.GetGameObject() == null)
        {
            Log.E("[unity]:GameObject not found!!");
            return;
        }

        AvatarItemProperty property = userData as AvatarItemProperty;
        // Searches the object given to Equip, not the avatar root.
        SkinnedMeshRenderer[] renders = mCharacterObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer render in renders)
        {
            foreach (Material m in render.materials)
            {
                // Normalizes names before comparing: "Shirt_ipod (Instance)" becomes "Shirt_ipod
                // ", then "Shirt ", and after removing spaces and lowercasing, "shirt" matches a
                // set_to of "Shirt". The first two replacements are stored on the material.
                m.name = m.name.Replace("(Instance)", string.Empty);
                m.name = m.name.Replace("_ipod", string.Empty);
                if (m.name.Replace(" ", string.Empty).ToLower().Equals(property.GetSetTo().ToLower()))
                {
                    m.mainTexture = texture;
                }
            }
        }

        // Applies the same name match to plain MeshRenderers, so static meshes receive the texture
        // as well.
        MeshRenderer[] mrenders = mCharacterObject.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer render in mrenders)
        {
            foreach (Material m in render.materials)
            {
                m.name = m.name.Replace("(Instance)", string.Empty);
                m.name = m.name.Replace("_ipod", string.Empty);
                if (m.name.Replace(" ", string.Empty).ToLower().Equals(property.GetSetTo().ToLower()))
                {
                    m.mainTexture = texture;
                }
            }
        }

        PropertyInitOK();
        isReady = true;
    }

    private void InitTextureValue(GameObject parentGameObject, AvatarItemProperty property)
    {
        // Looks up a direct child named by the resource name; if no child has that name,
        // resourceChild is null and the loop throws.
        Transform resourceChild = parentGameObject.transform.FindChild(property.GetResourceName());
        foreach (Material material in resourceChild.gameObject.GetComponent<Renderer>().materials)
        {
            if (material.name.ToLower().Equals(property.GetSetTo()))
            {

            }
        }
        PropertyInitOK();
    }

    /// <summary>
    /// Does nothing after UnEquip. Otherwise it removes the oldest task and runs it synchronously,
    /// one per call, in first-in first-out order. A task that starts a load ends up here again from
    /// its callback, so queued work proceeds one step per finished part.
    /// </summary>
    private void PropertyInitOK()
    {
        if (mIsDelete)
        {
            return;
        }
        if (mQueueRender.Count > 0)
        {
            AvatarTask task = mQueueRender[0];
            mQueueRender.RemoveAt(0);
            task.Execute();
        }
    }
    #endregion

    /// <summary>
    /// One part of the item: rendertype 1 selects the skinned path, and setto names the target bone
    /// or the material to match.
    /// </summary>
    public class AvatarItemData
    {
        public string itemid;
        public int rendertype;
        public string setto;
        public AvatarItemData(string itemid, int rendertype, string setto)
        {
            this.itemid = itemid;
            this.setto = setto;
            this.rendertype = rendertype;
        }
    }

    /// <summary>
    /// Binds a render function to its target object and property so it can run later from
    /// PropertyInitOK.
    /// </summary>
    public class AvatarTask
    {
        public RenderFuncDelegate mFunc;

        public GameObject mGameobject;
        public AvatarItemProperty mProperty;
        public AvatarTask(GameObject gameobject, AvatarItemProperty property, RenderFuncDelegate func)
        {
            mFunc = func;
            mGameobject = gameobject;
            mProperty = property;
        }

        public void Execute()
        {
            mFunc(mGameobject, mProperty);
        }
    }

    /// <summary>
    /// Consumed from the front by PropertyInitOK; isInitOk reports whether it is empty.
    /// </summary>
    private List<AvatarTask> mQueueRender = new List<AvatarTask>();

    #region Method
    public ResourceManager GetResourceManager()
    {
        return FrameworkManager.Instance.mResourceManager;
    }

    public delegate void RenderFuncDelegate(GameObject gameobject, AvatarItemProperty property);

    private int mCurrentStatus = 1;

    /// <summary>
    /// Appends to the caller's list without clearing it, and skips properties whose load has not
    /// yet produced an object.
    /// </summary>
    public void GetGameObjects(ref List<GameObject> gameobjects)
    {
        for (int i = 0; i < mStatusProperties.Count; i++)
        {
            if (mStatusProperties[i].GetGameObject() != null)
            {
                gameobjects.Add(mStatusProperties[i].GetGameObject());
            }
        }
    }

    /// <summary>
    /// Parts kept after a successful load; UnEquip finds the objects to destroy through
    /// mStatusProperties instead.
    /// </summary>
    private List<GameObject> mKeepObjects = new List<GameObject>();

    /// <summary>
    /// Recurses depth-first, so every descendant at any depth gets the layer, not just direct
    /// children.
    /// </summary>
    public void ChangeLayer(Transform transform, int layer)
    {
        transform.gameObject.layer = layer;
        for (int i = 0, j = transform.childCount; i < j; i++)
        {
            ChangeLayer(transform.GetChild(i), layer);
        }
    }

    /// <summary>
    /// 根据player当前状态显示或隐藏
    /// </summary>
    private void InitShowState(GameObject initObject)
    {
        // The object's active state follows the visibility of the character with the avatar's
        // mCharacterId; a lookup that returns null throws at IsVisible.
        Character character = FrameworkManager.Instance.mStickerFramework.GetCharacterFromCharacterId(mAvatar.mCharacterId);
        initObject.SetActive(character.IsVisible);
    }
    #endregion
}
