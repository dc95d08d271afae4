/*
 * Builds SQL text from fixed templates and hands it to the framework's ResourceManager. Rows come
 * back either through an asynchronous query callback or directly from QueryMaterial, which returns
 * them or passes them to a callback at once. Each row is a column-name to string-value dictionary.
 * Text placed inside quoted literals goes through EscapeSql first, while numeric ids and id lists
 * are formatted straight in. The equipped-item and default-item entry points answer synchronously
 * with empty rows, and an empty id batch becomes an immediate callback instead of a query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AvatarDbHelper
{
	public AvatarDbHelper ()
	{

	}
    /// <summary>
    /// Every helper below fetches the manager through this on each call, so
    /// FrameworkManager.Instance must already hold a ResourceManager when any query starts.
    /// </summary>
    public static ResourceManager GetResourceManager()
    {
        return FrameworkManager.Instance.mResourceManager;
    }

    /// <summary>
    /// Templates with '{0}' expect an EscapeSql'd literal; the unquoted ones splice the argument
    /// text as-is, such as a number or an id list like 3,7,9.
    /// </summary>
    private const string queryAvatarItemTypeForItemName = "SELECT * FROM avatar_items WHERE avatar_name = '{0}';";
    /// <summary>
    /// The join pulls in avatar_iteminfo.is_active for each item, and rows come back sorted by
    /// avatar_render_type ascending.
    /// </summary>
    private const string queryAvatarItemTypeForItemId= "SELECT avatar_items.*,avatar_iteminfo.is_active  FROM  avatar_iteminfo left join avatar_items  on avatar_items.id = avatar_iteminfo.id  where avatar_items.id = {0} order by avatar_render_type ASC;";
    private const string queryEquitItems = "SELECT item_id FROM equip_items where user_id = '{0}' and character_id = '11'";
    private const string queryAvatarItemDescByName = "SELECT * FROM avatar_items where avatar_name = '{0}'";
    private const string queryAvatarItemDescById = "SELECT * FROM avatar_items where id = '{0}'";
    private const string queryAvatarItemByItemIds = "SELECT avatar_items.*,avatar_iteminfo.is_active  FROM  avatar_iteminfo left join avatar_items  on avatar_items.id = avatar_iteminfo.id  where avatar_items.id IN ( {0} )  order by avatar_render_type ASC";
    private const string queryDefaultAvatarItems = "SELECT * FROM  `default_items` where direction = '{0}';";
    private const string queryAvatarRuleProperty = "SELECT * FROM accessory_rule ;";
    private const string queryAvatarItemInfo = "SELECT * FROM accessory_info where id in ({0});";
    private const string queryAvatarRule = "SELECT * FROM accessory_rule where avatar_type = {0}";

    /// <summary>
    /// Doubles every single quote so the value cannot end the '...' literal it is placed in; a'b
    /// becomes a''b. Null stays null, and string.Format renders a null argument as empty text.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    public static void QueryAvatarItemTypeForItemName(string itemName, ResourceManager.OnQuerySqlFinishCallBack callBack)
    {
        GetResourceManager().SetDelegateForQuerySql(string.Format(queryAvatarItemTypeForItemName, EscapeSql(itemName)), callBack);
    }
    /// <summary>
    /// Only itemId fills the template's single placeholder; characterId is passed to string.Format
    /// but the template does not reference it.
    /// </summary>
    public static void QueryAvatarItemTypeForItemId(int itemId, int characterId, ResourceManager.OnQuerySqlFinishCallBackWithUserData callBack, object userdata)
    {
        GetResourceManager().SetDelegateForQuerySql(string.Format(queryAvatarItemTypeForItemId, itemId, characterId), callBack, userdata);
    }
    /// <summary>
    /// Packs the callback and characterId into a list in the exact order OnQueryEquipItemsCallBack
    /// unpacks. It passes that handler an empty row list directly, so the id list stays empty and
    /// callBack runs before this returns, with empty rows and userdata false.
    /// </summary>
    public static void QueryEquipItemsAtItemName(string userId, int characterId, ResourceManager.OnQuerySqlFinishCallBackWithUserData callBack)
    {
        List<object> userdatas = new List<object>();
        userdatas.Add(callBack);
        userdatas.Add(characterId);
        OnQueryEquipItemsCallBack(new List<IDictionary<string, string>>(), userdatas);
    }
    /// <summary>
    /// key must be a List&lt;object&gt; holding the callback at [0] and a boxed int at [1], or the
    /// casts throw. Each row is cast to Dictionary and its item_id goes through int.Parse, so a
    /// non-numeric id throws FormatException.
    /// </summary>
    static void OnQueryEquipItemsCallBack(List<IDictionary<string, string>> rows, object key)
    {
        List<int> itemIds = new List<int>();
        foreach (Dictionary<string, string> row in rows)
        {
            itemIds.Add(int.Parse(row["item_id"]));
        }
        List<object> userdata = key as List<object>;
        ResourceManager.OnQuerySqlFinishCallBackWithUserData callBack = (ResourceManager.OnQuerySqlFinishCallBackWithUserData)userdata[0];
        int characterId = (int)userdata[1];
        // The collected ids go through the batch lookup with userdata false, which is what the
        // caller's callback receives.
        QueryAvatarItemDescByItemIds(itemIds.ToArray(), characterId, callBack, false);
    }
    public static void QueryAvatarItemDescByName(string name, ResourceManager.OnQuerySqlFinishCallBack callBack)
    {
        GetResourceManager().SetDelegateForQuerySql(string.Format(queryAvatarItemDescByName, EscapeSql(name)), callBack);
    }
    public static void QueryAvatarItemDescById(int item_id, ResourceManager.OnQuerySqlFinishCallBack callBack)
    {
        GetResourceManager().SetDelegateForQuerySql(string.Format(queryAvatarItemDescById, item_id), callBack);
    }
    /// <summary>
    /// itemIds = 1,2,3,4,5...
    /// </summary>
    /// <param name="itemIds"></param>
    public static void QueryAvatarItemDescByItemIds(int[] itemIds, int characterId, ResourceManager.OnQuerySqlFinishCallBackWithUserData callBack, object userdata)
    {
        // Joins the ids with commas: {3,7,9} builds "3,7,9," and the Remove below drops the last
        // character, giving "3,7,9" for the IN list. characterId plays no part in the query.
        string queryItemIds = string.Empty;

        foreach (int item_id in itemIds)
        {
            queryItemIds += item_id + ",";
        }

        // An empty array leaves the string empty, so no SQL runs. The callback is invoked
        // synchronously with an empty list and the caller's userdata, before this method returns.
        if (queryItemIds.Length > 0)
        {
            queryItemIds = queryItemIds.Remove(queryItemIds.Length - 1);
            GetResourceManager().SetDelegateForQuerySql(string.Format(queryAvatarItemByItemIds, queryItemIds), callBack, userdata);
        }
        else
        {
            callBack.Invoke(new List<IDictionary<string, string>>(), userdata);
        }
    }

    /// <summary>
    /// The string overload takes an already comma-joined list and inserts it verbatim. Empty text
    /// gets the same immediate empty callback, and a null string throws at Length.
    /// </summary>
    public static void QueryAvatarItemDescByItemIds(string itemIds, int characterId, ResourceManager.OnQuerySqlFinishCallBackWithUserData callBack, object userdata)
    {
        if (itemIds.Length > 0)
        {
            GetResourceManager().SetDelegateForQuerySql(string.Format(queryAvatarItemByItemIds, itemIds), callBack, userdata);
        }
        else
        {
            callBack.Invoke(new List<IDictionary<string, string>>(), userdata);
        }
    }
    /// <summary>
    /// direction is not used. The callback receives an empty list at once, and
    /// queryDefaultAvatarItems is never formatted.
    /// </summary>
    public static void queryDefaultAvatarItem(string direction, ResourceManager.OnQuerySqlFinishCallBack callBack)
    {
        callBack(new List<IDictionary<string, string>>());
    }
    /// <summary>
    /// Runs synchronously: QueryMaterial returns the rows and the callback fires before this method
    /// returns.
    /// </summary>
    public static void QueryAvatarRuleProperty(ResourceManager.OnQuerySqlFinishCallBack callBack)
    {
        List<IDictionary<string,string>> rows = GetResourceManager().QueryMaterial(queryAvatarRuleProperty, true);
        callBack(rows);
    }
    /// <summary>
    /// avataritems is inserted into IN ( ) unchanged, so it must already be a comma-separated list
    /// such as "1,2,3".
    /// </summary>
    public static List<IDictionary<string, string>> queryMaterialAvatarItem(string avataritems)
    {
        return GetResourceManager().QueryMaterial(string.Format(queryAvatarItemInfo, avataritems), true);
    }
    /// <summary>
    /// The placeholder is unquoted, so avatartype must be numeric text to form a valid comparison.
    /// </summary>
    public static List<IDictionary<string, string>> queryMaterialAvatarRule(string avatartype)
    {
        return GetResourceManager().QueryMaterial(string.Format(queryAvatarRule, avatartype), true);
    }
}
