/*
 * Runs SQL against a named database through the native XcodeToUnity bridge and returns rows as
 * string-to-string maps parsed from the JSON reply. Query can cache results by the MD5 of the SQL
 * text, keeping at most 40 entries in most-recent-first order. Open only records the file name,
 * and every later Query or ExecuteSql call passes it to the bridge. checkTable builds on Query to
 * test whether a table exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class DBHelper
{
    private string mDb;
    /// <summary>
    /// The table name is placed inside a quoted literal at {0}; a match returns one row holding the
    /// table's CREATE statement.
    /// </summary>
    private string QUERY_TABLE_EXISTS = "SELECT sql FROM sqlite_master WHERE tbl_name = '{0}' AND type = 'table';";

    /// <summary>
    /// Maps the MD5 of the SQL text to its row list; a cache hit returns this same list instance,
    /// so callers that change it change the cached copy.
    /// </summary>
    private Dictionary<string, List<IDictionary<string, string>>> mCacheResult = new Dictionary<string, List<IDictionary<string, string>>>();
    /// <summary>
    /// Recency order for the cache keys, most recent at index 0; the last entry is evicted first.
    /// </summary>
    private List<string> mMd5List = new List<string>();

    public bool checkTable(string table)
    {
        // Doubling single quotes keeps a name such as O'Brien inside the literal; a null name
        // stays null and is formatted as empty text.
        string safeTable = table == null ? table : table.Replace("'", "''");
        List<IDictionary<string, string>> data = Query(string.Format(QUERY_TABLE_EXISTS, safeTable));
        return data.Count > 0 ? true : false;
    }

    public string dbName { get { return mDb; } }
    /// <summary>
    /// This is always true, so IsOpen never reopens the database.
    /// </summary>
    private bool mIsOpen { get { return true; } }

    public bool IsOpen
    {
        get
        {
            if (!mIsOpen)
            {
                Open(mDb);
            }
            return mIsOpen;
        }
    }

    public bool Open(string dbFileName)
    {
        mDb = dbFileName;
        return true;
    }

    public void Close()
    {
    }

    public List<IDictionary<string, string>> Query(string sql, bool useCatche)
    {
        Utility.getCheckTimeWait().addCheckTime(mDb);
        // The cache key hashes the exact SQL text, so SQL that differs only in whitespace gets a
        // separate entry.
        string md5 = Utility.Md5Sum(sql);
        Utility.getCheckTimeWait().outLog(mDb, "sql md5 tickCount ");
        // The cache is checked even when useCatche is false, so a cached result can be returned to
        // a non-caching call.
        if (mCacheResult.ContainsKey(md5))
        {
            Utility.getCheckTimeWait().outLog(mDb, "sql remove tickCount begin ");
            mMd5List.Remove(md5);
            Utility.getCheckTimeWait().outLog(mDb, "sql remove end tickCount ");
            mMd5List.Insert(0, md5);
            Utility.getCheckTimeWait().outLog(mDb, "sql Insert tickCount");
            return mCacheResult[md5];
        }
        Utility.getCheckTimeWait().outLog(mDb, "sql query  tickCount ");
        string result = XcodeToUnity.OnQuery(mDb, sql);
        Utility.getCheckTimeWait().outLog(mDb, "sql query  end tickCount ");
        // The bridge reply must be a JSON array of objects with one object per row.
        Dictionary<string, string>[] jsonArray = JsonReader.Deserialize<Dictionary<string, string>[]>(result);
        List<IDictionary<string, string>> resultArray = new List<IDictionary<string, string>>();

        for (int i = 0; i < jsonArray.Length; i++)
        {
            resultArray.Add(jsonArray[i]);
        }

        if (useCatche)
        {

            // Add cannot meet a duplicate key here, because a hit already returned above.
            mCacheResult.Add(md5, resultArray);
            mMd5List.Insert(0, md5);
            // With 41 keys, the oldest one at index 40 is dropped from the map and the list,
            // leaving 40.
            if (mMd5List.Count > 40)
            {
                string strMd5 = mMd5List[mMd5List.Count - 1];
                mCacheResult.Remove(strMd5);
                mMd5List.Remove(strMd5);
            }
        }
        Utility.getCheckTimeWait().outLog(mDb, "sql query make result tickCount ");
        return resultArray;
    }

    public List<IDictionary<string, string>> Query(string sql)
    {
        return Query(sql, false);
    }

    public void ExecuteSql(string sql)
    {
        XcodeToUnity.OnExecuteSql(mDb, sql);
    }

    public void BeginTransaction() { }

    public void EndTransaction() { }
}
