/*
 * Drives the two-character video state. Entering starts an init coroutine that creates users "1"
 * and "2" if there are none, and waits until both characters and their animation players are
 * ready. It then restores animations, playback times, textures and the UI mode from the shared
 * StateData and notifies the native side through XcodeToUnity. PlayAnimation looks up an animation
 * row by id and character and passes it to OnAnimationDataFound. That method plays it either as a
 * paired passive action across both users or as a single animation after returning busy characters
 * to idle. OnExit stops the init coroutine, then either idles both characters or stores their
 * playback times, depending on whether the state machine's current state is SINGLE_VIDEO.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Galtavel;

public class StateOfMultiVideo : State
{
	/// <summary>
	/// Set when an action animation must wait until both the local and friend characters exist;
	/// getWait reports it.
	/// </summary>
	public bool isWait = false;
	private CharacterManager mCharacterManager = null;
	/// <summary>
	/// Holds the user id last handled by OnAnimationDataFound; starts as "2".
	/// </summary>
	public string mLastPlayAnimationUserId = "2";

	/// <summary>
	/// Taken from the resource manager's StateData on the first init run, and the same object is
	/// saved back after each change.
	/// </summary>
	public StateData mStateInfo = null;
	/// <summary>
	/// Playback times captured in OnExit and used as begin frames on the next init; only values
	/// above zero are applied, and each is set to -1 after use so it applies once.
	/// </summary>
	public float mLeftTime = 0;
	public float mRightTime = 0;
	public bool mIsAction = false;
	/// <summary>
	/// Handle to the running init coroutine, so that re-entering or exiting can stop it before
	/// another one starts.
	/// </summary>
	private Coroutine mInitCoroutine = null;

	public StateOfMultiVideo ()
		: base (StateMachine.StateName.MULTI_VIDEO)
	{
	}

	/// <summary>
	/// Must run through StartCoroutine because it yields across frames. It has three paths: a fast
	/// first-time init that plays user "2"'s ActingStart animation, a path that only invokes
	/// mFinsihCallBack and waits for the animation players, and a full restore from StateData.
	/// </summary>
	IEnumerator OnWaitForMultiVideoInit ()
	{
		Log.E ("OnWaitForMultiVideoInit");
		if (mStateInfo == null)
		{
			mStateInfo = FrameworkManager.Instance.mResourceManager.mStateData;
		}

		TextProperty tp = FrameworkManager.Instance.mVideoFramework.mTextProperty;
		// Text is positioned only when isTextVisible is already set at this point; OnEnter updates
		// that flag after this first step runs.
		if (tp.isTextVisible)
		{
			Log.E ("text pos = " + FrameworkManager.Instance.mResourceManager.mStateData.mTextPos);
			tp.SetTexture ();
			tp.SetPos (FrameworkManager.Instance.mResourceManager.mStateData.mTextPos);
		}

		yield return new WaitForEndOfFrame ();
		// With no users, both are created with character id 11: "2" as the local user and "1" as
		// the other.
		if (mCharacterManager.mUsers.Count == 0)
		{
			AddCharacter (true, "2", 11, null, null, false);
			AddCharacter (false, "1", 11, null, null, false);
		}

		// Polls every frame until both users exist and their focus characters report ready; the
		// direct indexing of "1" and "2" below depends on this.
		while (!mCharacterManager.mUsers.ContainsKey ("1") ||
		       !mCharacterManager.mUsers.ContainsKey ("2") ||
		       !mCharacterManager.mUsers ["1"].mFocusCharacter.isReady () ||
		       !mCharacterManager.mUsers ["2"].mFocusCharacter.isReady ())
		{
			yield return new WaitForEndOfFrame ();
		}
		yield return new WaitForEndOfFrame ();

		User leftuser = mCharacterManager.mUsers ["1"];
		leftuser.Show (true);
		leftuser.SetPos (Vector3.zero);
		leftuser.SetRotation (Vector3.zero);
		User rightuser = mCharacterManager.mUsers ["2"];
		rightuser.Show (true);
		rightuser.SetPos (Vector3.zero);
		rightuser.SetRotation (Vector3.zero);
		// Read before the branches below, because SetIdleId can overwrite the StateData ids for
		// DAEMON or INTERACTION characters.
		int leftAnimationId = mStateInfo.mLeftCharacterAnimationId;
		int rightAnimationId = mStateInfo.mRightCharacterAnimationId;
		if (mStateInfo.isFastTimeInit)
		{
			PlayAnimation ("2", mCharacterManager.mUsers ["2"].mFocusCharacter.mSpecialAnimations.ActingStart, mCharacterManager.mUsers ["2"].mFocusCharacter.CharacterId);
			// A short delay after starting ActingStart, then UI mode 2 and the ready signal;
			// StateData is marked initialised so later entries take the other path.
			yield return new WaitForSeconds (0.2f);
			XcodeToUnity.OnSetUIMode (2);
			XcodeToUnity.OnUnity3dReady ();
			mStateInfo.isFastTimeInit = false;
			mStateInfo.isInit = true;
			mStateInfo.Save ();
		}
		else
		{
			yield return new WaitForEndOfFrame ();
			if (mFinsihCallBack != null)
			{
				mFinsihCallBack ();

				while (!leftuser.mFocusCharacter.mAnimatinPlayer.isReady ||
					!rightuser.mFocusCharacter.mAnimatinPlayer.isReady)
				{
					yield return new WaitForEndOfFrame ();
				}
				yield return new WaitForEndOfFrame ();
			} else {
				// A pending paired action is replayed through the video framework for whichever
				// user last started it. For example, a last user of "1" uses
				// mLeftCharacterAnimationId and any other id uses the right one.
				if (mStateInfo.isAction)
				{
					int animId = mStateInfo.mLastPlayAnimationUserId.Equals("1") ? mStateInfo.mLeftCharacterAnimationId : mStateInfo.mRightCharacterAnimationId;
					FrameworkManager.Instance.mVideoFramework.SetAnimation (mStateInfo.mLastPlayAnimationUserId, animId, 11);
				}
				else
				{
					// Characters in DAEMON or INTERACTION animations fall back to their idle id,
					// and that id is written back to StateData; other characters get the saved id
					// captured above.
					if (leftuser.mFocusCharacter.getAnimationType () == (int)AnimationType.DAEMON || leftuser.mFocusCharacter.getAnimationType () == (int)AnimationType.INTERACTION)
					{
						Log.E ("1 user type = " + leftuser.mFocusCharacter.getAnimationType ());
						leftuser.mFocusCharacter.SetIdleId ();
						mStateInfo.mLeftCharacterAnimationId = leftuser.mFocusCharacter.mLastAnimationId;
					}
					else
					{
						leftuser.mFocusCharacter.mLastAnimationId = leftAnimationId;
					}
					if (rightuser.mFocusCharacter.getAnimationType () == (int)AnimationType.DAEMON || rightuser.mFocusCharacter.getAnimationType () == (int)AnimationType.INTERACTION)
					{
						Log.E ("2 user type = " + rightuser.mFocusCharacter.getAnimationType ());
						rightuser.mFocusCharacter.SetIdleId ();
						mStateInfo.mRightCharacterAnimationId = rightuser.mFocusCharacter.mLastAnimationId;
					}
					else
					{
						rightuser.mFocusCharacter.mLastAnimationId = rightAnimationId;
					}

					Log.E ("1:" + leftuser.mFocusCharacter.mLastAnimationId + " 2:" + rightuser.mFocusCharacter.mLastAnimationId);
					// The order depends on the last player: when "1" played last, "2" starts
					// first; otherwise "1" starts first.
					if (mStateInfo.mLastPlayAnimationUserId.Equals ("1"))
					{
						rightuser.mFocusCharacter.PlayLastAnimation ();
						leftuser.mFocusCharacter.PlayLastAnimation ();
					}
					else
					{
						leftuser.mFocusCharacter.PlayLastAnimation ();
						rightuser.mFocusCharacter.PlayLastAnimation ();
					}
				}
				// Outside reply mode, the focus user and this state are recorded in StateData.
				if (!FrameworkManager.Instance.mVideoFramework.mIsReply)
				{
					mStateInfo.mDefaultFocusUserId = mCharacterManager.mFocusUserId;
					mStateInfo.UpdateState ((int)STATE_NAME);
				}
				// The UI mode defaults to 2 and becomes 1 as soon as any user's first animation
				// data row has type "1"; every user must have at least one row in mAnimationDatas.
				int uiMode = 2;
				foreach (User user in mCharacterManager.mUsers.Values)
				{
					if (user.mFocusCharacter.mAnimationDatas [0].ContainsKey ("type") && user.mFocusCharacter.mAnimationDatas [0] ["type"].ToString ().Equals ("1"))
					{
						uiMode = 1;
						break;
					}
				}

				// The default scene is loaded only after both animation players report ready.
				while (!leftuser.mFocusCharacter.mAnimatinPlayer.isReady ||
				       !rightuser.mFocusCharacter.mAnimatinPlayer.isReady)
				{
					yield return new WaitForEndOfFrame ();
				}
				yield return new WaitForEndOfFrame ();

				FrameworkManager.Instance.mVideoFramework.LoadDefaultScene ();
				yield return new WaitForEndOfFrame ();
				// Seeks each character to a time stored by the previous OnExit, then marks it used
				// with -1.
				if (mLeftTime > 0)
				{
					AnimationControl.setBeginFrame (leftuser.mFocusCharacter, mLeftTime);
					mLeftTime = -1;
				}
				if (mRightTime > 0)
				{
					AnimationControl.setBeginFrame (rightuser.mFocusCharacter, mRightTime);
					mRightTime = -1;
				}
				Log.E ("reset character texture!!!!");
				leftuser.mFocusCharacter.ResetFaceTexture ();
				leftuser.mFocusCharacter.ResumeItems ();
				rightuser.mFocusCharacter.ResetFaceTexture ();
				rightuser.mFocusCharacter.ResumeItems ();
				FrameworkManager.Instance.mResourceManager.mStateData.Save ();
				Log.E ("reset character texture!!!! end");
				XcodeToUnity.OnSetUIMode (uiMode);
				// OnUnity3dReady is sent only on the first completed init.
				if (!mStateInfo.isInit)
				{
					XcodeToUnity.OnUnity3dReady ();
					mStateInfo.isInit = true;
					mStateInfo.isFastTimeInit = false;
				}
				mStateInfo.Save ();
				XcodeToUnity.OnFocusUser (mStateInfo.mDefaultFocusUserId);
            }
		}
		Log.E ("OnWaitForMultiVideoInit end");
		// Frees assets released by the character and scene changes above.
		Resources.UnloadUnusedAssets ();
	}

	/// <summary>
	/// Caches the character manager and restarts the init coroutine. StartCoroutine runs the
	/// coroutine synchronously up to its first yield, so its text check runs before the caption is
	/// hidden and before isTextVisible is copied from mIsVisible below.
	/// </summary>
	public override void OnEnter ()
	{
		Log.E ("onEnter : MULTI_VIDEO");
		isWait = false;
		FrameworkManager.Instance.mVideoFramework.mPreState = STATE_NAME;
		mCharacterManager = FrameworkManager.Instance.mCharacterManager;


		if (mInitCoroutine != null)
		{
			FrameworkManager.Instance.StopCoroutine (mInitCoroutine);
		}
		mInitCoroutine = FrameworkManager.Instance.StartCoroutine (OnWaitForMultiVideoInit ());	
		FrameworkManager.Instance.mVideoFramework.mTextProperty.ShowCaption(false);
		FrameworkManager.Instance.mVideoFramework.mTextProperty.isTextVisible = FrameworkManager.Instance.mVideoFramework.mTextProperty.mIsVisible;

	}

	/// <summary>
	/// When there are no users, this only unloads assets. Otherwise users "1" and "2" are indexed
	/// directly for times and equipped items, so both must exist.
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
			// When the current state is SINGLE_VIDEO and a paired action is running, both
			// characters drop to idle and the action flag is cleared. Any other state keeps the
			// current playback times for the next init.
			if (FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME == StateMachine.StateName.SINGLE_VIDEO)
			{
				if (mStateInfo.isAction)
				{
					if (mCharacterManager.mUsers.ContainsKey ("1"))
					{
						mCharacterManager.mUsers ["1"].mFocusCharacter.SetIdleId ();
						mCharacterManager.mUsers ["1"].mFocusCharacter.mAnimatinPlayer.mCurrentData = null;
						mCharacterManager.mUsers ["1"].mFocusCharacter.PlayIdleAnimations ();
					}
					if (mCharacterManager.mUsers.ContainsKey ("2"))
					{
						mCharacterManager.mUsers ["2"].mFocusCharacter.SetIdleId ();
						mCharacterManager.mUsers ["2"].mFocusCharacter.mAnimatinPlayer.mCurrentData = null;
						mCharacterManager.mUsers ["2"].mFocusCharacter.PlayIdleAnimations ();
					}
					mStateInfo.isAction = false;
				}
			} else {
				mRightTime = AnimationControl.getAnimationTime (mCharacterManager.mUsers ["1"].mFocusCharacter, mCharacterManager.mUsers ["1"].mFocusCharacter.AnimationName);
				mLeftTime = AnimationControl.getAnimationTime (mCharacterManager.mUsers ["2"].mFocusCharacter, mCharacterManager.mUsers ["2"].mFocusCharacter.AnimationName);
				// During an action, both stored times take the value read from user "1".
				if (mStateInfo.isAction)
				{
					mLeftTime = mRightTime;
				}
			}
			// Equipped items of both users are handed to the video framework.
			FrameworkManager.Instance.mVideoFramework.mLeftEquiptItems = mCharacterManager.mUsers ["1"].mFocusCharacter.Avatar.GetEquipItem ();
			FrameworkManager.Instance.mVideoFramework.mRightEquiptItems = mCharacterManager.mUsers ["2"].mFocusCharacter.Avatar.GetEquipItem ();
		}
		Resources.UnloadUnusedAssets ();
	}

	/// <summary>
	/// Records userId as StateData's last player, queries the animation row joined with its icon
	/// type, and hands it to OnAnimationDataFound. An action animation requested while either
	/// character object is missing sets isWait and retries through OnWaitCharacterOk instead.
	/// </summary>
	public override void PlayAnimation (string userId, int animationId, int characterId)
	{
		IDictionary userData = new Dictionary<string, object> ();
		userData ["user_id"] = userId;
		userData ["character_id"] = characterId;
		userData ["is_history"] = false;
		userData ["isPlayLoop"] = false;

		FrameworkManager.Instance.mResourceManager.mStateData.mLastPlayAnimationUserId= userId;
		List<IDictionary<string, string>> cursor = FrameworkManager.Instance.mResourceManager.Query (string.Format (
		                                                                               "SELECT animations.* , animation_icon.type FROM animation_icon, animations WHERE animation_icon.id = animations.id and animation_icon.id = '{0}' and animations.character_id = '{1}'",
		                                                                               animationId,
		                                                                               characterId
		                                                                               )
		);

		if (cursor.Count > 0)
		{
			// Animations whose name contains "action" need both characters. Any other name clears
			// isWait.
			if (cursor[0]["animation_name"].Contains("action"))
			{

					if (mCharacterManager.CharacterOfFriend == null || mCharacterManager.CharacterOfLocalUser == null)
					{
						isWait = true;
						FrameworkManager.Instance.StartCoroutine (OnWaitCharacterOk (false, userId, animationId, characterId));
						return;
					}
					

			} else {
				isWait = false;
			}
		}

		// Also runs when the query returned no rows; OnAnimationDataFound then only logs a
		// warning.
		OnAnimationDataFound (cursor, userData, false);
	}

	/// <summary>
	/// User "1" maps to the local user's character and any other id to the friend's; a missing
	/// character is skipped.
	/// </summary>
	void StopCharacter (string userId)
	{
		Character character;
		if (userId.Equals ("1"))
		{
			character = mCharacterManager.CharacterOfLocalUser;
		} else {
			character = mCharacterManager.CharacterOfFriend;
		}
		if (character != null)
		{
			character.Stop ();
		}
	}

	/// <summary>
	/// Uses only the first row. A non-empty passive_animation makes a paired action; otherwise a
	/// single animation plays for userId.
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
		mLastPlayAnimationUserId = userId;
		bool bTargetUser = userId.Equals ("2");
		int animationId = int.Parse (data [0] ["id"]);
		string passiveAnimation = data [0] ["passive_animation"];
		Character cl = mCharacterManager.mUsers ["1"].mFocusCharacter;
		Character cr = mCharacterManager.mUsers ["2"].mFocusCharacter;
		// The other user plays the passive part with a shared random seed from 0 to 999, the
		// requesting user plays the row's data, and both characters record the same last animation
		// id.
		if (passiveAnimation.Length > 0)
		{
			mStateInfo.isAction = true;
			mCharacterManager.mSeed = UnityEngine.Random.Range (0, 1000);
			Log.M ("PlayPassiveAnimation:" + userId + ":" + bTargetUser);
			// bTargetUser (userId "2") sends the passive part to "1"; any other id sends it to
			// "2".
			mCharacterManager.mUsers [bTargetUser ? "1" : "2"].mFocusCharacter.PlayPassiveAnimation (passiveAnimation, mCharacterManager.mSeed, true);
			mCharacterManager.mUsers [userId].mFocusCharacter.mAnimationDatas = data;
			mCharacterManager.mUsers [userId].mFocusCharacter.OnAnimationDataFound (data, true);

			cl.mLastAnimationId = animationId;
			cr.mLastAnimationId = animationId;
		} else {
			Log.E ("1:" + cl.getAnimationType () + " 2:" + cr.getAnimationType ());
			// A character still in an action or in a DAEMON or INTERACTION animation has its
			// current data cleared and returns to idle before the new animation plays.
			if (cl.isInAction ||
				 cl.getAnimationType () == (int)AnimationType.DAEMON ||
				 cl.getAnimationType () == (int)AnimationType.INTERACTION)
			{
				cl.mAnimatinPlayer.mCurrentData = null;
				cl.PlayIdleAnimations ();
			}
			if (cr.isInAction ||
				 cr.getAnimationType () == (int)AnimationType.DAEMON ||
				 cr.getAnimationType () == (int)AnimationType.INTERACTION)
			{
				cr.mAnimatinPlayer.mCurrentData = null;
				cr.PlayIdleAnimations ();
			}

			mStateInfo.isAction = false;
			mCharacterManager.mUsers [userId].mFocusCharacter.PlayAnimation (animationId, null, true);
			mCharacterManager.mUsers [userId].mFocusCharacter.mLastAnimationId = animationId;

			Log.E ("set to idle:" + userId + " last animationId = " + animationId);

			// Rows without a type get "0", so the type lookup below has a key to read.
			if (!data [0].ContainsKey ("type"))
			{
				data [0].Add ("type", "0");
			}
			// Types "1" and "3" hide every user except the focus user; any other type shows all
			// users.
			if (data [0] ["type"].ToString ().Equals ("1") || data [0] ["type"].ToString ().Equals ("3"))
			{
				foreach (User user in mCharacterManager.mUsers.Values)
				{
					if (!user.userId.Equals (mCharacterManager.mFocusUserId))
					{
						user.Show (false);
					}
				}
			} else {
				foreach (User user in mCharacterManager.mUsers.Values)
				{
					user.Show (true);
				}
			}
		}
		// Both animation types are refreshed, every user is saved to StateData, and the native
		// side receives both last animation ids.
		cl.UpdateAnimationType ();
		cr.UpdateAnimationType ();
		ResourceManager resMgr = FrameworkManager.Instance.mResourceManager;
		foreach (User user in mCharacterManager.mUsers.Values)
		{
			resMgr.mStateData.UpdateUser (user);
		}
		resMgr.mStateData.Save ();
		XcodeToUnity.OnSetAnimation (cl.mLastAnimationId, cr.mLastAnimationId);
	}

	/// <summary>
	/// Waits one frame, then repeats the request. If a character is still missing, PlayAnimation
	/// starts another wait, so the retry repeats each frame until both exist. Both characters are
	/// shown once both exist.
	/// </summary>
	IEnumerator OnWaitCharacterOk (bool bPlayLoop, string userId, int animationId, int characterId)
	{
		yield return false;
		if (bPlayLoop)
		{
			PlayLoopAnimation (userId, animationId, characterId);
		} else {
			PlayAnimation (userId, animationId, characterId);
		}
		if (mCharacterManager.CharacterOfLocalUser != null && mCharacterManager.CharacterOfFriend != null)
		{
			mCharacterManager.CharacterOfLocalUser.Show (true);
			mCharacterManager.CharacterOfFriend.Show (true);
		}
	}

	public override bool getWait ()
	{
		return isWait;
	}

	public override void AddBubble (string userId, int bubbleId, string textPath, string helfPath)
	{
	}

	/// <summary>
	/// Before delegating to the base, the character on the other side is put back into looping idle
	/// if it is in an action: the friend's character when adding the local user, otherwise the
	/// local user's.
	/// </summary>
	public override void AddCharacter (bool isLocalUser, string userId, int characterId, Character.CharacterCreatedCallback onCreatedCallback, Character.CharacterCreatedCallback animationCallback, bool quickEnter)
	{
		if (isLocalUser)
		{
			if (mCharacterManager.CharacterOfFriend != null && mCharacterManager.CharacterOfFriend.isInAction)
			{
				mCharacterManager.CharacterOfFriend.PlayIdleLoopAnimation ();
			}
		}
		else
		{
			if (mCharacterManager.CharacterOfLocalUser != null && mCharacterManager.CharacterOfLocalUser.isInAction)
			{
				mCharacterManager.CharacterOfLocalUser.PlayIdleLoopAnimation ();
			}
		}
		base.AddCharacter (isLocalUser, userId, characterId, onCreatedCallback, animationCallback, quickEnter);
	}
}
