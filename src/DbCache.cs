/*
 * Caches database rows in one process-wide map keyed by string, reached through the singleton that
 * Instance creates on first use. InitTables reads every row of a table and stores each row under
 * tablename_keyvalue, so a later row with the same key replaces an earlier one. InitArrayTables
 * instead collects rows that share a key into a list. Values are stored as object, so callers cast
 * each entry to the row dictionary or the list type, matching how it was loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DbCache {
    Dictionary<string, object> mMapObject = new Dictionary<string, object>();

    DbCache(){
    }

    static DbCache mInstance;
    public static DbCache Instance(){
        if(mInstance == null){
            mInstance = new DbCache();
        }
        return mInstance;
    }

    /// <summary>
    /// Any existing entry is removed first so the last write for a key wins, where Dictionary.Add
    /// alone would throw on a duplicate key.
    /// </summary>
    public void AddDbData(string key, object dbvalue){
        if(mMapObject.ContainsKey(key))
            mMapObject.Remove(key);
        mMapObject.Add(key, dbvalue);
    }

    public static string GetCharacterKey(int characterId)
    {
        return "characterData_" + characterId;
    }

    static string QuoteTableName(string tablename){
        // Wraps the name in double quotes and doubles any quote inside it, so ab"c becomes "ab""c"
        // and null becomes "".
        return "\"" + (tablename ?? string.Empty).Replace("\"", "\"\"") + "\"";
    }

    public void InitTables(string keyName, string tablename, DBHelper dbhelper){
        List<IDictionary<string, string>> datas = dbhelper.Query("SELECT * FROM " + QuoteTableName(tablename));
        foreach(IDictionary<string, string> data in datas)
        {
            // For example, table items with keyName id and a row whose id is 7 gives the key
            // items_7.
            string key = tablename + "_" + (data[keyName]);
            AddDbData(key, data);
        }
    }

    public void InitArrayTables(string keyName, string tablename, DBHelper dbhelper){
        List<IDictionary<string, string>> datas = dbhelper.Query("SELECT * FROM " + QuoteTableName(tablename));
        foreach (IDictionary<string, string> data in datas)
        {
            string key = tablename + "_" + (data[keyName]);
            List<IDictionary<string, string>> arrayData;
            // The first row for a key creates its list, and later rows append to it in query
            // order.
            if (!mMapObject.ContainsKey(tablename + "_" + (data[keyName])))
            {
                arrayData = new List<IDictionary<string, string>>();
                mMapObject.Add(key, arrayData);
            }
            else
            {
                arrayData = (List<IDictionary<string, string>>)mMapObject[key];
            }

            arrayData.Add(data);
        }
    }

    public void Init(){
    }

    void InitAnimationTable(DBHelper dbhelper){
        List<IDictionary<string, string>> datas = dbhelper.Query("SELECT * FROM animations");
        foreach (IDictionary<string, string> data in datas)
        {
            // Rows with a passive animation are also stored under that name and under the
            // animation name, each joined with the character id.
            if (data["passive_animation"].Length > 0)
            {
                AddDbData(data["passive_animation"] + "_" + data["character_id"], data);
                AddDbData(data["animation_name"] + "_ " + data["character_id"], data);
            }
            AddDbData("animations_" + data["id"], data);
        }
    }
}
