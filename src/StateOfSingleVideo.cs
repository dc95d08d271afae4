/*
 * Runs the single-character video state, where only the focus user is visible. Entering starts an
 * init coroutine that either creates both users and plays the focus user's last animation, or
 * restores the existing focus user's visibility, position, rotation, playback time and textures
 * and saves the state. PlayAnimation and PlayLoopAnimation query an animation row and pass it to
 * OnAnimationDataFound. That method replaces or creates the character when needed and re-runs
 * itself from the creation callback. OnExit keeps the playback time when the current state is
 * CHANGE_PHOTO and hands equipped items to the video framework.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Galtavel;


public class StateOfSingleVideo : State
{
	public bool isWait = false;
	private CharacterManager mCharacterManager = null;
	/// <summary>
	/// Set in OnExit only when the current state is CHANGE_PHOTO; otherwise it keeps its last
	/// value, which each later restore applies as the begin frame.
	/// </summary>
	public float AnimationTime = 0;
	private static Character.CharacterCreatedCallback cs;
	private Coroutine mInitCoroutine = null;

	public StateOfSingleVideo ()
		: base (StateMachine.StateName.SINGLE_VIDEO)
	{
	}

	/// <summary>
	/// Must run through StartCoroutine. One branch builds users from nothing; the other restores
	/// existing users or only invokes mFinsihCallBack.
	/// </summary>
	IEnumerator OnWaitForSingleVideoInit ()
	{
		long seral_number = System.DateTime.Now.Ticks;
		// Cleared only in the creation branch, so the existing-users branch always replays the
		// focus character's last animation.
		bool onInitAnimation = true;

		TextProperty tp = FrameworkManager.Instance.mVideoFramework.mTextProperty;
		tp.isTextVisible = FrameworkManager.Instance.mVideoFramework.mTextProperty.mIsVisible;
		if (tp.isTextVisible)
		{
			tp.SetTexture ();
			tp.SetPos (FrameworkManager.Instance.mResourceManager.mStateData.mTextPos);
		}
		else
		{
			tp.isTextVisible = false;
		}

		yield return new WaitForEndOfFrame ();
		// Reports the recorded data's total frame count to the native side.
		XcodeToUnity.OnUpdateMaxRecordFrame(FrameworkManager.Instance.mVideoFramework.mRecordDataList.GetTotalFrames());
		StateData stateInfo = FrameworkManager.Instance.mResourceManager.mStateData;
		// Both users are created with the character id of the default focus user.
		int characterId = XcodeToUnity.OnGetCharacterId (stateInfo.mDefaultFocusUserId);
		mCharacterManager.mFocusUserId = stateInfo.mDefaultFocusUserId;

		User user = null;
		Character character = null;
		if (mCharacterManager.mUsers.Count == 0)
		{
			AddCharacter (true, "2", characterId, null, null, false);
			AddCharacter (false, "1", characterId, null, null, false);
			yield return new WaitForEndOfFrame ();

			while (!mCharacterManager.mUsers.ContainsKey ("1") ||
			       !mCharacterManager.mUsers.ContainsKey ("2") ||
			       !mCharacterManager.mUsers ["1"].mFocusCharacter.isReady () ||
			       !mCharacterManager.mUsers ["2"].mFocusCharacter.isReady ())
			{
				Log.E ("check Character ready!!!");
				yield return new WaitForEndOfFrame ();
			}
			yield return new WaitForEndOfFrame ();

			// Both characters are hidden and placed with their saved positions and animation ids;
			// only the default focus user is then shown and animated.
			mCharacterManager.mUsers ["1"].mFocusCharacter.Show (false);
			mCharacterManager.mUsers ["1"].SetPos (stateInfo.mLeftCharacterPos);
			mCharacterManager.mUsers ["1"].mFocusCharacter.mLastAnimationId = stateInfo.mLeftCharacterAnimationId;
			
			mCharacterManager.mUsers ["2"].mFocusCharacter.Show (false);
			mCharacterManager.mUsers ["2"].SetPos (stateInfo.mRightCharacterPos);
			mCharacterManager.mUsers ["2"].mFocusCharacter.mLastAnimationId = stateInfo.mRightCharacterAnimationId;

			user = mCharacterManager.mUsers [stateInfo.mDefaultFocusUserId];
			user.mFocusCharacter.Show (true);
			user.mFocusCharacter.PlayLastAnimation ();

			onInitAnimation = false;
			stateInfo.isFastTimeInit = false;
			stateInfo.isInit = true;
			FrameworkManager.Instance.mVideoFramework.LoadDefaultScene ();
			XcodeToUnity.OnUnity3dReady ();
		} else {
			yield return new WaitForEndOfFrame ();
			// A pending finish callback replaces the whole restore path below.
			if (mFinsihCallBack != null)
			{
				if (mFinsihCallBack != null)
				{
					mFinsihCallBack ();
				}
			
			} else {
				// The non-focus user is hidden when present; the focus user is indexed without a
				// check.
				if (mCharacterManager.mFocusUserId.Equals ("1"))
				{
					if (mCharacterManager.mUsers.ContainsKey ("2"))
					{
						mCharacterManager.mUsers ["2"].Show (false);
					}

					mCharacterManager.mUsers ["1"].Show (true);
				} else {
					if (mCharacterManager.mUsers.ContainsKey ("1"))
					{
						mCharacterManager.mUsers ["1"].Show (false);
					}

					mCharacterManager.mUsers ["2"].Show (true);
				}

				user = mCharacterManager.mUsers [mCharacterManager.mFocusUserId];

				character = user.mFocusCharacter;
				// User "1" takes the left position and rotation slots; any other id takes the
				// right ones.
				user.SetPos (user.userId.Equals ("1") ? stateInfo.mLeftCharacterPos : stateInfo.mRightCharacterPos);
				user.SetRotation (user.userId.Equals ("1") ? stateInfo.mLeftCharacterRot : stateInfo.mRightCharacterRot);
				if (onInitAnimation)
				{
					if (mCharacterManager.mUsers.ContainsKey (mCharacterManager.mFocusUserId))
					{
						mCharacterManager.mUsers [mCharacterManager.mFocusUserId].mFocusCharacter.PlayLastAnimation ();
						mCharacterManager.mUsers [mCharacterManager.mFocusUserId].mFocusCharacter.SetOldPosToCurrent ();
					}
				}

				// The scene loads only after the focus character reports ready.
				while (!character.isReady ())
				{
					yield return new WaitForEndOfFrame ();
				}
				yield return new WaitForEndOfFrame ();

				FrameworkManager.Instance.mVideoFramework.LoadDefaultScene ();
				yield return new WaitForEndOfFrame ();

				// Applies AnimationTime even when it is 0.
				AnimationControl.setBeginFrame (character, AnimationTime);


				character.ResetFaceTexture ();
				Log.E ("character ResetFaceTexture!!!");
				character.ResumeItems ();
				Log.E ("character ResumeItems!!!");

				// OnUnity3dReady is sent only on the first completed init.
				if (!stateInfo.isInit)
				{
					stateInfo.isInit = true;
					stateInfo.isFastTimeInit = false;
					XcodeToUnity.OnUnity3dReady ();
				}
				Log.E ("TextProperty!!!");
				XcodeToUnity.OnFocusUser (mCharacterManager.mFocusUserId);
				// This state always uses UI mode 1.
				XcodeToUnity.OnSetUIMode (1);

				stateInfo.UpdateUser (mCharacterManager.mUsers [mCharacterManager.mFocusUserId]);
				stateInfo.UpdateState ((int)STATE_NAME);
				stateInfo.Save ();
			}
		}
		Resources.UnloadUnusedAssets ();
	}

	/// <summary>
	/// Unlike the two-character state, the character manager is cached only once here, and text
	/// visibility is set inside the coroutine.
	/// </summary>
	public override void OnEnter ()
	{
		FrameworkManager.Instance.mVideoFramework.mPreState = STATE_NAME;
		FrameworkManager.Instance.mVideoFramework.mTextProperty.ShowCaption (false);

		if (mCharacterManager == null)
		{
			mCharacterManager = FrameworkManager.Instance.mCharacterManager;
		}
		if (mInitCoroutine != null)
		{
			FrameworkManager.Instance.StopCoroutine (mInitCoroutine);
		}
		mInitCoroutine = FrameworkManager.Instance.StartCoroutine (OnWaitForSingleVideoInit ());
	}

	/// <summary>
	/// Acts only when users exist, and stops the running init first.
	/// </summary>
	public override void OnExit ()
	{
		if (mCharacterManager.mUsers.Count > 0)
		{
			if (mInitCoroutine != null)
			{
				FrameworkManager.Instance.StopCoroutine (mInitCoroutine);
				mInitCoroutine = null;
			}

			State state = FrameworkManager.Instance.mStateMachine.CurrentState;

			// For CHANGE_PHOTO, the focus character's current time is kept. Any other state except
			// RECORD_VIDEO restores user "2"'s old position when a local-user character exists.
			if (state.STATE_NAME == StateMachine.StateName.CHANGE_PHOTO)
			{
				AnimationTime = mCharacterManager.mUsers [mCharacterManager.mFocusUserId].mFocusCharacter.getAnimationCurrentTime ();
			}
			else if (mCharacterManager.CharacterOfLocalUser != null && state.STATE_NAME != StateMachine.StateName.RECORD_VIDEO)
			{
				mCharacterManager.mUsers ["2"].SetOldPos ();
			}
			// Equipped items are copied only for the users that exist.
			if (mCharacterManager.mUsers.ContainsKey ("1"))
			{
				FrameworkManager.Instance.mVideoFramework.mLeftEquiptItems = mCharacterManager.mUsers ["1"].mFocusCharacter.Avatar.GetEquipItem ();
			}
			if (mCharacterManager.mUsers.ContainsKey ("2"))
			{
				FrameworkManager.Instance.mVideoFramework.mRightEquiptItems = mCharacterManager.mUsers ["2"].mFocusCharacter.Avatar.GetEquipItem ();
			}
		}
		Resources.UnloadUnusedAssets ();
	}

	/// <summary>
	/// The user data carries the focus user's id rather than userId. Nothing plays when the query
	/// returns no rows.
	/// </summary>
	public override void PlayAnimation (string userId, int animationId, int characterId)
	{
		IDictionary userData = new Dictionary<string, object> ();
		userData ["user_id"] = mCharacterManager.mFocusUserId;
		userData ["character_id"] = characterId;
		userData ["is_history"] = false;
		userData ["isPlayLoop"] = false;

		List<IDictionary<string, string>> cursor = FrameworkManager.Instance.mResourceManager.Query (string.Format (
             "SELECT animations.* , animation_icon.type FROM animation_icon, animations WHERE animation_icon.id = animations.id and animation_icon.id = '{0}' and animations.character_id = '{1}'",
             animationId,
             characterId
		)
		);

		if (cursor.Count > 0)
		{
			OnAnimationDataFound (cursor, userData, false);
		}
	}

	public override void PlayHistoryAnimation (string userId, int animationId, int characterId)
	{
	}

	/// <summary>
	/// Records the animation id on the character before any checks. A history request is skipped
	/// for a character whose IsLeft is set.
	/// </summary>
	void OnAnimationDataFound (List<IDictionary<string, string>> data, object userData, bool bPlayLoop)
	{
		if (data.Count <= 0)
		{
			Debug.LogWarning ("[ Unity ] Animation data not found");
			return;
		}

		IDictionary userInfo = (IDictionary)userData;
		string userId = (string)userInfo ["user_id"];
		bool bTargetUser = userId.Equals ("2");
		int npcCharacterId = (int)userInfo ["character_id"];
		int animationId = int.Parse (data [0] ["id"]);
		Character character = mCharacterManager.mUsers.ContainsKey (userId) ? mCharacterManager.mUsers [userId].mFocusCharacter : null;
		if (character != null)
		{
			character.mLastAnimationId = animationId;
		}

		bool bIsHistory = (bool)userInfo ["is_history"];
		if (bIsHistory)
		{
			if (character != null && character.IsLeft)
			{
				Log.E ("not play animation!!!");
				return;
			}
		}

		// When the loaded character has a different id, a replacement is created and this method
		// re-runs with the same arguments from the animation callback. With no character at all,
		// user "2" is created with its native character id, and the method re-runs once
		// FindCharacter finds it. Either way the current call returns.
		if (character != null)
		{
			if (character.CharacterId != npcCharacterId)
			{
				mCharacterManager.AddCharacter (bTargetUser, userId, npcCharacterId, null, () =>
				{
					OnAnimationDataFound (data, userData, bPlayLoop);
				}, false);
				return;
			}
		} else {
			AddCharacter (true, "2", XcodeToUnity.OnGetCharacterId ("2"), () =>
			{
				return;
			},
			() =>
			{
				Character chara = FrameworkManager.Instance.mCharacterManager.FindCharacter ("2");
				if (chara != null)
				{
					OnAnimationDataFound (data, userData, bPlayLoop);
				}
			}, false);
			return;
		}

		if (bPlayLoop)
		{
			character.PlayLoopAnimation (animationId, null, true);
		} else {
			character.PlayAnimation (animationId, null, true);
		}

		// DAEMON and INTERACTION animations move the user back to origin position and rotation.
		if (character.getAnimationType () == (int)AnimationType.DAEMON || character.getAnimationType () == (int)AnimationType.INTERACTION)
		{
			FrameworkManager.Instance.mCharacterManager.mUsers [character.UserId].SetPos (Vector3.zero);
			FrameworkManager.Instance.mCharacterManager.mUsers [character.UserId].SetRotation (Vector3.zero);
		}

		// Outside reply mode, the user is saved to StateData.
		if (!FrameworkManager.Instance.mVideoFramework.mIsReply)
		{
			ResourceManager resmgr = FrameworkManager.Instance.mResourceManager;
			resmgr.mStateData.UpdateUser (mCharacterManager.mUsers [userId]);
			resmgr.mStateData.Save ();
		}
	}

	/// <summary>
	/// Reports two ids to the native side, using the present user's first idle id for a missing
	/// side. At least one user must exist and have a non-empty Idles list.
	/// </summary>
	public void UpdateSetAnimation ()
	{
		if (!mCharacterManager.mUsers.ContainsKey ("1"))
		{
			XcodeToUnity.OnSetAnimation (mCharacterManager.mUsers ["2"].mFocusCharacter.mSpecialAnimations.Idles [0], mCharacterManager.mUsers ["2"].mFocusCharacter.mLastAnimationId);
		} else if (!mCharacterManager.mUsers.ContainsKey ("2")) {
			XcodeToUnity.OnSetAnimation (mCharacterManager.mUsers ["1"].mFocusCharacter.mLastAnimationId, mCharacterManager.mUsers ["1"].mFocusCharacter.mSpecialAnimations.Idles [0]);
		} else {
			XcodeToUnity.OnSetAnimation (mCharacterManager.mUsers ["1"].mFocusCharacter.mLastAnimationId, mCharacterManager.mUsers ["2"].mFocusCharacter.mLastAnimationId);
		}
	}

	/// <summary>
	/// Uses a plain query without the icon type column, and marks the request as looping so
	/// OnAnimationDataFound calls PlayLoopAnimation.
	/// </summary>
	public override void PlayLoopAnimation (string userId, int animationId, int characterId)
	{
		IDictionary userData = new Dictionary<string, object> ();
		userData ["user_id"] = userId;
		userData ["character_id"] = characterId;
		userData ["is_history"] = false;
		userData ["isPlayLoop"] = true;
		List<IDictionary<string, string>> cursor = FrameworkManager.Instance.mResourceManager.Query (string.Format ("SELECT * from animations where id = {0} and character_id = {1}", animationId, characterId));
		if (cursor.Count > 0)
		{
			OnAnimationDataFound (cursor, userData, true);
		}
	}

	public override void AddCharacter (bool isLocalUser, string userId, int characterId, Character.CharacterCreatedCallback onCreatedCallback, Character.CharacterCreatedCallback animationCallback, bool quickEnter)
	{
		base.AddCharacter (isLocalUser, userId, characterId, onCreatedCallback, animationCallback, quickEnter);
	}

	public override void AddBubble (string userId, int bubbleId, string textPath, string helfPath)
	{
	}
}
