/*
 * Lazily creates one shared map from avatar type to rule property and fills it from the avatar
 * rule query on first access. The first row for a type builds its property, and later rows for
 * that type only add an exclusive type.
 */
using System.Collections.Generic;

public class AvatarDataCache
{
	private static AvatarDataCache mCache;

	public Dictionary<int, AvatarRuleProperty> mMapCharacterAvatarPropertys = new Dictionary<int, AvatarRuleProperty>();

	public AvatarRuleProperty GetRuleProperty(int typeid)
	{
		AvatarRuleProperty value;
		if (mMapCharacterAvatarPropertys.TryGetValue(typeid, out value))
		{
			return value;
		}
		return null;
	}

	public void AddRuleProperty(List<IDictionary<string, string>> rows)
	{
		if (rows == null)
		{
			return;
		}
		foreach (Dictionary<string, string> row in rows)
		{
			var avatarType = AvatarRuleRowHelper.GetAvatarType(row);
			if (mMapCharacterAvatarPropertys.ContainsKey(avatarType))
			{
				mMapCharacterAvatarPropertys[avatarType].AddExclusiveValue(AvatarRuleRowHelper.GetExclusiveType(row));
			}
			else
			{
				mMapCharacterAvatarPropertys[avatarType] = AvatarRuleRowHelper.InitByRow(row);
			}
		}
	}

	public bool HaveInitCharacterRuleProperty(int characterId)
	{
		return mMapCharacterAvatarPropertys.ContainsKey(characterId);
	}

	public static AvatarDataCache getInstance()
	{
		// The instance is stored before the query starts, so a callback that runs synchronously
		// reenters getInstance and reuses it instead of recursing.
		if (mCache == null)
		{
			mCache = new AvatarDataCache();
			AvatarDbHelper.QueryAvatarRuleProperty(QueryAvatarRulePropertyCallBack);
		}
		return mCache;
	}

	private static void QueryAvatarRulePropertyCallBack(List<IDictionary<string, string>> rows)
	{
		getInstance().AddRuleProperty(rows);
	}
}
