/*
 * A debug screen for loading two characters and trying out their animations: a target on the left
 * whose user id is "1", and the local user on the right whose user id is "2". Typing an id or a
 * name and pressing "add" looks up that character's row in resources.db. The row goes as JSON to
 * XcodeToUnity.AddCharacter, and then the character's animation rows are requested. When the
 * callback receives those rows, it fills the matching AnimationData list and resets its index.
 * Previous, Next, Play and Loop then step through that list. The "reset" button does not use the
 * lists: it sends a fixed sequence of bridge calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DebugMenuOfNewAnimation : DebugMenu {
	/// <summary>
	/// Picks which side of the menu a character belongs to: target fills the friend fields and uses
	/// user "1", self fills the local fields and uses user "2".
	/// </summary>
	private enum CharacterType
	{
		target = 1,
		self = 2,
	}

	/// <summary>
	/// One entry in an animation list, with the display name built by InsertAnimationData and the
	/// numeric animation id passed to the play calls.
	/// </summary>
	private class AnimationData
	{
		public string Name = string.Empty;
		public int    Id;
		public AnimationData(){}
	}
	
	List<AnimationData> mFriendAnimationData = new List<AnimationData>();
	List<AnimationData> mSelfAnimationData   = new List<AnimationData>();
	string mFriendAnimation = string.Empty;
	string mSelfAnimation = string.Empty;
	/// <summary>
	/// Index into the matching animation list; Previous and Next wrap it, and the data callbacks
	/// set it back to 0.
	/// </summary>
	int mFriendIndex;
	int mSelfIndex;
	/// <summary>
	/// Character ids from the last successful add; the Loop buttons send them as the character id.
	/// </summary>
	int mSelfCharacterId;
	int mTargetCharacterId;

	public DebugMenuOfNewAnimation() : base("new Animation"){
	}

	string mStrSelfCharacterId   = string.Empty;
	string mStrFriendCharacterId = string.Empty;
	/// <summary>
	/// Left-hand controls use x offsets from 0, right-hand ones are anchored to Screen.width, and
	/// each row is a multiple of ButtonHeight.
	/// </summary>
	public override void OnGui ()
	{
		// This text field also supplies the chat room id and the photo ids for the buttons below,
		// not only the character to add.
		mStrFriendCharacterId = GUI.TextField(new Rect(0,2 * ButtonHeight,ButtonWidth,ButtonHeight), mStrFriendCharacterId);
		if(GUI.Button(new Rect(ButtonWidth,2 * ButtonHeight,ButtonWidth,ButtonHeight), "add"))
		{
			addCharacter(CharacterType.target, mStrFriendCharacterId);
		}

		if(GUI.Button(new Rect(ButtonWidth * 2,2 * ButtonHeight,ButtonWidth,ButtonHeight), "reset"))
		{
			// Replays a setup in order: state, chat room and scene first, then both characters as
			// users 2 (local) and 1, then idle for each.
			string changeStateData = @"{'state':'2'}";
			XcodeToUnity.Instance.ChangeState(changeStateData);
			
			string setChatRoomIdData = @"{'chat_room_id':'52af0266c4c721-76049781-934d'}";
			XcodeToUnity.Instance.SetCurrentChatRoomId(setChatRoomIdData);
			
			string changeSceneData = @"{'scene_id':'32'}";
			XcodeToUnity.Instance.ChangeScene(changeSceneData);
			
			string addCharacterSelfData = @"{'user_id':'2','is_local_user':'true','character_id':'11'}";
			XcodeToUnity.Instance.AddCharacter(addCharacterSelfData);
			
			string addCharacterFriendData = @"{'user_id':'1','is_local_user':'false','character_id':'11'}";
			XcodeToUnity.Instance.AddCharacter(addCharacterFriendData);
			
			string friendData = @"{'character_id':11,'user_id':'1'}";
			XcodeToUnity.Instance.PlayIdleAnimation(friendData);
			string selfData = @"{'character_id':11,'user_id':'2'}";
			XcodeToUnity.Instance.PlayIdleAnimation(selfData);
		}
		
		if(GUI.Button(new Rect(0, 3 * ButtonHeight, ButtonWidth, ButtonHeight), "player idle"))
		{
			string friendData = @"{'user_id':'1','character_id':'" + FrameworkManager.Instance.mCharacterManager.CharacterOfFriend.CharacterId + "'}";

			XcodeToUnity.Instance.PlayIdleAnimation(friendData);
		}

		if(GUI.Button(new Rect(ButtonWidth, 3 * ButtonHeight, ButtonWidth, ButtonHeight), "player idle loop"))
		{
			string friendData = @"{'user_id':'1','character_id':'" + FrameworkManager.Instance.mCharacterManager.CharacterOfFriend.CharacterId + "'}";
			
			XcodeToUnity.Instance.PlayIdleLoopAnimation(friendData);
		}

		if(GUI.Button(new Rect(ButtonWidth * 2, 3 * ButtonHeight, ButtonWidth, ButtonHeight), "chatroom name"))
		{
			string data = @"{'chat_room_id':'" + mStrFriendCharacterId + "'}";
			XcodeToUnity.Instance.SetCurrentChatRoomId(data);
		}

		if(GUI.Button(new Rect(ButtonWidth, 4 * ButtonHeight, ButtonWidth, ButtonHeight), "player photo"))
		{
			string data = @"{'photo_ids':'" + mStrFriendCharacterId + "'}";
			XcodeToUnity.Instance.PlayPhotoAnimation(data);
		}

		if(GUI.Button(new Rect(0, 4 * ButtonHeight, ButtonWidth, ButtonHeight), "player animation"))
		{
			CharacterManager characterManager = FrameworkManager.Instance.mCharacterManager;
			// Here the right-hand text field is parsed as the animation id, in the same position
			// where the Play buttons pass AnimationData.Id.
			FrameworkManager.Instance.mStateMachine.CurrentState.PlayAnimation(
				characterManager.LocalUserId, int.Parse(mStrSelfCharacterId), 
				characterManager.CharacterOfLocalUser.CharacterId);
		}		
		
		
		mStrSelfCharacterId = GUI.TextField(new Rect(Screen.width - ButtonWidth * 3,2 * ButtonHeight,ButtonWidth,ButtonHeight), mStrSelfCharacterId);
		if(GUI.Button(new Rect(Screen.width - ButtonWidth * 2,2 * ButtonHeight,ButtonWidth,ButtonHeight), "add"))
		{
			addCharacter(CharacterType.self, mStrSelfCharacterId);
		}
		
		mFriendAnimation = GUI.TextField(new Rect(0, 6 * ButtonHeight, ButtonWidth, ButtonHeight), mFriendAnimation);
		if(GUI.Button(new Rect(ButtonWidth, 6 * ButtonHeight, ButtonWidth, ButtonHeight), "Play"))
		{
			Character friend = FrameworkManager.Instance.mCharacterManager.FindCharacter("1");
			// Plays the first entry whose name matches the typed text exactly; if no name matches,
			// nothing is played.
			foreach(AnimationData data in mFriendAnimationData)
			{
				if(data.Name.Equals(mFriendAnimation)){
					FrameworkManager.Instance.mStateMachine.CurrentState.PlayAnimation(friend.UserId,data.Id,friend.CharacterId);
					break;
				}
			}
		}

		if(GUI.Button(new Rect(0, 7 * ButtonHeight, ButtonWidth, ButtonHeight), "Previous"))
		{
			mFriendIndex -= 1;
			// Wraps from the first entry to the last, for example with 3 entries index 0 becomes
			// 2.
			if(mFriendIndex < 0)
			{
				mFriendIndex = mFriendAnimationData.Count - 1;
			}
		}

		if(GUI.Button (new Rect(0,8 * ButtonHeight,ButtonWidth,ButtonHeight),"loop"))
		{
			FrameworkManager.Instance.mStateMachine.CurrentState.PlayLoopAnimation("1",mFriendAnimationData[mFriendIndex].Id,mTargetCharacterId);
		}
		
		if(GUI.Button(new Rect(1 * ButtonWidth, 7 * ButtonHeight, ButtonWidth, ButtonHeight), "Next"))
		{
			mFriendIndex += 1;
			if(mFriendIndex >= mFriendAnimationData.Count)
			{
				mFriendIndex = 0;
			}
		}
		
		if(GUI.Button(new Rect(2 * ButtonWidth, 7 * ButtonHeight, ButtonWidth, ButtonHeight), "Play"))
		{
			// Sends the play request through the bridge as JSON, with the character id taken from
			// user "1"'s focus character instead of mTargetCharacterId.
			string animationData = @"{'user_id':'1','character_id':'" + FrameworkManager.Instance.mCharacterManager.mUsers["1"].mFocusCharacter.CharacterId + @"','animation_id':'" + mFriendAnimationData[mFriendIndex].Id + @"'}";
			XcodeToUnity.Instance.PlayAnimation(animationData);
		}
		
		// The label is drawn only once the list has entries.
		if(mFriendAnimationData.Count > 0)
		{
			GUI.Label(new Rect(0 * ButtonWidth, 9 * ButtonHeight, 3 * ButtonWidth, ButtonHeight), mFriendAnimationData[mFriendIndex].Name);
		}
		
		mSelfAnimation = GUI.TextField(new Rect(Screen.width - ButtonWidth * 3, 6 * ButtonHeight, ButtonWidth, ButtonHeight), mSelfAnimation);
		if(GUI.Button(new Rect(Screen.width - ButtonWidth * 2, 6 * ButtonHeight, ButtonWidth, ButtonHeight), "Play"))
		{
			Character selfChar = FrameworkManager.Instance.mCharacterManager.FindCharacter("2");
			foreach(AnimationData data in mSelfAnimationData)
			{
				if(data.Name.Equals(mSelfAnimation)){
					FrameworkManager.Instance.mStateMachine.CurrentState.PlayAnimation(selfChar.UserId,data.Id,selfChar.CharacterId);
					break;
				}
			}
		}
		
		if(GUI.Button(new Rect(Screen.width - ButtonWidth * 3, 7 * ButtonHeight, ButtonWidth, ButtonHeight), "Previous"))
		{
			mSelfIndex -= 1;
			if(mSelfIndex < 0)
			{
				mSelfIndex = mSelfAnimationData.Count - 1;
			}
		}
		
		if(GUI.Button (new Rect(Screen.width - ButtonWidth * 3,8 * ButtonHeight,ButtonWidth,ButtonHeight),"Loop"))
		{
			FrameworkManager.Instance.mStateMachine.CurrentState.PlayLoopAnimation("2",mSelfAnimationData[mSelfIndex].Id,mSelfCharacterId);
		}
		
		if(GUI.Button(new Rect(Screen.width - ButtonWidth * 2, 7 * ButtonHeight, ButtonWidth, ButtonHeight), "Next"))
		{
			mSelfIndex += 1;
			if(mSelfIndex >= mSelfAnimationData.Count)
			{
				mSelfIndex = 0;
			}
		}
		
		if(GUI.Button(new Rect(Screen.width - ButtonWidth, 7 * ButtonHeight, ButtonWidth, ButtonHeight), "Play"))
		{
			// For the local side, the character id comes from CharacterOfLocalUser.
			string animationData = @"{'user_id':'2','character_id':'" + FrameworkManager.Instance.mCharacterManager.CharacterOfLocalUser.CharacterId + @"','animation_id':'" + mSelfAnimationData[mSelfIndex].Id + @"'}";
			XcodeToUnity.Instance.PlayAnimation(animationData);
		}
		
		if(mSelfAnimationData.Count > 0)
		{
			GUI.Label(new Rect(Screen.width - ButtonWidth * 3, 9 * ButtonHeight, 3 * ButtonWidth, ButtonHeight), mSelfAnimationData[mSelfIndex].Name);
		}
	}
	
	
	
	/// <summary>
	/// Text containing "ch" is looked up by name, with single quotes doubled for the SQL literal.
	/// Any other text must parse as an int and is looked up by id. Text that fails to parse returns
	/// without a query.
	/// </summary>
	private void addCharacter(CharacterType characterType, string characterId)
	{
		string strSql;
		
		if(characterId.Contains("ch"))
		{
			strSql = "SELECT * from items_unity_info  where name = '" + characterId.Replace("'", "''") + "'";
		}
		else
		{
			int parsedId;
			if(!int.TryParse(characterId, out parsedId))
			{
				return;
			}
			strSql = "SELECT * from items_unity_info where id = " + parsedId; 
		}

		DBHelper helper = new DBHelper();
		helper.Open("resources.db");
		List<IDictionary<string,string>> rows = helper.Query(strSql);
		// Turns the first row into a flat JSON object with every value as a string, e.g.
		// {"id":"11","name":"x"}; with no rows it stays "{}" and nothing is added.
		string characterData = "{";
		if(rows.Count > 0)
		{
			foreach(KeyValuePair<string, string> pair in rows[0])
			{
				if(characterData.Length > 1)
				{
					characterData += ",";
				}
				
				characterData += @"""" + pair.Key + @""":""" + pair.Value + @"""";
			}
		}
		characterData += "}";
		helper.Close();
		
		if (rows.Count > 0)
		{
			// The id passed on is the id column of the row found, so a lookup by name still ends
			// in a numeric id.
			int cid = int.Parse(rows[0]["id"].ToString());

			string userId;
			
			if(characterType == CharacterType.self)
			{
				mSelfCharacterId = cid;
				userId = "2";
			}
			else
			{
				mTargetCharacterId = cid;
				userId = "1";
			}
			
			addCharacter(characterType, userId, cid, characterData);
		}
	}

	/// <summary>
	/// Builds the AddCharacter payload. is_local_user is a bare lowercase boolean, because
	/// bool.ToString gives "True" or "False". character_id is a bare number, and character_data is
	/// placed in as a nested object, not a quoted string.
	/// </summary>
	private void addCharacter(CharacterType characterType, string userId, int characterId, string characterData)
	{
		bool isSelf = false;
		if(characterType == CharacterType.self)
		{
			isSelf = true;
		}
		string addCharacterData = @"{""is_local_user"":" + isSelf.ToString().ToLower() + @",""user_id"":""" + userId + @""",""character_id"":" + characterId + @",""character_data"":" + characterData + "}";
		XcodeToUnity.Instance.AddCharacter(addCharacterData);		

		if(characterType == CharacterType.self)
		{
			mSelfCharacterId = characterId;

			// For the local character, the character manager's LocalCharacterId is also set before
			// its animations are requested.
			FrameworkManager.Instance.mCharacterManager.LocalCharacterId = characterId;
			AddSelfAnimations(characterId);
		}
		else
		{
			mTargetCharacterId = characterId;
			AddFriendAnimations(characterId);
		}
	}
	
	private void AddFriendAnimations(int characterId)
	{
		string strSql = @"SELECT * FROM animations WHERE character_id = " + characterId;
		// The callback registered here, not this method, replaces mFriendAnimationData when the
		// query rows arrive.
		FrameworkManager.Instance.mResourceManager.SetDelegateForQuerySql(strSql, OnFriendAnimationDataFound);
	}
	
	private void AddSelfAnimations(int characterId)
	{
		string strSql = @"SELECT * FROM animations WHERE character_id = " + characterId;
		FrameworkManager.Instance.mResourceManager.SetDelegateForQuerySql(strSql, OnSelfAnimationDataFound);
	}
	
	/// <summary>
	/// Only rows whose animation_name holds a ':' are kept. The part after the first ':' becomes
	/// the name, with "{0}" replaced by the row's name column. For example "a:walk {0}" with name
	/// "x" gives "walk x". Appends to the list without clearing it.
	/// </summary>
	private void InsertAnimationData(ref List<IDictionary<string, string>> rows, ref List<AnimationData> contenter)
	{
		AnimationData animationData = null;
		foreach (Dictionary<string, string> row in rows)
		{
			string[] splitedName = row["animation_name"].Split(':');
			if(splitedName.Length >= 2)
			{
				animationData = new AnimationData();
				animationData.Name = splitedName[1].Replace("{0}", row["name"]);
				animationData.Id   = int.Parse(row["id"]);
				contenter.Add(animationData);
			}
			
		}
	}
	
	private void OnFriendAnimationDataFound(List<IDictionary<string, string>> data)
	{
		// The list is cleared first so the new character's animations replace the old ones rather
		// than adding to them. The index is reset because it may be past the end of the new list.
		mFriendAnimationData.Clear();
		
		InsertAnimationData(ref data, ref mFriendAnimationData);
		
		mFriendIndex = 0;
	}
	
	private void OnSelfAnimationDataFound(List<IDictionary<string, string>> data)
	{
		// Same replacement as the friend callback, for the local character's list and index.
		mSelfAnimationData.Clear();
		
		InsertAnimationData(ref data, ref mSelfAnimationData);
		
		mSelfIndex = 0;
	}
}
