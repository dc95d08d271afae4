/*
 * Turns a row of named string columns into avatar rule values, building an AvatarRuleProperty from
 * the row's comma-separated exclusive types.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AvatarRuleRowHelper
{
    const string avatarType = "avatar_type";
    const string exclusiveType = "exclusive_type";

    public AvatarRuleRowHelper()
    {

    }

    public static int GetAvatarType(Dictionary<string, string> row)
    {
        // Throws if the column is missing or not an integer.
        return int.Parse(row[avatarType]);
    }

    public static string[] GetExclusiveType(Dictionary<string, string> row)
    {
        // "a,b" gives {"a","b"}; entries are not trimmed and empty ones are kept.
        return row[exclusiveType].ToString().Split(',');
    }



    public static AvatarRuleProperty InitByRow(Dictionary<string, string> row)
    {
        AvatarRuleProperty property = new AvatarRuleProperty();
        property.AddExclusiveValue(GetExclusiveType(row));


        return property;

    }
}
