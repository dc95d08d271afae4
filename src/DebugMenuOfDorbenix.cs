/*
 * Equips and unequips avatar items on the friend character (left, user "1") and the local user's
 * character (right, user "2"). On the first OnGui call it reads every row of avatar_iteminfo once
 * and groups the rows by character_id in mCharacterDatas. Each frame it looks up the current
 * friend and local characters and shows the item name at that side's position. Its pre/next
 * buttons move the position and copy that row's id into the side's text field. Equip sends a JSON
 * accessory message through XcodeToUnity and UnEquip calls the character's UnEquip directly; both
 * read the id from the text field, so a typed id works as well.
 */
using System.Collections;
using System.Collections.Generic;
using System;

public class DebugMenuOfDorbenix : DebugMenu
{
	private string mTargetItemString = string.Empty;
	
	private string mLocalItemString = string.Empty;
	
	/// <summary>
	/// The character data.
	/// </summary>
	private Dictionary<int, List<IDictionary<string, string>>> mCharacterDatas = new Dictionary<int, List<IDictionary<string, string>>>();
	
    /// <summary>
    /// Positions within the row list of the friend's and the local user's current character,
    /// respectively.
    /// </summary>
    private int mTargetPos ;
    private int mLocalPos;
 
	private List<IDictionary<string, string>> mRows;
	
	/// <summary>
	/// Friend character id seen on the last frame, and 0 until a friend exists; a difference from
	/// the current id marks a character change.
	/// </summary>
	int mTargetCharacterId = 0;
	
	CharacterManager characterManager;

	public DebugMenuOfDorbenix()
		: base("Jordan")
	{
        mTargetPos = 0;
	}
	
	/// <summary>
	/// Set after the one-time load so that the query is not repeated on later frames.
	/// </summary>
	public bool isInit = false;
	
