/*
 * Reads typed fields out of one avatar_items row keyed by column name and turns a row into an
 * AvatarItemProperty. Integer columns go through int.Parse, so a missing key throws
 * KeyNotFoundException and non-numeric text throws FormatException. String columns are returned
 * exactly as stored.
 */
using System.Collections.Generic;
using UnityEngine;

public class AvatarRowHelper
{
    private const string avatarId = "id";
    private const string avatarName = "avatar_name";
    private const string avatarType = "avatar_type";
    private const string avatarRenderType = "avatar_render_type";
    private const string avatarResourceName = "resource_name";
    private const string avatarSetTo = "set_to";
    private const string avatarTextureLayer = "texture_layer";
    private const string avatarStatusType = "status_type";
    private const string avatarOffsetName = "offset_name";
    private const string avatarPart = "part";

	public AvatarRowHelper ()
	{
	}

    /// <summary>
    /// These accessors take a concrete Dictionary, while query callbacks deliver rows typed as
    /// IDictionary, so callers cast each row first.
    /// </summary>
    public static int GetAvatarItemId(Dictionary<string, string> row)
    {
        return int.Parse(row[avatarId]);
    }

    public static string GetAvatarName(Dictionary<string, string> row)
    {
        return row[avatarName];
    }
    public static int GetAvatarType(Dictionary<string, string> row)
    {
        return int.Parse(row[avatarType]);
    }
    public static int GetRenderType(Dictionary<string, string> row)
    {
        return int.Parse(row[avatarRenderType]);
    }
    public static string GetResourceName(Dictionary<string, string> row)
    {
        return row[avatarResourceName];
    }
    public static string GetSetTo(Dictionary<string, string> row)
    {
        return row[avatarSetTo];
    }
    public static string GetTextureLayer(Dictionary<string, string> row)
    {
        return row[avatarTextureLayer];
    }
    public static int GetStatusType(Dictionary<string, string> row)
    {
        return int.Parse(row[avatarStatusType]);
    }
    public static string GetOffsetName(Dictionary<string, string> row)
    {
        return row[avatarOffsetName];
    }
    public static int GetAvatarPart(Dictionary<string, string> row)
    {
        return int.Parse(row[avatarPart]);
    }
    /// <summary>
    /// Uses the six-argument constructor, so the property has no item name. Columns map in order:
    /// avatar_type, avatar_render_type, resource_name, set_to, offset_name, texture_layer.
    /// </summary>
    public static AvatarItemProperty InitByRow(Dictionary<string, string> row)
    {
        return new AvatarItemProperty(GetAvatarType(row), GetRenderType(row), GetResourceName(row), GetSetTo(row), GetOffsetName(row), GetTextureLayer(row));
    }
}
