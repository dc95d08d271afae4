/*
 * A state for changing a character's outfit, in which only the focused character is shown. OnEnter
 * looks up the character for mFocusUserId, resets its acting animation, shows it at the world
 * origin and hides the other character. OnExit shows the friend and the focused character again,
 * stops the focused character's animation player and reports completion through
 * XcodeToUnity.AnimationExecuteFinish. Animation requests do nothing while this state is active,
 * and AddCharacter passes only some requests on to the base state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class StateOfChangeDress : State {
	
	private CharacterManager mCharacterManager;
	private Character mFocusCharacter = null;
	public StateOfChangeDress()
		: base(StateMachine.StateName.CHANGE_DRESS) {
		
	}
	public override void OnEnter() {
		mCharacterManager = FrameworkManager.Instance.mCharacterManager;
		// FindCharacter must return a character here, because the next lines use it without a
		// check; OnExit also relies on both fields being set here.
		mFocusCharacter = mCharacterManager.FindCharacter(mCharacterManager.mFocusUserId);
		mFocusCharacter.PlayActingAnimation(null);
		mFocusCharacter.Show(true);
		mFocusCharacter.GameObject.transform.position = Vector3.zero;
		
		// hide the other character
		Character character = null;
		if(mFocusCharacter == mCharacterManager.CharacterOfLocalUser) {
			character = mCharacterManager.CharacterOfFriend;
		} else {
			character = mCharacterManager.CharacterOfLocalUser;
		}
		if(character !=null) {
			character.Show(false);
		}
	}
	public override void OnExit() {
		if(mCharacterManager.CharacterOfFriend!=null) {
			mCharacterManager.CharacterOfFriend.Show(true);
		}
		mFocusCharacter.mAnimatinPlayer.Stop();
		mFocusCharacter.Show(true);
		XcodeToUnity.AnimationExecuteFinish();
	}
	

	public override void PlayAnimation(string userId,int animationId, int characterId) {
	}
	public override void PlayHistoryAnimation(string userId, int animationId, int characterId) {
	}

	private void OnAnimationDataFound(List<IDictionary<string,string>> data, object userData) {
	}

	/// <summary>
	/// Forwards the request when it is for the local user, when no friend exists yet, when the
	/// friend has the same user id, or when characterId is 1; any other request is dropped.
	/// quickEnter is always passed as false.
	/// </summary>
	public override void AddCharacter(bool isLocalUser, string userId, int characterId, Character.CharacterCreatedCallback onCreatedCallback, Character.CharacterCreatedCallback animationCallback, bool quickEnter) {
		if(isLocalUser || mCharacterManager.CharacterOfFriend == null || mCharacterManager.CharacterOfFriend.UserId.Equals(userId) || characterId == 1) {
			base.AddCharacter (isLocalUser, userId, characterId, onCreatedCallback, animationCallback, false);
		}

	}
}
