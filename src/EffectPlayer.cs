/*
 * Attaches effect prefabs to a character's bones and adjusts their materials for mirroring,
 * alongside a name-keyed queue of effect requests. The table-driven PlayEffect clears earlier
 * objects, records an EffectData per row and asks the resource manager to load each prefab from an
 * asset bundle. Its load callback parents the prefab under a bone from the map given to setBone,
 * loops its animations, applies SetMirrorMaterial and adds it to mEffectObject, which checkMirror
 * later walks again. The name-based PlayEffect only enqueues requests with rising serial numbers
 * and registers OnLoadingUpdate with FrameworkManager; Stop clears both the attached objects and
 * that queue.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("")]
public class EffectPlayer : MonoBehaviour
{
	private const string PATH = @"Prefabs/Effects/";
	/// <summary>
	/// The private parameterless constructor forces every request to be built with a name, callback
	/// and serial number.
	/// </summary>
	private class EffectLoadInfo
	{
		private EffectLoadInfo() { }

		public EffectLoadInfo(string name, EffectController.EffectEndCallback callback, int serialNumber)
		{
			Name = name;
			Callback = callback;
			SerialNumber = serialNumber;
		}

		public string Name { get; private set; }

		public EffectController.EffectEndCallback Callback { get; private set; }

		public int SerialNumber { get; private set; }
	}

	private bool mIsLoading;
	private Queue<EffectLoadInfo> mLoadingQueue;
	private EffectLoadInfo mCurrentLoadingEffect;

	private Dictionary<string, EffectController> mEffects;
	private List<string> mRemovingList;
	private int mLoadingSerialNumber = 0;
	private int mCleaningSerialNumber = 0;
	private List<GameObject> mRemoveObjects;

	private Dictionary<string, Transform> mBones;

	/// <summary>
	/// True only when every EffectController in mEffects reports ready; it stops at the first one
	/// that is not, and is true when mEffects is empty.
	/// </summary>
	public bool isReady
	{
		get
		{
			bool ready = true;
			foreach(EffectController effect in mEffects.Values)
			{
				ready &= effect.isRady();
				if(ready == false)
					break;
			}
			return ready;
		}
	}

	public Dictionary<string, Transform> Bones
	{
		get
		{
			return mBones;
		}
	}

	void Awake()
	{
		mLoadingQueue = new Queue<EffectLoadInfo>();
		mEffects = new Dictionary<string, EffectController>();
		mRemovingList = new List<string>();
	}
	
	void OnLoadingUpdate()
	{
	}

	public void show(bool isShow)
	{
		// Acts only on the effect whose name matches the current loading request; with no current
		// request or no such entry, nothing happens.
		if(mEffects != null && mCurrentLoadingEffect != null && mEffects.ContainsKey(mCurrentLoadingEffect.Name))
		{
			mEffects[mCurrentLoadingEffect.Name].show(isShow);
		}
	}

	void OnPlayingUpdate()
	{

	}

	public void PlayEffect(string effectName)
	{
		PlayEffect(effectName, null);
	}

	public void PlayEffect(string effectName, EffectController.EffectEndCallback callback)
	{
		// Incremented before enqueueing, so the first request gets serial 1 and later ones larger
		// numbers.
		mLoadingSerialNumber ++;
		mIsLoading = false;
		mLoadingQueue.Enqueue(new EffectLoadInfo(effectName, callback, mLoadingSerialNumber));
		// Unregistering before registering keeps repeated calls from stacking the same handler,
		// provided UnRegisterUpdate removes an earlier registration.
		FrameworkManager.Instance.UnRegisterUpdate(OnLoadingUpdate);
		FrameworkManager.Instance.RegisterUpdate(OnLoadingUpdate);
	}

	public void StopEffect(string effectName)
	{
		EffectController effect;
		if(mEffects.TryGetValue(effectName, out effect))
		{
			effect.Destroy();
			mEffects.Remove(effectName);
		}
	}

	public void Stop()
	{
		// Clears bone-attached objects first, then empties the request queue and unregisters the
		// handler; mEffects itself is left as it is.
		ClearEffect();
		StopLoading();
	}

	/**
	 * 清理物品
	 * */
	public void ClearEffect()
	{
		for (int i = 0; i < mEffectObject.Count; i++)
		{
			mEffectObject[i].transform.parent = null;
			DestroyImmediate(mEffectObject[i]);
		}
		mEffectObject.Clear();
		// Emptying mEffectDatas lets the next table-driven PlayEffect add the same obj_name and
		// bone keys again.
		mEffectDatas.Clear();
	}
	void StopLoading()
	{
		mIsLoading = false;
		mLoadingQueue.Clear();
		mCurrentLoadingEffect = null;
		FrameworkManager.Instance.UnRegisterUpdate(OnLoadingUpdate);
	}


	public void setBone(Dictionary<string, Transform> bone)
	{
		mBones = bone;
	}

	/// <summary>
	/// Filled asynchronously by load callbacks, so it can still grow after PlayEffect returns.
	/// </summary>
	List<GameObject> mEffectObject = new List<GameObject>();
	private class EffectData
	{
		public string attach_to_bone;
		public string obj_name;
        public bool isMirror;
        public EffectPlayer effectPlayer;

        public EffectData(string attach, string obj, bool isMirror, EffectPlayer effectplayer)
		{
			attach_to_bone = attach;
			obj_name = obj;
            this.isMirror = isMirror;
            effectPlayer = effectplayer;
        }
	}
	/// <summary>
	/// Keyed by obj_name + "_" + attach_to_bone, for example "fx_bone1" for object "fx" on bone
	/// "bone1".
	/// </summary>
	Dictionary<string, EffectData> mEffectDatas = new Dictionary<string, EffectData>();

    public void PlayEffect(List<IDictionary<string, string>> rows,
        string animationPKGID,
		string animationId)
	{
		ClearEffect();
		for (int i = 0; i < rows.Count; i++)
		{
			// Rows without a non-empty attach_to_bone are skipped; rows that pass must also
			// contain obj_name and is_mirror.
			if (rows[i].ContainsKey("attach_to_bone")
				&& rows[i]["attach_to_bone"] != null
				&& rows[i]["attach_to_bone"].Length > 0)
			{
				string attach_to_bone = rows[i]["attach_to_bone"];
                string obj_name = rows[i]["obj_name"];
                // Only the exact text "1" turns mirroring on; "0", "true" or any other value gives
                // false.
                bool is_mirror =rows[i]["is_mirror"].ToString().Equals("1") ;
                // For package "p", animation "a" and object "fx" the bundle path is
                // "p/a/fx.assetbundle".
                string bundlName = animationPKGID + "/" + animationId + "/" + obj_name + ".assetbundle";
                EffectData data = new EffectData(attach_to_bone, obj_name, is_mirror,this);
                mEffectDatas.Add(data.obj_name + "_" + attach_to_bone, data);
				FrameworkManager.Instance.mResourceManager.loadPrefabFromAssetbundle(
					obj_name,
					bundlName,
					delegate(bool isSuccess, GameObject prefab, object userData)
					{
						// A failed load is ignored; nothing is attached or logged.
						if (isSuccess)
						{
					    	EffectData effectData = (EffectData)userData;
							// The bone map must have been supplied through setBone before the load
							// finishes.
							if(effectData.effectPlayer.Bones.ContainsKey(effectData.attach_to_bone))
							{
								Transform my_bone;
								effectData.effectPlayer.Bones.TryGetValue(effectData.attach_to_bone, out my_bone);
								// Naming the prefab obj_name and parenting it under the bone is
								// what lets checkMirror rebuild its mEffectDatas key, which
								// matches only when the bone transform's name equals
								// attach_to_bone.
								prefab.name = obj_name;
								prefab.transform.parent = my_bone;
								prefab.transform.localPosition = Vector3.zero;
								prefab.transform.localEulerAngles = Vector3.zero;
								prefab.transform.localScale = Vector3.one;
								Animation[] animations = prefab.GetComponents<Animation>();
								for(int m=0;m<animations.Length;m++)
								{
									foreach (AnimationState state in animations[m])
									{
										state.clip.wrapMode = WrapMode.Loop;
									}									
									animations[m].wrapMode = WrapMode.Loop;
								}
								// GetComponentsInChildren also returns the root's own Animation
								// components, so those are set to loop a second time with the same
								// result.
								animations = prefab.GetComponentsInChildren<Animation>();
								for(int n=0;n<animations.Length;n++)
								{
									foreach (AnimationState state in animations[n])
									{
										state.clip.wrapMode =  WrapMode.Loop ;
									}
									animations[n].wrapMode = WrapMode.Loop;
								}
								string chatacterName = Utility.getChatacterName(my_bone.gameObject);
								Log.E("data isMirror = "+ effectData.isMirror);
								SetMirrorMaterial(chatacterName, prefab, effectData.isMirror);
								mEffectObject.Add(prefab);
							}
							else
							{
								// A prefab with no matching bone is destroyed rather than left
								// unparented.
								Destroy(prefab);
								Log.E("bone not find :" + effectData.attach_to_bone + " object will be destory:" + prefab.name);
							}
						}
					},
					data,
					true);
			}
		}

	}

    /// <summary>
    /// 重新设置镜像
    /// </summary>
    public void checkMirror()
    {
        if (mEffectObject.Count > 0)
        {
			// The character name of the first object is used for every object in the list.
			string chatacterName = Utility.getChatacterName(mEffectObject[0]);
			for (int i=0;i<mEffectObject.Count;i++)
			{
				SetMirrorMaterial(chatacterName,mEffectObject[i], mEffectDatas[mEffectObject[i].name + "_" + mEffectObject[i].transform.parent.name].isMirror);
            }
        }
    }

    private void SetMirrorMaterial(string characterName,GameObject gameobject, bool isMirror)
    {
		// Each renderer is handled on its own: mirroring changes its shader and texture flip,
		// while the render queue depends only on characterName.
		Renderer[] renders = gameobject.GetComponentsInChildren<Renderer>();
		for (int i=0;i<renders.Length;i++)
		{
			if (isMirror)
			{
				//特效是粒子系统 不镜像 如果镜像会变成Self Illumination 这个反射面光源影响
				if (renders[i].material.shader.name.Contains("Particles"))
				{ }
				else if (renders[i].material.shader.name.Contains("AlphaControl")
				|| renders[i].material.shader.name.Contains("Transparent"))
				{
					// Shader names containing "AlphaControl" or "Transparent" map to entry 0,
					// "IlluminationControl" to entry 2, and all other non-particle shaders to
					// entry 1.
					renders[i].material.shader = Utility.mEffectshaders[0];
				}
				else if (renders[i].material.shader.name.Contains("IlluminationControl"))
				{
					renders[i].material.shader = Utility.mEffectshaders[2];
				}
				else
				{
					renders[i].material.shader = Utility.mEffectshaders[1];
				}
                // The sign of the effective horizontal scale decides the flip; under a root named
                // "Multi..." it is the character's x scale times the root's, so -1 × 1 = -1 gives
                // texture scale (-1, 1), while any result of 0 or more gives (1, 1).
                float characteScal = 0;
                //是combin角色身上的效果
                if (gameobject.transform.root.gameObject.name.StartsWith("Multi"))
                {
                    GameObject realCharacter = Utility.getCharacterGameObject(gameobject);
                    characteScal = realCharacter.transform.localScale.x * gameobject.transform.root.localScale.x;

                }
                else
                {
                    characteScal = gameobject.transform.root.localScale.x;
                }
                if (characteScal < 0)
                {
                    renders[i].material.SetTextureScale("_MainTex", new Vector2(-1, 1));
                }
                else
                {
                    renders[i].material.SetTextureScale("_MainTex", new Vector2(1, 1));
                }
            }
			// Set whether or not the effect is mirrored; "filter" is tested first, so a name
			// containing both words gets 3003, and other names keep their current queue.
			if (characterName.Contains("filter"))
			{
				renders[i].material.renderQueue = 3003;
			}
			else if (characterName.Contains("env"))
			{
				renders[i].material.renderQueue = 3001;
			}

		}
    }
}
