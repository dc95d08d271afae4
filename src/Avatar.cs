/*
 * Tracks the items equipped on one character GameObject and keeps them from overlapping: mRule
 * maps an avatar type to the item occupying it, and each item's rule lists the exclusive types it
 * conflicts with. Equipping an item evicts the occupants of its exclusive types. After equips and
 * unequips, onCheckDefaultItem fills slots left free with fitting default items. Items are built
 * from the accessory_info table through the resource manager, with rule properties from
 * AvatarDataCache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Avatar
{
	public delegate void FinishEquip(string equipItems);

	private delegate void RenderTypeDelegate(string avatarName, string resourceName, string setTo, string textureLayer);

	private List<int> mAvatarStatuses = new List<int>();

	public List<AvatarItem> mItems = new List<AvatarItem>();

	public string mCharacterId = string.Empty;

	private GameObject mCharacterGameObject;

	private List<string> mPreItemEquipt = new List<string>();

	public Dictionary<string, Transform> Bones;

	public List<AvatarItem> mDefaultItems = new List<AvatarItem>();

	private Dictionary<int, AvatarItem> mRule = new Dictionary<int, AvatarItem>();

	public Avatar(GameObject gameObject, string characterId, Dictionary<string, Transform> bones)
	{
		Bones = bones;
		mCharacterId = characterId;
		mCharacterGameObject = gameObject;
	}

	public void UnEquip(string id, string pkgid, bool isRealUnEquip)
	{
		// Acts only on the first item whose item id and package id both match, and always runs the
		// default-item check.
		for (var i = 0; i < mItems.Count; i++)
		{
			if (mItems[i].mItemId.Equals(id) && mItems[i].mPkgId.Equals(pkgid))
			{
				UnEquip(mItems[i], true, true);
				break;
			}
		}
	}

	/// <summary>
	/// Detaches the item, drops it from mItems and its exclusive types from mRule, then optionally
	/// refills free slots with defaults.
	/// </summary>
	public void UnEquip(AvatarItem item, bool isRealUnEquip, bool checkDefaultItem)
	{
		item.UnEquip(mCharacterGameObject);
		RemoveItem(item);
		if (checkDefaultItem)
		{
			onCheckDefaultItem();
		}
	}

	public void onCheckDefaultItem()
	{
		foreach (var defaultItem in mDefaultItems)
		{
			var canEquip = true;
			var checkRule = defaultItem.CheckRule;
			// Defaults without a rule property are logged and never equipped.
			if (defaultItem.CheckRule == null)
			{
				Log.E("item =" + defaultItem.mName + ":" + defaultItem.AvatarType);
				continue;
			}
			foreach (var exclusiveValue in checkRule.mExclusiveValues)
			{
				if (mRule.ContainsKey(exclusiveValue))
				{
					canEquip = false;
					break;
				}
			}
			// A default is equipped only if none of its exclusive types is occupied; mRule.Add
			// throws if its own type is occupied but absent from its exclusive list.
			if (canEquip)
			{
				mRule.Add(defaultItem.AvatarType, defaultItem);
				defaultItem.mIsDelete = false;
				defaultItem.Equip(mCharacterGameObject);
				mItems.Add(defaultItem);
			}
		}
	}

	public void InitEquiptItemOk(string itemId)
	{
		mPreItemEquipt.Remove(itemId);
	}

	public List<GameObject> GetAvatarItemGameObjects()
	{
		var gameObjects = new List<GameObject>();
		foreach (var item in mItems)
		{
			item.GetGameObjects(ref gameObjects);
		}
		return gameObjects;
	}

	public GameObject GetGameObject()
	{
		return mCharacterGameObject;
	}

	/// <summary>
	/// Example: items (a, p1) and (b, p2) give "a,b" and "p1,p2"; with no items both outputs stay
	/// empty.
	/// </summary>
	public void GetEquipItems(out string itemids, out string itempkgids)
	{
		itemids = string.Empty;
		itempkgids = string.Empty;
		foreach (var item in mItems)
		{
			itemids = itemids + item.mItemId + ",";
			itempkgids = itempkgids + item.mPkgId + ",";
		}
		if (itemids.Length > 0)
		{
			itemids = itemids.Remove(itemids.LastIndexOf(','));
			itempkgids = itempkgids.Remove(itempkgids.LastIndexOf(','));
		}
	}

	/// <summary>
	/// Does not refill defaults; mDefaultItems itself is kept.
	/// </summary>
	public void Clear()
	{
		foreach (var item in mItems)
		{
			item.UnEquip(GetGameObject());
		}
		mRule.Clear();
		mItems.Clear();
	}

	public bool isReady()
	{
		foreach (var item in mItems)
		{
			if (!item.isReady)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Frees the mRule keys listed in the item's exclusive values, which need not include its own
	/// type key.
	/// </summary>
	public void RemoveItem(AvatarItem item)
	{
		foreach (var exclusiveValue in item.CheckRule.mExclusiveValues)
		{
			mRule.Remove(exclusiveValue);
		}
		mItems.Remove(item);
		item.UnEquip(GetGameObject());
	}

	public void SetDefaultItem()
	{
		foreach (var item in mItems)
		{
			item.UnEquip(mCharacterGameObject);
			foreach (var exclusiveValue in item.CheckRule.mExclusiveValues)
			{
				mRule.Remove(exclusiveValue);
			}
		}
		mItems.Clear();
		onCheckDefaultItem();
	}

	public void EquiptItemsWithPKGIds(string ids, string pkgids, bool isRealEquiptItem, bool isDefaultItem)
	{
		// Entries are paired by position, so pkgids needs at least as many entries as ids or
		// indexing throws.
		var idList = ids.Split(',');
		var pkgIdList = pkgids.Split(',');
		for (var i = 0; i < idList.Length; i++)
		{
			EquiptItemWithPKGId(idList[i], pkgIdList[i], isRealEquiptItem, isDefaultItem, false);
		}
	}

	public void EquiptItemWithPKGId(string id, string pkgid, bool isRealEquiptItem, bool isDefaultItem, bool isUnEquip)
	{
		if (id.Length == 0 || pkgid.Length == 0)
		{
			return;
		}
		AvatarItem avatarItem = null;
		// With isUnEquip, a matching equipped item is removed instead, making the call a toggle.
		if (isUnEquip)
		{
			for (var i = 0; i < mItems.Count; i++)
			{
				if (mItems[i].mItemId.Equals(id) && mItems[i].mPkgId.Equals(pkgid))
				{
					avatarItem = mItems[i];
					RemoveItem(avatarItem);
					onCheckDefaultItem();
					return;
				}
			}
		}
		if (avatarItem == null)
		{
			var replacedItems = new List<AvatarItem>();
			var newItems = new List<AvatarItem>();
			// An item already equipped with the same ids is left as is.
			for (var j = 0; j < mItems.Count; j++)
			{
				if (mItems[j].mItemId.Equals(id) && mItems[j].mPkgId.Equals(pkgid))
				{
					return;
				}
			}
			avatarItem = createAvatarItem(pkgid, id, this);
			// If no row exists or the type has no rule property, nothing is equipped, but defaults
			// are still rechecked.
			if (avatarItem != null && AvatarDataCache.getInstance().GetRuleProperty(avatarItem.AvatarType) != null)
			{
				var ruleProperty = AvatarDataCache.getInstance().GetRuleProperty(avatarItem.AvatarType);
				for (var k = 0; k < ruleProperty.mExclusiveValues.Count; k++)
				{
					var key = ruleProperty.mExclusiveValues[k];
					// Example: a new type-3 item with exclusive types [3, 5], while mRule holds 5
					// -> X, evicts X from mItems and removes the mRule entry at X's own AvatarType
					// before the new item is stored under 3.
					if (mRule.ContainsKey(key))
					{
						var replacedItem = mRule[key];
						mItems.Remove(replacedItem);
						replacedItems.Add(replacedItem);
						mRule.Remove(replacedItem.AvatarType);
					}
				}
				newItems.Add(avatarItem);
				mItems.Add(avatarItem);
				mRule.Add(avatarItem.AvatarType, avatarItem);
			}
			equipItems(replacedItems, newItems, mCharacterGameObject);
			onCheckDefaultItem();
		}
		else
		{
			mItems.Remove(avatarItem);
			onCheckDefaultItem();
		}
	}

	public void equipItems(List<AvatarItem> removItems, List<AvatarItem> equipItems, GameObject gameobject)
	{
		// New items are equipped before replaced ones are unequipped.
		foreach (var equipItem in equipItems)
		{
			equipItem.Equip(gameobject);
		}
		foreach (var removItem in removItems)
		{
			removItem.UnEquip(gameobject);
		}
	}

	/// <summary>
	/// Takes package ids first; pairs with an empty part or no table row are skipped, and results
	/// are appended to the existing defaults.
	/// </summary>
	public void setDefaultItems(string pkgids, string ids)
	{
		var pkgIdList = pkgids.Split(',');
		var idList = ids.Split(',');
		for (var i = 0; i < pkgIdList.Length; i++)
		{
			if (pkgIdList[i].Length != 0 && idList[i].Length != 0)
			{
				var defaultItem = createAvatarItem(pkgIdList[i], idList[i], this, true);
				if (defaultItem != null)
				{
					mDefaultItems.Add(defaultItem);
				}
			}
		}
	}

	public void UnloadCache()
	{
		for (var i = 0; i < mItems.Count; i++)
		{
			if (mItems[i].mPkgId != "default")
			{
				FrameworkManager.Instance.mResourceManager.removeCache(mItems[i].mFilePath);
			}
		}
	}

	public static AvatarItem createAvatarItem(string pkgid, string id, Avatar avatar, bool useCache)
	{
		// Single quotes in the id are doubled so it stays one SQL string literal.
		var sql = "SELECT * FROM accessory_info WHERE id = '" + (id ?? string.Empty).Replace("'", "''") + "';";
		var rows = FrameworkManager.Instance.mResourceManager.QueryMaterial(sql, useCache);
		if (rows.Count > 0)
		{
			var baseItemId = rows[0]["id"].ToString();
			var combineIds = rows[0]["combine_id"].ToString().Split(',');
			var avatarType = int.Parse(rows[0]["avatar_type"].ToString());
			// render_type and set_to hold the base item at index 0 and combine id i at index i +
			// 1, e.g. combine_id "b,c", render_type "1,2,3", set_to "x,y,z" give (base,1,x),
			// (b,2,y), (c,3,z); an empty combine_id splits into one empty entry, which is skipped.
			var renderTypes = rows[0]["render_type"].ToString().Split(',');
			var setToList = rows[0]["set_to"].ToString().Split(',');
			var itemDatas = new List<AvatarItem.AvatarItemData>();
			itemDatas.Add(new AvatarItem.AvatarItemData(baseItemId, int.Parse(renderTypes[0]), setToList[0]));
			for (var i = 0; i < combineIds.Length; i++)
			{
				if (combineIds[i].Length > 0)
				{
					itemDatas.Add(new AvatarItem.AvatarItemData(combineIds[i], int.Parse(renderTypes[i + 1]), setToList[i + 1]));
				}
			}
			return new AvatarItem(id, pkgid, avatarType, itemDatas, avatar, AvatarDataCache.getInstance().GetRuleProperty(avatarType), useCache);
		}
		// No matching row yields null, which both callers in this class check.
		return null;
	}

	public static AvatarItem createAvatarItem(string pkgid, string id, Avatar avatar)
	{
		return createAvatarItem(pkgid, id, avatar, true);
	}
}