	public override void OnGui() 
	{
		if (!isInit)
		{
			List<IDictionary<string, string>> rows = FrameworkManager.Instance.mResourceManager.Query("SELECT id,avatar_item_name,character_id FROM  `avatar_iteminfo`");

			foreach(IDictionary<string,string> row in rows){
				// int.Parse throws if character_id is not an integer.
				int characterId = int.Parse(row["character_id"].ToString());
				// Rows are grouped in query order, e.g. character_id values 5, 5 and 6 give key 5
				// with two rows and key 6 with one row.
				if(!mCharacterDatas.ContainsKey(characterId)){
					mCharacterDatas.Add(characterId,new List<IDictionary<string, string>>());
				}
				mCharacterDatas[characterId].Add(row);
			}
			isInit = true;
		}
		if (characterManager == null)
		{
			// The manager reference is cached after the first frame.
			characterManager = FrameworkManager.Instance.mCharacterManager;
		}
		
		// When the friend changes character, the item position goes back to its first item. The
		// field is left as it is if that character has no rows in avatar_iteminfo.
		if (characterManager.CharacterOfFriend != null && mTargetCharacterId != characterManager.CharacterOfFriend.CharacterId)
		{
			mTargetCharacterId = characterManager.CharacterOfFriend.CharacterId;
			mTargetPos = 0;
			if (mCharacterDatas.ContainsKey(mTargetCharacterId))
				mTargetItemString = mCharacterDatas[characterManager.CharacterOfFriend.CharacterId][mTargetPos]["id"].ToString() ; 
		}
		
		float left = 0;
 		// The field stays editable, and whatever it holds is what Equip and UnEquip use.
 		mTargetItemString = UnityEngine.GUI.TextField(new UnityEngine.Rect(left, ButtonHeight * 2, ButtonWidth, ButtonHeight), mTargetItemString);
		left += ButtonWidth;
		// The name is shown only when a friend exists and its character has rows.
		if (characterManager.CharacterOfFriend != null && mCharacterDatas.ContainsKey(characterManager.CharacterOfFriend.CharacterId))
		{
			string itemName = mCharacterDatas[characterManager.CharacterOfFriend.CharacterId][mTargetPos]["avatar_item_name"].ToString();
			UnityEngine.GUI.Label(new UnityEngine.Rect(left, ButtonHeight * 2, ButtonWidth * 2 , ButtonHeight), itemName);
		}
		
		left = 0;
		if(UnityEngine.GUI.Button(new UnityEngine.Rect(left, ButtonHeight * 3, ButtonWidth, ButtonHeight), "pre"))
		{
			--mTargetPos;
			// Wraps to the last item, e.g. with 4 items pre from position 0 gives 3, and then
			// copies that row's id into the field.
			if (mTargetPos < 0)
				mTargetPos = mCharacterDatas[characterManager.CharacterOfFriend.CharacterId].Count - 1;
			mTargetItemString = mCharacterDatas[characterManager.CharacterOfFriend.CharacterId][mTargetPos]["id"].ToString() ; 
		}
		left += ButtonWidth;
		if(UnityEngine.GUI.Button(new UnityEngine.Rect(left, ButtonHeight * 3, ButtonWidth, ButtonHeight), "next"))
		{
			++mTargetPos;
			// Wraps past the last item back to 0, then fills the field from that row.
			if (mTargetPos >= mCharacterDatas[characterManager.CharacterOfFriend.CharacterId].Count)
				mTargetPos = 0;
			mTargetItemString = mCharacterDatas[characterManager.CharacterOfFriend.CharacterId][mTargetPos]["id"].ToString() ; 
		}
		
		left = 0;
		// The button is ignored while the field is empty, and non-numeric text makes int.Parse
		// throw before the JSON is built.
		if(UnityEngine.GUI.Button(new UnityEngine.Rect(left, ButtonHeight * 4, ButtonWidth, ButtonHeight), "Equip") && mTargetItemString.Length > 0)
		{
			CharacterManager cM = FrameworkManager.Instance.mCharacterManager;
			Character ch = cM.FindCharacter("1");
			// Single-quoted JSON in which user_id '1' and character_id '11' are fixed and only
			// accessory_id varies, e.g. text "42" gives accessory_id '42'.
			string json = "{'user_id':'1','character_id':'11','chatroom_id':'','accessory_id':'" + int.Parse(mTargetItemString) + "'}";
			// The message is sent only if a character with user id "1" exists.
			if (ch != null){
				XcodeToUnity.Instance.EquipAccessory(json);
			}
		}
		
		left += ButtonWidth;
		if(UnityEngine.GUI.Button(new UnityEngine.Rect(left, ButtonHeight * 4, ButtonWidth, ButtonHeight), "UnEquip") && mTargetItemString.Length > 0)
		{
			CharacterManager cM = FrameworkManager.Instance.mCharacterManager;
			Character ch = cM.FindCharacter("1");
			if (ch != null){
			// Unlike Equip, this acts on the Character object directly rather than through an
			// XcodeToUnity message.
			ch.UnEquip(int.Parse(mTargetItemString), true, string.Empty);
			}
		}
		
		left = UnityEngine.Screen.width - ButtonWidth * 3;
		mLocalItemString = UnityEngine.GUI.TextField(new UnityEngine.Rect(left, ButtonHeight * 2, ButtonWidth, ButtonHeight), mLocalItemString);
		left += ButtonWidth;
		if (characterManager.CharacterOfLocalUser != null && mCharacterDatas.ContainsKey(characterManager.CharacterOfLocalUser.CharacterId))
		{
			// The local side has no change check like the friend side, so an out-of-range
			// position, e.g. after switching to a character with fewer items, is reset to 0 here.
			if (mLocalPos >= mCharacterDatas[characterManager.CharacterOfLocalUser.CharacterId].Count)
				mLocalPos = 0;
			string itemName = mCharacterDatas[characterManager.CharacterOfLocalUser.CharacterId][mLocalPos]["avatar_item_name"].ToString();
			UnityEngine.GUI.Label(new UnityEngine.Rect(left, ButtonHeight * 2, ButtonWidth * 2 , ButtonHeight), itemName);
		}
		
		left = UnityEngine.Screen.width -  ButtonWidth * 3;
		if(UnityEngine.GUI.Button(new UnityEngine.Rect(left, ButtonHeight * 3, ButtonWidth, ButtonHeight), "pre"))
		{
			--mLocalPos;
			if (mLocalPos < 0)
				mLocalPos = mCharacterDatas[characterManager.CharacterOfLocalUser.CharacterId].Count - 1;
			mLocalItemString = mCharacterDatas[characterManager.CharacterOfLocalUser.CharacterId][mLocalPos]["id"].ToString() ; 
		}
		left += ButtonWidth;
		if(UnityEngine.GUI.Button(new UnityEngine.Rect(left, ButtonHeight * 3, ButtonWidth, ButtonHeight), "next"))
		{
			++mLocalPos;
			if (mLocalPos >= mCharacterDatas[characterManager.CharacterOfLocalUser.CharacterId].Count)
				mLocalPos = 0;
			mLocalItemString = mCharacterDatas[characterManager.CharacterOfLocalUser.CharacterId][mLocalPos]["id"].ToString() ; 
		}
		
		left = UnityEngine.Screen.width -  ButtonWidth * 3;;
		if(UnityEngine.GUI.Button(new UnityEngine.Rect(left, ButtonHeight * 4, ButtonWidth, ButtonHeight), "Equip") && mLocalItemString.Length > 0)
		{
			CharacterManager cM = FrameworkManager.Instance.mCharacterManager;
			Character ch = cM.FindCharacter("2");
			// Same message as the friend Equip, but with user_id '2'.
			string json = "{'user_id':'2','character_id':'11','chatroom_id':'','accessory_id':'" + int.Parse(mLocalItemString) + "'}";
			if (ch != null){
				XcodeToUnity.Instance.EquipAccessory(json);
			}
		}
		
		left += ButtonWidth;
		if(UnityEngine.GUI.Button(new UnityEngine.Rect(left, ButtonHeight * 4, ButtonWidth, ButtonHeight), "UnEquip") && mLocalItemString.Length > 0)
		{
			CharacterManager cM = FrameworkManager.Instance.mCharacterManager;
			// Looks up user "2" and unequips only if that character exists.
			Character ch = cM.FindCharacter("2");
			if (ch != null){
			ch.UnEquip(int.Parse(mLocalItemString), true, string.Empty);
			}
		}
		
		left = 0;
		
		if (UnityEngine.GUI.Button(new UnityEngine.Rect(left, ButtonHeight * 5, ButtonWidth, ButtonHeight), "change scene"))
		{
			// Three messages are sent in this order: a state change, a scene change and the same
			// state change again.
			XcodeToUnity.Instance.ChangeState("{'state':'1'}");
			XcodeToUnity.Instance.ChangeScene("{'scene_id':'23'}");
			XcodeToUnity.Instance.ChangeState("{'state':'1'}");
		}
		
		
	}

	public void CharacterCreatedCallback()
	{

	}
}
