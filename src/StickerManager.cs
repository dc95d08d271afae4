/*
 * Keeps the scene's stickers in a dictionary keyed by sticker id, plus an ordered id list whose
 * front entry is the most recently added or focused user sticker. The fixed-id stickers ("env",
 * "filter", "right", "left", "storeEnv", "storeFilter") and the store sticker live only in the
 * dictionary, so JSON export, readiness checks and per-frame updates skip them, while addFrame and
 * resetFrame reach them. Serialize and PlayStickers take a list of sticker data and make the
 * manager match it: they remove ids that are absent, update ids that exist and append new ones.
 * Focus changes rebuild the video framework's choice and tell the host through XcodeToUnity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class StickerManager : Framework
{
	/// <summary>
	/// Id of the single store sticker, null until the first AddStoreSticker. It keeps its value
	/// after removal, so a second RemoveStoreSticker finds no entry and does nothing.
	/// </summary>
	public string		   currentStoreStickerId;
	/// <summary>
	/// Every sticker, including the fixed-id and store ones; a duplicate id passed to Add throws
	/// ArgumentException.
	/// </summary>
	public Dictionary<string, Sticker> stickers = new Dictionary<string, Sticker>();
	/// <summary>
	/// Ids of user stickers only, with index 0 the current focus; this order drives ToJson, isReady
	/// and updateByFrame.
	/// </summary>
	public List<string> sortedStickers = new List<string>();
	/// <summary>
	/// Empty when nothing is focused; GetFocusSticker treats an empty value as no focus.
	/// </summary>
	public string lastFocusStickerId = string.Empty;
	
	// Use this for initialization
	public override void Init() {}
	
	public override void Destroy(){}
	
	
	/// <summary>
	/// Single and multi categories get face and avatar; only ANIM_MULIT marks the sticker as
	/// multi-character. The new id goes to the front of the order and takes focus, and the host is
	/// told to focus its right character, e.g. "abc_RIGHT".
	/// </summary>
	public string AddSticker(string guidString, string animationId,string animationPkgId, int animationCategory, Sticker.OnCreateFinish finishCallBack)
	{
		bool needFaceAndAvatar = animationCategory == (int)ANIMATION_TYPE.ANIM_SINGLE || animationCategory == (int)ANIMATION_TYPE.ANIM_MULIT;
		Sticker sticker = new Sticker(guidString, animationId, animationPkgId, animationCategory, animationCategory == (int)ANIMATION_TYPE.ANIM_MULIT, needFaceAndAvatar, needFaceAndAvatar, finishCallBack);
		stickers.Add(guidString, sticker);
		sortedStickers.Insert(0, guidString);
		lastFocusStickerId = guidString;
		
		XcodeToUnity.OnFocusCharacter(guidString + "_RIGHT");
		
		return guidString;
	}
	
	/// <summary>
	/// Same as the overload above, with a freshly generated guid as the id.
	/// </summary>
	public string AddSticker(string animationId, string animationPkgId, int animationCategory, Sticker.OnCreateFinish finishCallBack)
	{
		Guid guid = Guid.NewGuid();
		return AddSticker(guid.ToString(), animationId, animationPkgId, animationCategory, finishCallBack);
	}
	
	/// <summary>
	/// Replaces any previous store sticker. The "Store" suffix keeps its id apart from plain guid
	/// ids. It is never put in sortedStickers, so it is neither exported nor reordered by SetFocus.
	/// Face and avatar are always requested and no finish callback is passed.
	/// </summary>
	public string AddStoreSticker(string animationId, string animationPkgId, int animationCategory)
	{
		RemoveStoreSticker();
		
		Guid guid = Guid.NewGuid();
		string storeStickerId = guid.ToString() + "Store";
		currentStoreStickerId = storeStickerId;
		
	
		Sticker sticker = new Sticker(storeStickerId, animationId, animationPkgId, animationCategory, animationCategory == (int)ANIMATION_TYPE.ANIM_MULIT, true, true, null);
		stickers.Add(storeStickerId, sticker);
		
		XcodeToUnity.OnFocusCharacter(storeStickerId + "_RIGHT");
	
		return storeStickerId;
	}	
	
	/// <summary>
	/// No-op before the first store sticker exists.
	/// </summary>
	public void RemoveStoreSticker()
	{
		Sticker sticker = null;
		if(currentStoreStickerId == null)
		{
			return;
		}
		
		if(stickers.TryGetValue(currentStoreStickerId, out sticker))
		{
			sticker.Delete();
			stickers.Remove(currentStoreStickerId);
		}
	}
	
	/// <summary>
	/// Idempotent: the "env" sticker is created once with empty animation ids, and the fixed key is
	/// returned every time.
	/// </summary>
	public string AddEnvironmentSticker()
    {
		Sticker envSticker = null;
		if(!stickers.TryGetValue("env", out envSticker))
		{
			envSticker = new Sticker("env", string.Empty, string.Empty, (int)ANIMATION_TYPE.ANIM_ENV, false, false, false, null);
			stickers.Add("env", envSticker);
		}
		
        return "env";
		
    }
	
	/// <summary>
	/// Same pattern as AddEnvironmentSticker, for the "filter" key with the ANIM_TRANS type.
	/// </summary>
	public string AddFilterSticker()
	{
	    Sticker filterSticker = null;
		if(!stickers.TryGetValue("filter", out filterSticker))
		{
			filterSticker = new Sticker("filter", string.Empty, string.Empty, (int)ANIMATION_TYPE.ANIM_TRANS, false, false, false, null);
			stickers.Add("filter", filterSticker);
		}
        return "filter";
	}
	
	/// <summary>
	/// The first call builds the sticker from the ResourceManager defaults; int.Parse throws if the
	/// stored type is not integer text.
	/// </summary>
	public string AddRightSticker()
    {
		Sticker rSticker = null;
		if(!stickers.TryGetValue("right", out rSticker))
		{
			ResourceManager resourceManager= FrameworkManager.Instance.mResourceManager;
			string defaultid = resourceManager.GetValue(ResourceManager.DEFAULT_ANIMATION_ID).ToString();
			string defaultpkgid = resourceManager.GetValue(ResourceManager.DEFAULT_ANIMATION_PKGID).ToString();
			int defaulttype = int.Parse(resourceManager.GetValue(ResourceManager.DEFAULT_ANIMATION_TYPE).ToString());
			rSticker = new Sticker("right", defaultid, defaultpkgid, defaulttype, false, true, true, null);
			stickers.Add("right", rSticker);
		}
        return "right";
        
    }
	
	/// <summary>
	/// Mirror of AddRightSticker for the "left" key.
	/// </summary>
	public string AddLeftSticker()
    { 
		Sticker lSticker = null;
		if(!stickers.TryGetValue("left", out lSticker))
		{
			ResourceManager resourceManager = FrameworkManager.Instance.mResourceManager;
			string defaultid = resourceManager.GetValue(ResourceManager.DEFAULT_ANIMATION_ID).ToString();
			string defaultpkgid = resourceManager.GetValue(ResourceManager.DEFAULT_ANIMATION_PKGID).ToString();
			int defaulttype = int.Parse(resourceManager.GetValue(ResourceManager.DEFAULT_ANIMATION_TYPE).ToString());
			lSticker = new Sticker("left", defaultid, defaultpkgid, defaulttype, false, true, true, null);
			stickers.Add("left", lSticker);
		}
        return "left";
        
    }
	
	/// <summary>
	/// Store counterpart of AddEnvironmentSticker under the "storeEnv" key.
	/// </summary>
	public string AddStoreEnvironmentSticker()
    {
		string animationId = string.Empty;
		string animationPkgId = string.Empty;
		int animationType = (int)ANIMATION_TYPE.ANIM_ENV;
        
		Sticker envSticker = null;
		if(!stickers.TryGetValue("storeEnv", out envSticker))
		{
			envSticker = new Sticker("storeEnv", animationId, animationPkgId, animationType, false, false, false, null);
			stickers.Add("storeEnv", envSticker);			
		}
		
        return "storeEnv";
    }
	
	/// <summary>
	/// Store counterpart of AddFilterSticker under the "storeFilter" key.
	/// </summary>
	public string AddStoreFilterSticker()
    {
		string animationId = string.Empty;
		string animationPkgId = string.Empty;
		int animationType = (int)ANIMATION_TYPE.ANIM_TRANS;
        
		Sticker filterSticker = null;
		if(!stickers.TryGetValue("storeFilter", out filterSticker))
		{
			filterSticker = new Sticker("storeFilter", animationId, animationPkgId, animationType, false, false, false, null);
			stickers.Add("storeFilter", filterSticker);			
		}
		
        return "storeFilter";
    }
	
	/// <summary>
	/// Removing a known id moves focus to whatever is now at the front of the order. An unknown id
	/// changes nothing except the empty check below.
	/// </summary>
	public void RemoveSticker(string stickerId)
	{ 
		Sticker sticker = null;
		if(stickers.TryGetValue(stickerId, out sticker))
		{
			sticker.Delete();
			stickers.Remove(stickerId);
			sortedStickers.Remove(stickerId);
			if(sortedStickers.Count > 0)
			{
				lastFocusStickerId = sortedStickers[0];
			}
		}

		// Fixed-id stickers also count here, so focus is cleared only once the dictionary is fully
		// empty.
		if(stickers.Count == 0)
		{
			lastFocusStickerId = string.Empty;
		}
	}
	
	/// <summary>
	/// Logs and returns null for an unknown sticker; a position missing from the sticker's
	/// characters throws KeyNotFoundException.
	/// </summary>
	public Character GetCharacter(string stickerId, Character.Position position)
	{ 
		Sticker sticker = null;
		if(stickers.TryGetValue(stickerId, out sticker))
		{
			return sticker.characters[position];
		}
		else
		{
			Log.E("=========== Can not find sicker=======================:" + stickerId);
		}
		
		return null;
	}
	
	/// <summary>
	/// Expects at least three '_' parts, with the sticker id second and the position name third;
	/// e.g. "x_abc_LEFT" gives GetCharacter("abc", LEFT). Fewer parts throw
	/// IndexOutOfRangeException, and an unknown position name makes Enum.Parse throw.
	/// </summary>
	public Character GetCharacterFromName(string name)
	{
		string[] arr = name.Split(new char[] { '_' });
		return GetCharacter(arr[1], (Character.Position)Enum.Parse(typeof(Character.Position),arr[2]));
	}
	
	/// <summary>
	/// Expects "stickerId_POSITION", e.g. "abc_RIGHT" gives GetCharacter("abc", RIGHT). Returns
	/// null when there is no '_'.
	/// </summary>
	public Character GetCharacterFromCharacterId(string characterId)
	{
		Log.E("====Get Character from characterId:" + characterId);
		string[] arr = characterId.Split(new char[] { '_' });
		if(arr.Length > 1)
		{
			return GetCharacter(arr[0], (Character.Position)Enum.Parse(typeof(Character.Position), arr[1]));
		}
		
		return null;
	}

	/// <summary>
	/// In the STORE state, focus is handed to the state object and nothing is reordered or
	/// reported. Otherwise, only an id in sortedStickers is moved to the front and rebuilt into the
	/// video choice. The host is notified either way.
	/// </summary>
	public void SetFocus(string stickerId, Character.Position position)
	{
		if(FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME == StateMachine.StateName.STORE)
		{
			FrameworkManager.Instance.mStateMachine.CurrentState.SetFocusObject(stickerId + "_" + position.ToString());
			return;
		}
		
		int index = sortedStickers.IndexOf(stickerId);
		if(index >= 0)
		{
			Sticker lastFocusSticer = stickers[sortedStickers[0]];
			lastFocusStickerId = stickerId;
			sortedStickers.RemoveAt(index);
			sortedStickers.Insert(0, stickerId);
			Sticker nextFocusSticker = stickers[stickerId];
			// The characters dictionary must contain the requested position, or the indexer
			// throws.
			nextFocusSticker.focusCharacter = nextFocusSticker.characters[position];
			
			VideoFramework videoFramework = FrameworkManager.Instance.mVideoFramework;
			videoFramework.clearChoice();
			
			// A multi-character sticker always exports both sides; any other sticker exports only
			// its focused character.
			if(nextFocusSticker.isMultiCharacter)
			{
				videoFramework.setChoice(nextFocusSticker.characters[Character.Position.LEFT], true);
				videoFramework.setChoice(nextFocusSticker.characters[Character.Position.RIGHT], true);
			}
			else
			{
				videoFramework.setChoice(nextFocusSticker.focusCharacter.characterId, nextFocusSticker.focusCharacter.mAnimationId, nextFocusSticker.focusCharacter.mAnimationPkgId, true);
			}
			// The env and filter stickers must exist here; each is added to the choice with its
			// current visibility.
			Character envCharacher = FrameworkManager.Instance.mStickerFramework.GetEnvCharacter();
			Character filterCharacher = FrameworkManager.Instance.mStickerFramework.GetFilterCharacter();
			videoFramework.setChoice(envCharacher, envCharacher.IsVisible);
			videoFramework.setChoice(filterCharacher, filterCharacher.IsVisible);
			
			
			// Export runs only after the choice list has been cleared and fully rebuilt.
			videoFramework.choiceExport();
		}

		XcodeToUnity.OnFocusCharacter(stickerId + "_" + position.ToString());
	}

	/// <summary>
	/// Returns null instead of throwing for an unknown id.
	/// </summary>
	public Sticker GetSicker(string stickerId)
	{ 
		Sticker sticker = null;
		if(stickers.TryGetValue(stickerId, out sticker))
		{
			return sticker; 
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns null when there are no user stickers or no focus. The dictionary indexer throws if
	/// lastFocusStickerId names a sticker that was removed.
	/// </summary>
	public Sticker GetFocusSticker()
	{
		if(sortedStickers.Count == 0 || lastFocusStickerId.Length == 0)
		{
			return null;
		}
		return stickers[lastFocusStickerId];
	}
	
	/// <summary>
	/// Returns the fixed sticker's focused character, or null before AddEnvironmentSticker has run;
	/// the five getters below follow the same pattern for their keys.
	/// </summary>
	public Character GetEnvCharacter(){
		Sticker sticker = null;
		if(stickers.TryGetValue("env", out sticker))
		{
			return sticker.focusCharacter; 
		}
		return null;
	}
	
	public Character GetFilterCharacter(){
		Sticker sticker = null;
		if(stickers.TryGetValue("filter", out sticker))
		{
			return sticker.focusCharacter; 
		}
		return null;
	}
	
	public Character GetRightCharacter(){
		Sticker sticker = null;
		if(stickers.TryGetValue("right", out sticker))
		{
			return sticker.focusCharacter; 
		}
		return null;
	}
	
	public Character GetLeftCharacter(){
		Sticker sticker = null;
		if(stickers.TryGetValue("left", out sticker))
		{
			return sticker.focusCharacter; 
		}
		return null;
	}
	
	public Character GetStoreEnvCharacter(){
		
		Sticker sticker = null;
		if(stickers.TryGetValue("storeEnv", out sticker))
		{
			return sticker.focusCharacter; 
		}
		return null;
	}
	
	public Character GetStoreFilterCharacter(){
		
		Sticker sticker = null;
		if(stickers.TryGetValue("storeFilter", out sticker))
		{
			return sticker.focusCharacter; 
		}
		return null;
	}
	
	/// <summary>
	/// Deletes only the stickers listed in sortedStickers; the fixed-id and store stickers stay in
	/// the dictionary.
	/// </summary>
	public void clear(bool needClearAllData)
	{
		Log.E("sort list = " + sortedStickers.Count);
         
		for(int i = 0;i < sortedStickers.Count; i++)
		{
			Log.E("stickid = " + sortedStickers[i]);
			Sticker sticker = null;
			if(stickers.TryGetValue(sortedStickers[i], out sticker))
			{

	    		sticker.Delete();
		    	stickers.Remove(sortedStickers[i]);
			}
		}
        
		// The host is told about each removed id before the list is cleared, because that loop
		// reads the list. onStickerChange then reports a count of 0. The false branch resets local
		// state silently.
		if(needClearAllData)
		{
			for(int i = 0;i < sortedStickers.Count; i++)
			{
				Log.E("OnRemoveSticker stickid = " + sortedStickers[i]);
				XcodeToUnity.OnRemoveSticker(sortedStickers[i]);
			}
            
			lastFocusStickerId = string.Empty;
			sortedStickers.Clear();
		
			onStickerChange();
		}else
		{
			lastFocusStickerId = string.Empty;
			sortedStickers.Clear();
		}
	}
	
	/// <summary>
	/// Full clear, including host notification.
	/// </summary>
	public void clear()
    {
		clear(true);
	}
	
	/// <summary>
	/// "sticks" follows sortedStickers order and "stickcount" is a string. "focus_character" holds
	/// the focused character id, or an empty string when there is no focus.
	/// </summary>
	public IDictionary<string, object> ToJson(bool needAvatar)
	{
		IDictionary<string, object> json = new Dictionary<string, object>();
		
		List<IDictionary<string, object>> listSticker = new List<IDictionary<string, object>>();
		Sticker sticker;
		for(int i = 0;i < sortedStickers.Count; i++)
		{
			sticker = stickers[sortedStickers[i]];
			listSticker.Add(sticker.ToJson(needAvatar));
		}
		
		json.Add("sticks", listSticker.ToArray());
		json.Add("stickcount", (sortedStickers.Count == 0 ? "0":sortedStickers.Count.ToString()));
		
		Sticker focusSocker = GetFocusSticker();
		if(focusSocker != null)
		{
			json.Add("focus_character", focusSocker.focusCharacter.characterId);
		}else
		{
			json.Add("focus_character", string.Empty);
		}
		
		return json;
		
	}
	
	/// <summary>
	/// The "stickcount" key is required, since the indexer throws without it. A count of "0" clears
	/// local state without notifying the host.
	/// </summary>
	public void Serialize(IDictionary<string, object> dataMap)
	{
		if(dataMap["stickcount"].ToString().Equals("0"))
		{
			if(sortedStickers.Count > 0)
				clear(false);
			return;
		}
		
		if(dataMap.ContainsKey("sticks"))
		{
			// The value must be an array of dictionaries; any other type throws
			// InvalidCastException.
			IDictionary<string, object>[] stickerDatas = (IDictionary<string, object>[])dataMap["sticks"];
			if(stickerDatas != null)
			{
				List<string> orbitStickerIds = new List<string>();
				for(int i = 0;i < stickerDatas.Length; i++)
				{
					orbitStickerIds.Add(Sticker.getStickerId(stickerDatas[i]));
				}
				
				// The list is copied because RemoveSticker modifies sortedStickers during the
				// loop.
				List<string> exitstStickerIds = new List<string>(sortedStickers);
				for(int i = 0;i < exitstStickerIds.Count; i++)
				{
					if(!orbitStickerIds.Contains(exitstStickerIds[i]))
					{
						RemoveSticker(exitstStickerIds[i]);
					}
				}
				
				string id = string.Empty;
				Sticker sticker;
				// Existing ids are updated in place and keep their position. New ids are appended
				// at the end, so they do not take focus.
				for(int i = 0;i < stickerDatas.Length; i++)
				{
					id = Sticker.getStickerId(stickerDatas[i]);
					sticker = GetSicker(id);
					if(sticker != null)
					{
						sticker.FromJson(stickerDatas[i]);
					}else
					{
						sticker = new Sticker(stickerDatas[i]);
						this.stickers.Add(sticker.stickerId, sticker);
						sortedStickers.Add(sticker.stickerId);
					}
				}
			}
		}		
	}
	
	/// <summary>
	/// Falls back to the front sticker's focused character when the id is unparseable or unknown.
	/// Requires "focus_character" in the map, and does nothing when there are no user stickers.
	/// </summary>
	public void SetFocus(IDictionary<string, object> dataMap)
	{
		if(sortedStickers.Count > 0)
		{
			string characterId = dataMap["focus_character"].ToString();
			Character character = GetCharacterFromCharacterId(characterId);
			if(character == null)
			{
				character = stickers[sortedStickers[0]].focusCharacter;
			}
			
			SetFocus(character.stickerId, character.mPosition);
		}
	}
	
	/// <summary>
	/// Updates or appends a single sticker; it does not change focus or notify the host.
	/// </summary>
	public void PlaySticker(IDictionary<string, object> stickerdata)
	{
		string id = Sticker.getStickerId(stickerdata);
		Log.E("play sticker = " + id);
		Sticker currentSticker = GetSicker(id);
		if(currentSticker != null)
		{
			Log.E ("currentSticker found!!!");
			currentSticker.FromJson(stickerdata);
		}else
		{
			Log.E ("currentSticker not found!!!");
			currentSticker = new Sticker(stickerdata);
			stickers.Add(currentSticker.stickerId, currentSticker);
			sortedStickers.Add(currentSticker.stickerId);
		}
	}
	
	/// <summary>
	/// Same reconciliation as Serialize, but it always runs, so an empty list removes every user
	/// sticker.
	/// </summary>
	public void PlayStickers(List<IDictionary<string, object>> playstickers)
	{
		List<string> orbitStickerIds = new List<string>();
		for(int i = 0;i < playstickers.Count; i++)
		{
			orbitStickerIds.Add(Sticker.getStickerId(playstickers[i]));
		}
		
		List<string> exitstStickerIds = new List<string>(sortedStickers);
		for(int i = 0;i < exitstStickerIds.Count; i++)
		{
			if(!orbitStickerIds.Contains(exitstStickerIds[i]))
			{
				RemoveSticker(exitstStickerIds[i]);
			}
		}
		
		foreach(IDictionary<string, object> stickerdata in playstickers)
		{
			PlaySticker(stickerdata);
		}
	}
	
	/// <summary>
	/// True for an empty list; it stops at the first missing or not-ready sticker.
	/// </summary>
	public bool isReady()
	{
		bool ret = true;
		
		Sticker sticker = null;
		for(int i = 0;i < sortedStickers.Count; i++)
		{
			sticker = GetSicker(sortedStickers[i]);
			if(sticker == null || !sticker.isReady())
			{
				return false;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Iterates the whole dictionary, so fixed-id and store stickers advance too, unlike
	/// updateByFrame.
	/// </summary>
	public void addFrame(int frame)
	{
		foreach(KeyValuePair<string, Sticker> item in stickers)
		{
			item.Value.addFrame(frame);
		}
	}
	
	public void resetFrame()
	{
		foreach(KeyValuePair<string, Sticker> item in stickers)
		{
			item.Value.resetFrame();
		}
	}
	
	/// <summary>
	/// "stickercount" counts user stickers only. isEnv and isFilter are "1" only when that sticker
	/// exists and has a non-empty package id.
	/// </summary>
	public void onStickerChange()
	{
		IDictionary<string, object> json = new Dictionary<string, object>();
		json.Add("stickercount",sortedStickers.Count.ToString());
		
		if(GetEnvCharacter() != null)
		{
			json.Add("isEnv",(GetEnvCharacter().mAnimationPkgId.Length > 0 ? "1" : "0"));
		}
		else
		{
			json.Add("isEnv","0");
		}
		
		if(GetFilterCharacter() != null)
		{
			json.Add("isFilter",(GetFilterCharacter().mAnimationPkgId.Length > 0 ? "1" : "0"));
		}
		else
		{
			json.Add("isFilter","0");
		}
		
		XcodeToUnity.OnChangeSticker(JsonFx.Json.JsonWriter.Serialize(json));
	}
	
	/// <summary>
	/// Resets the position of each user sticker whose isCheckPosition returns false.
	/// </summary>
	public void fixOutRanegeSticker()
	{
		Sticker sticker;
		for(int i = 0;i < sortedStickers.Count; i++)
		{
			sticker = GetSicker(sortedStickers[i]);
				if(!sticker.isCheckPosition())
				{
					sticker.resetPos();
				}
		}
	}

	/// <summary>
	/// Returns 0 for null json; a missing "stickcount" key or non-numeric text throws.
	/// </summary>
	public static int GetStickCountFromJson(IDictionary<string, object> json)
	{
		if(json == null)
		{
			return 0;
		}
		return int.Parse(json["stickcount"].ToString());
	}
	
	/// <summary>
	/// Only user stickers in sortedStickers are updated, in focus order.
	/// </summary>
	public void updateByFrame(int frame)
	{
		for(int i = 0; i < sortedStickers.Count; i++){
			
			GetSicker(sortedStickers[i]).updateByFrame(frame);
		}
	}
	
	/// <summary>
	/// Gives each user sticker its own new empty frame-address map.
	/// </summary>
	public void clearSticksFrameAddress()
	{
		for(int i = 0; i < sortedStickers.Count; i ++)
		{
			GetSicker(sortedStickers[i]).mFrameAddress = new Dictionary<int, List<float>>();
		}
	}
}
