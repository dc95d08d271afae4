/*
 * Drives two mirrored columns, left for the "target" side with user id 1 and right for the "self"
 * side with user id 2. A spawn button builds a JSON string for XcodeToUnity.AddCharacter and then
 * queries the animations table for that character id, and the query result is delivered to a
 * callback that rebuilds that side's AnimationData list. A Play button finds the character by the
 * user id string "1" or "2" and passes an animation id to the current state's PlayAnimation. That
 * id comes either from a typed name matched against the list or from the list entry at the side's
 * cursor. The two sides share no fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DebugMenuOfAnimation2 : DebugMenu
{
	/// <summary>
	/// Picks the side; addCharacter maps target to user id 1 and not local, and self to user id 2
	/// and local.
	/// </summary>
	private enum CharacterType
	{
		target		= 1,
		self		= 2
	}

	/// <summary>
	/// Id comes from the row's id column, and Name is the second colon-separated field of
	/// animation_name.
	/// </summary>
	private class AnimationData
	{
		public int		Id;
		public string	Name = string.Empty;
	}

	/// <summary>
	/// Typed names that the first Play button on each side compares with AnimationData.Name.
	/// </summary>
	private string									mFriendAnimation	= string.Empty;
	
	private string									mSelfAnimation		= string.Empty;
	
	/// <summary>
	/// Cursors into mFriendAnimationData and mSelfAnimationData; each is reset to 0 when its list
	/// is rebuilt.
	/// </summary>
	private int										mFriendIndex;
	
	private int										mSelfIndex;
	
	private List<AnimationData>						mFriendAnimationData	= new List<AnimationData>();
	
	private List<AnimationData>						mSelfAnimationData		= new List<AnimationData>();
	
	public DebugMenuOfAnimation2() : base("Animation2")
	{
	}

	public override void OnGui()
	{
		if(GUI.Button(new Rect(0, ButtonHeight * 2, ButtonWidth, ButtonHeight), "ch004"))
			addCharacter(CharacterType.target, 5);
		
		if(GUI.Button(new Rect(ButtonWidth, ButtonHeight * 2, ButtonWidth, ButtonHeight), "ch005"))
			addCharacter(CharacterType.target, 6);
		
		if(GUI.Button(new Rect(ButtonWidth * 2, ButtonHeight * 2, ButtonWidth, ButtonHeight), "ch006"))
			addCharacter(CharacterType.target, 7);
		
		if(GUI.Button(new Rect(0, ButtonHeight * 3, ButtonWidth, ButtonHeight), "ch007"))
			addCharacter(CharacterType.target, 8);
		
		if(GUI.Button(new Rect(ButtonWidth, ButtonHeight * 3, ButtonWidth, ButtonHeight), "ch008"))
			addCharacter(CharacterType.target, 9);
		
		if(GUI.Button(new Rect(Screen.width - ButtonWidth * 3, ButtonHeight * 2, ButtonWidth, ButtonHeight), "ch004"))
			addCharacter(CharacterType.self, 5);
		
		if(GUI.Button(new Rect(Screen.width - ButtonWidth * 2, ButtonHeight * 2, ButtonWidth, ButtonHeight), "ch005"))
			addCharacter(CharacterType.self, 6);
		
		if(GUI.Button(new Rect(Screen.width - ButtonWidth, ButtonHeight * 2, ButtonWidth, ButtonHeight), "ch006"))
			addCharacter(CharacterType.self, 7);
		
		if(GUI.Button(new Rect(Screen.width - ButtonWidth * 3, ButtonHeight * 3, ButtonWidth, ButtonHeight), "ch007"))
			addCharacter(CharacterType.self, 8);
		
		if(GUI.Button(new Rect(Screen.width - ButtonWidth * 2, ButtonHeight * 3, ButtonWidth, ButtonHeight), "ch008"))
			addCharacter(CharacterType.self, 9);

		mFriendAnimation = GUI.TextField(new Rect(0, ButtonHeight * 6, ButtonWidth, ButtonHeight), mFriendAnimation);
		if(GUI.Button(new Rect(ButtonWidth, ButtonHeight * 6, ButtonWidth, ButtonHeight), "Play"))
		{
			// "1" matches the user_id that addCharacter sends for the target side.
			Character ch = FrameworkManager.Instance.mCharacterManager.FindCharacter("1");
			// Linear search in which the first matching name wins; if no name matches, nothing is
			// played.
			foreach(AnimationData d in mFriendAnimationData)
			{
				if(d.Name.Equals(mFriendAnimation))
				{
					FrameworkManager.Instance.mStateMachine.CurrentState.PlayAnimation(ch.UserId, d.Id, ch.CharacterId);
					break;
				}
			}
		}
		
		if(GUI.Button(new Rect(0, ButtonHeight * 7, ButtonWidth, ButtonHeight), "Previous"))
		{
			--mFriendIndex;
			// Wraps to the last entry, e.g. with 4 entries Previous from 0 gives 3.
			if(mFriendIndex < 0)
				mFriendIndex = mFriendAnimationData.Count - 1;
		}
		if(GUI.Button(new Rect(ButtonWidth, ButtonHeight * 7, ButtonWidth, ButtonHeight), "Next"))
		{
			++mFriendIndex;
			if(mFriendIndex >= mFriendAnimationData.Count)
				mFriendIndex = 0;
		}
		if(GUI.Button(new Rect(ButtonWidth * 2, ButtonHeight * 7, ButtonWidth, ButtonHeight), "Play"))
		{
			Character ch = FrameworkManager.Instance.mCharacterManager.FindCharacter("1");
			FrameworkManager.Instance.mStateMachine.CurrentState.PlayAnimation(ch.UserId, mFriendAnimationData[mFriendIndex].Id, ch.CharacterId);
		}
		
		// The label is drawn only once the callback has filled the list.
		if(mFriendAnimationData.Count > 0)
			GUI.Label(new Rect(ButtonWidth * 0, ButtonHeight * 9, ButtonWidth * 3, ButtonHeight), mFriendAnimationData[mFriendIndex].Name);
	
		mSelfAnimation = GUI.TextField(new Rect(Screen.width - ButtonWidth * 3, ButtonHeight * 6, ButtonWidth, ButtonHeight), mSelfAnimation);
		if(GUI.Button(new Rect(Screen.width - ButtonWidth * 2, ButtonHeight * 6, ButtonWidth, ButtonHeight), "Play"))
		{
			// "2" matches the user_id that addCharacter sends for the self side.
			Character ch = FrameworkManager.Instance.mCharacterManager.FindCharacter("2");
			foreach(AnimationData d in mSelfAnimationData)
			{
				if(d.Name.Equals(mSelfAnimation))
				{
					FrameworkManager.Instance.mStateMachine.CurrentState.PlayAnimation(ch.UserId, d.Id, ch.CharacterId);
					break;
				}
			}
		}
		
		if(GUI.Button(new Rect(Screen.width - ButtonWidth * 3, ButtonHeight * 7, ButtonWidth, ButtonHeight), "Previous"))
		{
			--mSelfIndex;
			if(mSelfIndex < 0)
				mSelfIndex = mSelfAnimationData.Count - 1;
		}
		if(GUI.Button(new Rect(Screen.width - ButtonWidth * 2, ButtonHeight * 7, ButtonWidth, ButtonHeight), "Next"))
		{
			++mSelfIndex;
			if(mSelfIndex >= mSelfAnimationData.Count)
				mSelfIndex = 0;
		}
		if(GUI.Button(new Rect(Screen.width - ButtonWidth, ButtonHeight * 7, ButtonWidth, ButtonHeight), "Play"))
		{
			Character ch = FrameworkManager.Instance.mCharacterManager.FindCharacter("2");
			FrameworkManager.Instance.mStateMachine.CurrentState.PlayAnimation(ch.UserId, mSelfAnimationData[mSelfIndex].Id, ch.CharacterId);
		}
		
		if(mSelfAnimationData.Count > 0)
			GUI.Label(new Rect(Screen.width - ButtonWidth * 3, ButtonHeight * 9, ButtonWidth * 3, ButtonHeight), mSelfAnimationData[mSelfIndex].Name);
	}
	
	private void addCharacter(CharacterType characterType, int characterId)
	{
		int		userId	= 1;
		bool	isLocalUser	= false;
		
		if(characterType == CharacterType.self)
		{
			userId	= 2;
			isLocalUser	= true;
		}
		
		// For self with id 7 this builds {"is_local_user":true,"user_id":"2","character_id":7}.
		// bool.ToString gives "True", so ToLower is needed to produce a JSON literal. user_id is
		// quoted as a string, while character_id stays a number.
		string json = "{\"is_local_user\":" + isLocalUser.ToString().ToLower() + ",\"user_id\":\"" + userId + "\",\"character_id\":" + characterId + "}";
		XcodeToUnity.Instance.AddCharacter(json);
		
		// Only the list for the clicked side is requested, so the other side keeps its current
		// animations.
		if(characterType == CharacterType.self)
			AddSelfAnimations(characterId);
		else
			AddFriendAnimations(characterId);
	}
	
	private void AddFriendAnimations(int characterId)
	{
		// The character id is concatenated straight into the query text.
		string sql = "SELECT * FROM animations WHERE character_id = " + characterId;
		FrameworkManager.Instance.mResourceManager.SetDelegateForQuerySql(sql, OnFriendAnimationDataFound);
	}

	/// <summary>
	/// Receives the rows as column-name to string maps, and reads only animation_name and id.
	/// </summary>
	private void OnFriendAnimationDataFound(List<IDictionary<string, string>> data)
	{
		// The list is cleared and mFriendIndex is reset to the first entry.
		mFriendAnimationData.Clear();
		mFriendIndex = 0;
		
		AnimationData	d	= null;
		string[]		nameParts	= null;
		for(int i = 0; i < data.Count; ++i)
		{
			// "a:b" and "a:b:c" both yield "b", while a name with no colon is skipped, so the list
			// can hold fewer entries than there are rows.
			nameParts = data[i]["animation_name"].Split(':');
			if(nameParts.Length < 2)
				continue;

			d		= new AnimationData();
			d.Name	= nameParts[1];
			// int.Parse throws a FormatException if the id column is not an integer.
			d.Id	= int.Parse(data[i]["id"]);
			mFriendAnimationData.Add(d);
		}
	}
	
	private void AddSelfAnimations(int characterId)
	{
		string sql = "SELECT * FROM animations WHERE character_id = " + characterId;
		// Same query as the friend side, but the rows go to the self callback.
		FrameworkManager.Instance.mResourceManager.SetDelegateForQuerySql(sql, OnSelfAnimationDataFound);
	}

	private void OnSelfAnimationDataFound(List<IDictionary<string, string>> data)
	{
		// Same as the friend callback, but fills the local list and resets mSelfIndex.
		mSelfAnimationData.Clear();
		mSelfIndex = 0;
		
		AnimationData	d	= null;
		string[]		nameParts	= null;
		for(int i = 0; i < data.Count; ++i)
		{
			nameParts = data[i]["animation_name"].Split(':');
			if(nameParts.Length < 2)
				continue;

			d		= new AnimationData();
			d.Name	= nameParts[1];
			d.Id	= int.Parse(data[i]["id"]);
			mSelfAnimationData.Add(d);
		}
	}
}
