/*
 * Manages a sticker made of one character, or of two mirrored characters grouped under a shared
 * pivot object, and saves or restores it as a key/value map. Creation is spread over frames: the
 * constructors and FromJson queue AddCharacterInfo entries and register OnUpdate with
 * FrameworkManager. OnUpdate creates one queued Character per call. It then waits until the
 * characters report ready and applies the saved frame, flip and transform from mInitData.
 * OnCreateCharacter does the first placement and calls mFinishCallBack. The pos/rot/scale
 * properties call delegates that initDelegate picks for single or multi mode, and OnWriteFramePos
 * and updateByFrame record and replay those values per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Sticker
{

		/// <summary>
		/// Signature of mFinishCallBack; OnCreateCharacter invokes it with this sticker once the
		/// characters are placed.
		/// </summary>
		public delegate void OnCreateFinish (Sticker sticker);

		/// <summary>
		/// Characters still to be created. OnUpdate dequeues one entry per call, so a two-character
		/// sticker takes two update calls to start both.
		/// </summary>
		private Queue<Character.AddCharacterInfo> addCharacterQueue;

		/// <summary>
		/// Characters keyed by position. RIGHT is the single character or the focus of a pair, and
		/// LEFT exists only for multi stickers. Most methods index RIGHT directly and throw
		/// KeyNotFoundException when it is absent.
		/// </summary>
		public Dictionary<Character.Position,Character> characters = new Dictionary<Character.Position,Character> ();

		/// <summary>
		/// Seconds per frame (30 frames per second), used by updateByFrame to turn a frame number
		/// into a video play position.
		/// </summary>
		private const float step = 1 / 30f;

		/// <summary>
		/// Setter and getter delegates behind the pos, rot, scale and normalScale properties.
		/// initDelegate assigns them, and they stay null until it runs.
		/// </summary>
		public OnSetVector3f setPos;
		public OnSetVector3f setRot;
		public OnSetVector3f setScale;
		public OnGetVector3f getPos;
		public OnGetVector3f getRot;
		public OnGetVector3f getScale;
		public OnSetVector3f setRecoverScale;
		
		/// <summary>
		/// Character that single-mode delegates, flip, ToJson and video seeking act on. OnUpdate
		/// sets it to RIGHT when RIGHT is created.
		/// </summary>
		public Character focusCharacter;
		public bool isMultiCharacter;
		public int animationCategory;
		/// <summary>
		/// Parent created in OnCreateCharacter for multi stickers. In VR it holds an extra child
		/// node named "position", and the characters sit under that node.
		/// </summary>
		public GameObject multiPlayerPivot;

		public bool isNeedInit;
		
		public delegate Vector3 OnGetVector3f();
		public delegate void OnSetVector3f(Vector3 vector3);

		public bool mFlip = false;

		public string stickerId{ get; set;}

		/// <summary>
		/// Reads through focusCharacter, so it needs a created character.
		/// </summary>
		public string animationId { get { return focusCharacter.mAnimationId; } }

		/// <summary>
		/// Saved sticker-level data (frame, flip, pos, scal, rot, multiname, mscale) kept by
		/// FromJson. It is applied once after creation and then set to null.
		/// </summary>
		public IDictionary<string,object> mInitData;
		/// <summary>
		/// Per-character saved data keyed by Position name. OnCreateCharacter hands each entry to
		/// Character.SetInit and then clears the field so it is applied only once.
		/// </summary>
		public IDictionary<string,IDictionary<string,object>> mCharacterDatas;

		public OnCreateFinish mFinishCallBack;

		/// <summary>
		/// Start frame passed to AnimationControl.setBeginFrame or to the video play position. It
		/// is read from mInitData["frame"] when restoring.
		/// </summary>
		public float mFrame = 0;

		/// <summary>
		/// Recorded transforms per video frame. Each list holds nine floats: position xyz, rotation
		/// xyz, then scale xyz.
		/// </summary>
		public Dictionary<int,List<float>> mFrameAddress = new Dictionary<int, List<float>> ();

		/// <summary>
		/// Restores a sticker from saved data. With no characters yet, both in-place branches of
		/// FromJson fail, so this always takes the rebuild path, which queues the characters and
		/// starts OnUpdate.
		/// </summary>
		public Sticker (IDictionary<string,object> data)
		{
				addCharacterQueue = new Queue<Character.AddCharacterInfo> ();
				isNeedInit = true;
				this.FromJson (data);
				initDelegate ();
		}

		/// <summary>
		/// Creates a new sticker from scratch. It queues RIGHT and, for a multi sticker, LEFT with
		/// the final flag set to true. It then starts OnUpdate polling, which creates the
		/// characters on later updates.
		/// </summary>
		public Sticker (string stickerId, string animationId, string animationPKGId, int animationType, bool isMulit, bool needFace, bool needAvatar, OnCreateFinish callback)
		{
				addCharacterQueue = new Queue<Character.AddCharacterInfo> ();
				this.animationCategory = animationType;
				this.isMultiCharacter = isMulit;
				initDelegate ();
				this.stickerId = stickerId;
				this.mFinishCallBack = callback;
				Character.AddCharacterInfo infoRight = new Character.AddCharacterInfo (Character.Position.RIGHT, animationId, animationPKGId, animationCategory, 0f, stickerId, needFace, needAvatar, false);
				addCharacterQueue.Enqueue (infoRight);
				if (isMulit) {
						Character.AddCharacterInfo infoLeft = new Character.AddCharacterInfo (Character.Position.LEFT, animationId, animationPKGId, animationCategory, 0f, stickerId, needFace, needAvatar, true);
						addCharacterQueue.Enqueue (infoLeft);
				}

				// Any existing OnUpdate registration is removed before it is added again. FromJson
				// repeats the same pair when it restarts polling.
				FrameworkManager.Instance.UnRegisterUpdate (OnUpdate);
				FrameworkManager.Instance.RegisterUpdate (OnUpdate);

		}

		/// <summary>
		/// Position, rotation and scale go through the mode delegates. In single mode they target
		/// the focus character, and in multi mode the pivot.
		/// </summary>
		public Vector3 pos {
				get {
						return getPos ();
				}
				set {
						setPos (value);
				}
		}

		public Vector3 rot {
				get {
						return getRot ();
				}
				set {
						setRot (value);
				}
		}

		public Vector3 scale {
				get {
						return getScale ();
				}
				set {
						setScale (value);
				}
		}

		/// <summary>
		/// Write-only. Single mode sends only the x component to setScaleRatio with the second flag
		/// set to false. Multi mode shares the regular multi scale setter.
		/// </summary>
		public Vector3 normalScale{
			set {
				setRecoverScale(value);
			}
		}

		/// <summary>
		/// Creation callback passed to every Character. For a pair it runs the layout only once
		/// both entries exist, so the call after the first character does nothing. A failed
		/// creation returns before any placement or finish callback.
		/// </summary>
		public void OnCreateCharacter (bool isSuccess)
		{
				if (!isSuccess) {
						return;
				}
				if (isMultiCharacter && characters.Count == 2) {
						multiPlayerPivot = new GameObject ();
						multiPlayerPivot.AddComponent<TouchBehaviour> ();

						Character c1 = characters [Character.Position.LEFT];
						Character c2 = characters [Character.Position.RIGHT];

						// When mInitData is present, the pivot is rebuilt from the saved
						// scal/rot/pos/multiname values. Otherwise it gets a default placement.
						if(mInitData != null){
							// In VR the characters hang under a child node pushed out along z by
							// mChaeckDistance with a fixed tilt. The saved values go on the pivot,
							// and the optional "mscale" goes on that child.
							if(FrameworkManager.Instance.mVideoFramework.mIsVr){
								multiPlayerPivot.transform.localScale = Vector3.one;
								//vr mode fix rotation
								GameObject positionNode = new GameObject();
								positionNode.name = "position";
								positionNode.transform.localPosition = new Vector3(0,0,ErrorHandle.mChaeckDistance);

								positionNode.transform.parent = multiPlayerPivot.transform;
								positionNode.transform.localEulerAngles = new Vector3(12.12147f,0,0);
								multiPlayerPivot.transform.localScale =  Utility.ParserToVector3(mInitData["scal"].ToString());
								multiPlayerPivot.transform.localEulerAngles = Utility.ParserToVector3(mInitData["rot"].ToString());
								multiPlayerPivot.transform.localPosition = Utility.ParserToVector3(mInitData["pos"].ToString());
								multiPlayerPivot.name = mInitData["multiname"].ToString();
	
								c1.mGameObject.transform.parent = positionNode.transform;
								c2.mGameObject.transform.parent = positionNode.transform;

								if(mInitData.ContainsKey("mscale")){
									positionNode.transform.localScale = Utility.ParserToVector3(mInitData["mscale"].ToString());
								}
							}else{
								multiPlayerPivot.transform.localScale =  Utility.ParserToVector3(mInitData["scal"].ToString());
								multiPlayerPivot.transform.localEulerAngles = Utility.ParserToVector3(mInitData["rot"].ToString());
								multiPlayerPivot.transform.localPosition = Utility.ParserToVector3(mInitData["pos"].ToString());
								multiPlayerPivot.name = mInitData["multiname"].ToString();
								
								c1.mGameObject.transform.parent = multiPlayerPivot.transform;
								c2.mGameObject.transform.parent = multiPlayerPivot.transform;
							}	
						}else{
							// Places a new VR pair in front of the editor camera. The pivot takes
							// the camera's negated pitch and its yaw turned by 180, the child node
							// takes mVrFixRot and a uniform mVRScaleNormalRatio, and both
							// characters are parented to the child.
							if(FrameworkManager.Instance.mVideoFramework.mIsVr){
								StateOfVrEditor stateEditor = (StateOfVrEditor)FrameworkManager.Instance.mStateMachine.getState (StateMachine.StateName.VR_EDITOR_MODE);
								Log.E("main camera = "+Camera.main.name);
								multiPlayerPivot.transform.localScale = Vector3.one;

								//vr mode fix the rotation;
								GameObject positionNode = new GameObject();
								positionNode.name = "position";
								positionNode.transform.localPosition = new Vector3(0,0,ErrorHandle.mChaeckDistance);
								Vector3 mainEuler =  stateEditor.vrMainCamera.transform.eulerAngles;
								positionNode.transform.parent = multiPlayerPivot.transform;

								multiPlayerPivot.transform.localEulerAngles = new Vector3 (-mainEuler.x, mainEuler.y - 180,0 );
								positionNode.transform.localEulerAngles = ErrorHandle.mVrFixRot;
								// localEulerAngles.x comes back in 0..360, so this clamps pitch.
								// For example, a camera pitch of 300 gives -300, which reads back
								// as 60 and is clamped to 50. A camera pitch of 30 gives 330,
								// which is left unchanged.
								float checkRot = multiPlayerPivot.transform.localEulerAngles.x;
								if (checkRot > 50 && checkRot < 100) {
									checkRot = 50;
								} else if (checkRot < 300 && checkRot > 180) {
									checkRot = 300;
								}
								// end fix the rotation
								multiPlayerPivot.transform.localEulerAngles = new Vector3 (checkRot, multiPlayerPivot.transform.localEulerAngles.y, multiPlayerPivot.transform.localEulerAngles.z);
								multiPlayerPivot.transform.LookAt(Vector3.zero);
								
								
								multiPlayerPivot.transform.localScale = Vector3.one;
								positionNode.transform.localScale = new Vector3(ErrorHandle.mVRScaleNormalRatio,ErrorHandle.mVRScaleNormalRatio,ErrorHandle.mVRScaleNormalRatio);
								
								c1.mGameObject.transform.parent = positionNode.transform;
								c2.mGameObject.transform.parent = positionNode.transform;
								multiPlayerPivot.name = "MultiPlayerPivot_" + this.stickerId;
							}else{
								// Non-VR default: getIndex picks one slot in ErrorHandle's
								// parallel position and angle arrays, and that slot places the
								// pivot. The pivot's z comes from mDefaultMultiCenterPos.
								int nIndex = ErrorHandle.getIndex();
								multiPlayerPivot.transform.localScale = Vector3.one;
								multiPlayerPivot.transform.localPosition = new Vector3 (ErrorHandle.multiCharacterInitPosXArray[nIndex], ErrorHandle.multiCharacterInitPosYArray[nIndex], ErrorHandle.mDefaultMultiCenterPos.z);
								multiPlayerPivot.transform.localEulerAngles = new Vector3 (ErrorHandle.multiCharacterInitAngleXArray[nIndex], ErrorHandle.multiCharacterInitAngleYArray[nIndex], 0); 
								multiPlayerPivot.name = "MultiPlayerPivot_" + this.stickerId;
								c1.mGameObject.transform.parent = multiPlayerPivot.transform;
								c2.mGameObject.transform.parent = multiPlayerPivot.transform;
							}
						}

						// Both characters get the same default GameObject transform. Their
						// mGameObject transforms are zeroed, and the RIGHT one (c2) is mirrored
						// with x scale -1 so the pair faces each other.
						c1.GameObject.transform.localPosition = ErrorHandle.mDefaultMultiPos;

						c1.GameObject.transform.localEulerAngles = ErrorHandle.mDefaultMultiRot;
						c1.GameObject.transform.localScale = ErrorHandle.mLeftDefaultScale;
						c2.GameObject.transform.localPosition = ErrorHandle.mDefaultMultiPos;
						c2.GameObject.transform.localEulerAngles = ErrorHandle.mDefaultMultiRot;
						c2.GameObject.transform.localScale = ErrorHandle.mLeftDefaultScale;

						c1.mGameObject.transform.localScale = Vector3.one;
						c1.mGameObject.transform.localEulerAngles = Vector3.zero;
						c1.mGameObject.transform.localPosition = Vector3.zero;
				
						c2.mGameObject.transform.localScale = new Vector3 (-1, 1f, 1f);
						c2.mGameObject.transform.localEulerAngles = Vector3.zero;
						c2.mGameObject.transform.localPosition = Vector3.zero;

						// Saved per-character data overrides the defaults above. It is consumed
						// here, so a later call does not apply it again.
						if (mCharacterDatas != null) {
								c2.SetInit (mCharacterDatas [c2.mPosition.ToString ()]);
								c1.SetInit (mCharacterDatas [c1.mPosition.ToString ()]);
								mCharacterDatas = null;
						}

						focusCharacter = c2;

					
						// The finished VR pivot is moved under the editor's vrScene only after its
						// local values are set.
						if(FrameworkManager.Instance.mVideoFramework.mIsVr){
							StateOfVrEditor stateEditor = (StateOfVrEditor)FrameworkManager.Instance.mStateMachine.getState (StateMachine.StateName.VR_EDITOR_MODE);
							multiPlayerPivot.transform.parent = stateEditor.vrScene.transform;
						}

						if(mFinishCallBack != null){
							mFinishCallBack(this);
						}

				} else if (!isMultiCharacter) {

						// Single character: TouchBehaviour goes on mGameObject. Placement follows
						// the first match among saved character data, an "env"/"filter" object
						// name, an OTHER/VIDEO/IMAGE category, and otherwise a default slot.
						Character c = characters [Character.Position.RIGHT];
						c.mGameObject.AddComponent<TouchBehaviour> ();
						bool isChildInVR = true;
						if (mCharacterDatas != null) {
								c.SetInit (mCharacterDatas [c.mPosition.ToString ()]);
								mCharacterDatas = null;
						}else if(c.mGameObject.name.Contains("env") || c.mGameObject.name.Contains("filter")) {
							c.mGameObject.transform.localScale = Vector3.one;
							c.GameObject.transform.localScale = Vector3.one;
							c.GameObject.transform.localPosition = Vector3.zero;
							c.GameObject.transform.localEulerAngles = Vector3.zero;
							isChildInVR = false;
						}else if(this.animationCategory == (int)ANIMATION_TYPE.ANIM_OTHER || this.animationCategory.Equals((int)ANIMATION_TYPE.ANIM_VIDEO) || this.animationCategory.Equals((int)ANIMATION_TYPE.ANIM_IMAGE)){
							if(FrameworkManager.Instance.mVideoFramework.mIsVr){
								StateOfVrEditor stateEditor = (StateOfVrEditor)FrameworkManager.Instance.mStateMachine.getState (StateMachine.StateName.VR_EDITOR_MODE);
								Log.E("main camera = "+Camera.main.name);
								c.GameObject.transform.localPosition = new Vector3(0,0,ErrorHandle.mChaeckDistance);
								Vector3 mainEuler =  stateEditor.vrMainCamera.transform.eulerAngles;
								c.mGameObject.transform.localEulerAngles = new Vector3 (-mainEuler.x, mainEuler.y -180,0 );
								
								float checkRot = c.mGameObject.transform.localEulerAngles.x;
								if (checkRot > 50 && checkRot < 100) {
									checkRot = 50;
								} else if (checkRot < 300 && checkRot > 180) {
									checkRot = 300;
								}
								c.mGameObject.transform.localEulerAngles = new Vector3 (checkRot, c.mGameObject.transform.localEulerAngles.y, c.mGameObject.transform.localEulerAngles.z);
								c.GameObject.transform.localEulerAngles = ErrorHandle.mVrFixRot;
								c.GameObject.transform.localScale = Vector3.Scale(ErrorHandle.mRightDefaultScale, new Vector3(ErrorHandle.mVRScaleNormalRatio,ErrorHandle.mVRScaleNormalRatio,ErrorHandle.mVRScaleNormalRatio));
							}else{
								c.resetDefaultPosRotScale();
							}

						}else{
							// getIndex picks the default slot, which is used only in the non-VR
							// branch below.
							int nIndex = ErrorHandle.getIndex();
							Log.E("nIndex = "+nIndex);
							if(FrameworkManager.Instance.mVideoFramework.mIsVr){
								StateOfVrEditor stateEditor = (StateOfVrEditor)FrameworkManager.Instance.mStateMachine.getState (StateMachine.StateName.VR_EDITOR_MODE);
								Log.E("main camera = "+Camera.main.name);
								c.GameObject.transform.localPosition = new Vector3(0,0,ErrorHandle.mChaeckDistance);
								Vector3 mainEuler =  stateEditor.vrMainCamera.transform.eulerAngles;
								c.mGameObject.transform.localEulerAngles = new Vector3 (-mainEuler.x, mainEuler.y -180,0 );
								
								float checkRot = c.mGameObject.transform.localEulerAngles.x;
								if (checkRot > 50 && checkRot < 100) {
									checkRot = 50;
								} else if (checkRot < 300 && checkRot > 180) {
									checkRot = 300;
								}
								c.mGameObject.transform.localEulerAngles = new Vector3 (checkRot, c.mGameObject.transform.localEulerAngles.y, c.mGameObject.transform.localEulerAngles.z);

								c.GameObject.transform.localEulerAngles = ErrorHandle.mVrFixRot;
								c.GameObject.transform.localScale = Vector3.Scale(ErrorHandle.mRightDefaultScale, new Vector3(ErrorHandle.mVRScaleNormalRatio,ErrorHandle.mVRScaleNormalRatio,ErrorHandle.mVRScaleNormalRatio));
							}else{
								c.GameObject.transform.localPosition = new Vector3 (ErrorHandle.characterInitPosXArray[nIndex], ErrorHandle.characterInitPosYArray[nIndex], ErrorHandle.mRightDefaultPos.z);
								c.GameObject.transform.localEulerAngles = new Vector3 (ErrorHandle.characterInitAngleXArray[nIndex], ErrorHandle.characterInitAngleYArray[nIndex],0); 
								c.GameObject.transform.localScale = ErrorHandle.mRightDefaultScale;
							}
						}
						
						focusCharacter = c;
						// Cleared again here because only the first branch above clears it.
						mCharacterDatas = null;

						if(FrameworkManager.Instance.mVideoFramework.mIsVr && isChildInVR){
							StateOfVrEditor stateEditor = (StateOfVrEditor)FrameworkManager.Instance.mStateMachine.getState (StateMachine.StateName.VR_EDITOR_MODE);
							c.mGameObject.transform.parent = stateEditor.vrScene.transform;
						}

						if(mFinishCallBack != null){
							mFinishCallBack(this);
						}
				}
		}

		/// <summary>
		/// Polling step registered with FrameworkManager. The pair branch always returns, and it
		/// unregisters once both characters are ready and the init data is applied. Otherwise the
		/// method either waits on a single character with pending init data or creates the next
		/// queued character. It unregisters when the queue is empty.
		/// </summary>
		private void OnUpdate ()
		{
				if (isMultiCharacter && characters.Count == 2) {
						// wait for both characters before applying the init data
						Character c1 = characters [Character.Position.LEFT];
						Character c2 = characters [Character.Position.RIGHT];
						
						if (c1.isReady () && c2.isReady ()) {
							if (mInitData != null) {
									// float.Parse follows the current culture, and ToJson writes
									// the frame with default string conversion.
									mFrame = float.Parse (mInitData ["frame"].ToString ());
							}
							if(animationCategory.Equals((int)ANIMATION_TYPE.ANIM_IMAGE) || animationCategory.Equals((int)ANIMATION_TYPE.ANIM_VIDEO)){
								
							}else{
								AnimationControl.setBeginFrame (c2, mFrame);
								AnimationControl.setBeginFrame (c1, mFrame);
							}
								
								FrameworkManager.Instance.UnRegisterUpdate (OnUpdate);
								Vector3 position = multiPlayerPivot.transform.localPosition;

								multiPlayerPivot.transform.localPosition = position;
								Transform targetTransform = multiPlayerPivot.transform;
								
								// The saved pivot transform is written again after the begin frame
								// is set. The mInitData null check still lets the pair finish when
								// there is no saved data.
								if (mInitData != null) {
										if (mInitData.ContainsKey ("pos")) {
											targetTransform.localPosition = Utility.ParserToVector3 (mInitData ["pos"].ToString ());
								}
										if (mInitData.ContainsKey ("scal")) {
												targetTransform.localScale = Utility.ParserToVector3 (mInitData ["scal"].ToString ());
										}
										if (mInitData.ContainsKey ("rot")) {
												targetTransform.localEulerAngles = Utility.ParserToVector3 (mInitData ["rot"].ToString ());
										}
								}
								mInitData = null;

						}
						return;
						// one character
				} else if (characters.Count == 1 && !isMultiCharacter) {
						// A single character that is not ready yet returns early only while init
						// data is pending. Without init data, control falls through to the queue
						// check.
						if (characters [Character.Position.RIGHT].isReady ()) {
								if (mInitData != null) {
										mFrame = float.Parse (mInitData ["frame"].ToString ());
								}
			
				// Video stickers seek the movie texture instead of setting an animation begin
				// frame.
				if(animationCategory.Equals((int)ANIMATION_TYPE.ANIM_VIDEO)){
					focusCharacter.movieTexture.PlayPosition = mFrame;
				}else{
					AnimationControl.setBeginFrame (characters [Character.Position.RIGHT], mFrame);
				}
							
 				// flip() also negates the GameObject's x position for most categories. The
 				// position is saved here and restored below, so the restored placement is not
 				// mirrored.
 				Vector3 position = characters [Character.Position.RIGHT].GameObject.transform.localPosition;
				
			if (mInitData!=null ) {
				if (mInitData.ContainsKey ("flip")) {
						// For SINGLE and MULIT the transform is mirrored through flip(), which
						// toggles mFlip. Other categories only record the flag. The saved value
						// matches only the string "1", which is what ToJson writes.
						if (animationCategory == (int)ANIMATION_TYPE.ANIM_SINGLE || animationCategory == (int)ANIMATION_TYPE.ANIM_MULIT) {
							if (mInitData ["flip"].Equals ("1")) {
								flip ();
							}
						}else{
							mFlip = mInitData ["flip"].Equals("1")?true:false;
						}
					characters [Character.Position.RIGHT].GameObject.transform.localPosition = position;
				}
				// The saved pos/scal/rot apply to mGameObject, the same transform ToJson reads in
				// single mode.
				Transform targetTransform = characters [Character.Position.RIGHT].mGameObject.transform;

				if (mInitData.ContainsKey ("pos")) {
					targetTransform.localPosition = Utility.ParserToVector3 (mInitData ["pos"].ToString ());
				}

				if (mInitData.ContainsKey ("scal")) {
					targetTransform.localScale = Utility.ParserToVector3 (mInitData ["scal"].ToString ());
				}
				if (mInitData.ContainsKey ("rot")) {
					targetTransform.localEulerAngles = Utility.ParserToVector3 (mInitData ["rot"].ToString ());
				}
			}
			mInitData = null;

					} else if (mInitData != null) {
						return;
					}
				}
				// A pair with one character built matches neither branch above, so it reaches this
				// point and creates the second character.
				if (addCharacterQueue.Count > 0) {
						Character.AddCharacterInfo info = addCharacterQueue.Dequeue ();
						Character.Position charPosition = info.position;
						// The second callback starts playback. A pair waits until both exist, then
						// RIGHT plays with the flag false and LEFT with true. A single character
						// plays for SINGLE, MULIT, ENV and TRANS, and is only shown otherwise.
						Character c = new Character (stickerId, charPosition, new Character.CharacterCreatedCallback (OnCreateCharacter), delegate(bool isSuccess) {
								if (isSuccess) {
										if (isMultiCharacter && characters.Count == 2) {
												Character c2 = characters [Character.Position.RIGHT];
												Character c1 = characters [Character.Position.LEFT];
												c2.PlayAnimation (info.animationId, info.animationPkgId, info.animationType,false);
												c1.PlayAnimation (info.animationId, info.animationPkgId, info.animationType,true);
										} else if (!isMultiCharacter) {
												Character character = characters [Character.Position.RIGHT];
												if(character.mAnimationCategory == (int)ANIMATION_TYPE.ANIM_SINGLE || character.mAnimationCategory == (int)ANIMATION_TYPE.ANIM_MULIT || character.mAnimationCategory == (int)ANIMATION_TYPE.ANIM_ENV || character.mAnimationCategory == (int)ANIMATION_TYPE.ANIM_TRANS){
													character.PlayAnimation (info.animationId, info.animationPkgId, info.animationType,false);
												}else{
													character.Show(true);
												}
										}
								}
						}, info.needFace, info.needAvatar, info.animationId, info.animationPkgId, animationCategory, charPosition.Equals (Character.Position.LEFT));
						
						// Dictionary.Add throws if a character already occupies this position.
						characters.Add (charPosition, c);
						if (charPosition == Character.Position.RIGHT) {
								this.focusCharacter = c;
						}
						// Init runs after the character is in the map and focus is set, so lookups
						// by position in the callbacks find it.
						c.Init ();
				} else {
						FrameworkManager.Instance.UnRegisterUpdate (OnUpdate);
				}
		}

		/// <summary>
		/// For a pair, destroying the pivot also destroys the characters parented under it.
		/// Otherwise only the RIGHT character's mGameObject is destroyed. The map is emptied either
		/// way, so isReady returns false afterwards.
		/// </summary>
		public void Delete ()
		{
				if (isMultiCharacter && multiPlayerPivot != null) {
						UnityEngine.GameObject.Destroy (multiPlayerPivot);
				}else if (characters.Count > 0) {
						Character c = characters [Character.Position.RIGHT];
						if (c.mGameObject != null) {
								UnityEngine.GameObject.Destroy (c.mGameObject);
						}
				}
				characters.Clear ();
		}

		/// <summary>
		/// Stores the type as the sticker's category. SINGLE, ENV, TRANS and OTHER play on the
		/// focus character. MULIT reads the position name after the first '_' in characterId. For
		/// example, "x_LEFT" makes LEFT play with the flag false and RIGHT with true. Types not
		/// listed only change the category.
		/// </summary>
		public void PlayAnimation (string characterId, string animationId, string animationPkgId, int type)
		{
				animationCategory = type;
				switch (type) {
				case (int)ANIMATION_TYPE.ANIM_SINGLE:
				case (int)ANIMATION_TYPE.ANIM_ENV:
				case (int)ANIMATION_TYPE.ANIM_TRANS:
						focusCharacter.PlayAnimation (animationId, animationPkgId, type,false);
						break;
				case (int)ANIMATION_TYPE.ANIM_MULIT:
						Log.E ("characterid = " + characterId);
						var positionName = characterId.Split ('_') [1];
						Character.Position position = (Character.Position)System.Enum.Parse (typeof(Character.Position), positionName);
						Character c = null;
						Character c2 = null;
								c = characters [position];
								if (position.Equals (Character.Position.LEFT)) {
										c2 = characters [Character.Position.RIGHT];
								} else {
										c2 = characters [Character.Position.LEFT];
								}

						c.PlayAnimation (animationId, animationPkgId, type,false);
						c2.PlayAnimation (animationId, animationPkgId, type,true);
						break;
				case (int)ANIMATION_TYPE.ANIM_OTHER:
						focusCharacter.PlayAnimation (animationId, animationPkgId, type,false);
						break;
				}
		}

		/// <summary>
		/// Builds the map FromJson reads back. Flags are "1"/"0" strings, the frame is
		/// AnimationControl's current time, and focus is "1" only when the focus is LEFT. Character
		/// data is an array in dictionary order. The transform comes from the pivot (plus its first
		/// child's scale as "mscale") or from RIGHT's mGameObject.
		/// </summary>
		public IDictionary<string,object> ToJson (bool needExportAvatar)
		{
				IDictionary<string,object> jo = new Dictionary<string, object> ();

				jo.Add ("stickerId", this.stickerId);
				jo.Add ("isMulti", isMultiCharacter ? "1" : "0");
				jo.Add ("animationcategory", animationCategory);
				jo.Add ("frame", "" + AnimationControl.getAnimationTime (focusCharacter));

				jo.Add ("flip", mFlip ? "1" : "0");
	
		if (focusCharacter == null) {
						jo.Add ("focus", "0");
				} else {
						jo.Add ("focus", focusCharacter.mPosition.Equals (Character.Position.LEFT) ? "1" : "0");
				}

				IDictionary<string,object>[] jsonmapArray = new IDictionary<string, object>[characters.Count];
				int index = 0;
				// Only logs. The returned map is the same whether or not this fires.
				if (animationCategory <= 2 && characters.Count == 0) {
						Log.E ("====================================ToJson: " + this.stickerId + ":" + this.animationCategory + ": character count = " + characters.Count);
				}
				foreach (KeyValuePair<Character.Position, Character> valuePair in characters) {
						jsonmapArray [index] = valuePair.Value.toJson (needExportAvatar);
						index++;
				}
				jo.Add ("characterDatas", jsonmapArray);

				if (multiPlayerPivot != null) {
						jo.Add ("multiname", multiPlayerPivot.name);
						jo.Add ("pos", Utility.Vector3ToString (multiPlayerPivot.transform.localPosition));
						jo.Add ("scal", Utility.Vector3ToString (multiPlayerPivot.transform.localScale));
						jo.Add ("rot", Utility.Vector3ToString (multiPlayerPivot.transform.localEulerAngles));
						jo.Add ("mscale", Utility.Vector3ToString (multiPlayerPivot.transform.GetChild (0).localScale));
				} else {
						// With no pivot and no characters, this lookup throws
						// KeyNotFoundException.
						Transform targetTransform = characters[Character.Position.RIGHT].mGameObject.transform;
						jo.Add ("pos", Utility.Vector3ToString (targetTransform.localPosition));
						jo.Add ("scal", Utility.Vector3ToString (targetTransform.localScale));
						jo.Add ("rot", Utility.Vector3ToString (targetTransform.localEulerAngles));
				}

				// The frame table goes into a new dictionary, but the nine-float lists inside are
				// the same list objects.
				if (needExportAvatar && mFrameAddress.Count > 0) {
						jo.Add ("frameaddress", new Dictionary<int, List<float>> (this.mFrameAddress));
				}

				return jo;
		}

		/// <summary>
		/// Replaces mFrameAddress with the "frameaddress" entry, or leaves it empty when the key is
		/// missing. It accepts string keys parsed with int.Parse, a
		/// Dictionary&lt;int,List&lt;float&gt;&gt;, or a Dictionary&lt;int,object&gt;. Values may
		/// be object[], double[] or float[]. For example, {"12": [1,2,3,…]} becomes
		/// mFrameAddress[12]. Any other value type leaves farray null, and its Length then throws.
		/// </summary>
		private void updateFrameAddress(IDictionary<string,object> data){
			mFrameAddress.Clear ();
			if (data.ContainsKey ("frameaddress")) {
				IDictionary<string,object> addressMap = data ["frameaddress"] as IDictionary<string,object>;
				if (addressMap != null) {
						foreach (KeyValuePair<string,object> valuePair in addressMap) {
								object[] addressArray = valuePair.Value as object[];
								List<float> frameAdd = new List<float> ();
								if (addressArray != null) {
										for (int i = 0; i < addressArray.Length; i++) {
												frameAdd.Add (float.Parse (addressArray [i].ToString ()));
										}
								} else {
										double[] darray = valuePair.Value as double[];
										if (darray != null) {
												for (int i = 0; i < darray.Length; i++) {
														frameAdd.Add ((float)darray [i]);
												}
										} else {
												float [] farray = valuePair.Value as float[];
												for (int i = 0; i < farray.Length; i++) {
														frameAdd.Add (farray [i]);
												}
										}
								}
								mFrameAddress.Add (int.Parse (valuePair.Key), frameAdd);
						}
				} else {
						Dictionary<int,List<float>> listMap = data ["frameaddress"] as Dictionary<int,List<float>>;
						if (listMap != null) {
								foreach (KeyValuePair<int,List<float>> valuePair in listMap) {
										// Lists from an int-keyed map are stored as the same
										// objects, not copied.
										mFrameAddress.Add (valuePair.Key, valuePair.Value);
								}
						} else {
								Dictionary<int,object> objMap = data ["frameaddress"] as Dictionary<int,object>;
								foreach (KeyValuePair<int,object> valuePair in objMap) {
										object[] addressArray = valuePair.Value as object[];
										List<float> frameAdd = new List<float> ();
										if (addressArray != null) {
												for (int i = 0; i < addressArray.Length; i++) {
														frameAdd.Add (float.Parse (addressArray [i].ToString ()));
												}
										} else {
												double[] darray = valuePair.Value as double[];
												if (darray != null) {
														for (int i = 0; i < darray.Length; i++) {
																frameAdd.Add ((float)darray [i]);
														}
												} else {
														float [] farray = valuePair.Value as float[];
														for (int i = 0; i < farray.Length; i++) {
																frameAdd.Add (farray [i]);
														}
												}
												
										}
										mFrameAddress.Add (valuePair.Key, frameAdd);
								}
						}
				}
			}
		}

		/// <summary>
		/// If the category is unchanged and the existing characters accept the new data through
		/// checkJsonData, the sticker is updated in place and the method returns. Otherwise the
		/// sticker is deleted and rebuilt: the data is stored in mInitData and mCharacterDatas, the
		/// characters are queued, and OnUpdate restarts polling.
		/// </summary>
		public void FromJson (IDictionary<string,object> data)
		{
				stickerId = Sticker.getStickerId (data);
				// A category that differs from the current one always leads to the rebuild below.
				int newAnimationCategory = int.Parse (data ["animationcategory"].ToString ());
				if (newAnimationCategory == this.animationCategory) {

						Log.E ("data[characterDatas] = " + data ["characterDatas"].GetType ().ToString ());
						IDictionary<string,object>[] jsonmapArray = data ["characterDatas"] as IDictionary<string,object>[];
			
						// init data to the stickers
						if (jsonmapArray.Length > 1) {
								// The non-short-circuit & runs checkJsonData on both characters.
								// The array order is fixed here: index 0 is RIGHT and index 1 is
								// LEFT.
								if (isMultiCharacter && characters [Character.Position.RIGHT].checkJsonData (jsonmapArray [0]) & characters [Character.Position.LEFT].checkJsonData (jsonmapArray [1]) ) {
										//character exist
										Character rightC = characters [Character.Position.RIGHT];
										Character leftC = characters [Character.Position.LEFT];

										// flip() toggles, so it is called only when the current
										// state differs from the saved flag.
										if (mFlip != data ["flip"].Equals ("1")) {
												flip ();
										}
										rightC.setCharacterPositionFromJson (jsonmapArray [0]);
										leftC.setCharacterPositionFromJson (jsonmapArray [1]);

										multiPlayerPivot.transform.localPosition = Utility.ParserToVector3 (data ["pos"].ToString ());
										multiPlayerPivot.transform.localScale = Utility.ParserToVector3 (data ["scal"].ToString ());
										multiPlayerPivot.transform.localEulerAngles = Utility.ParserToVector3 (data ["rot"].ToString ());
										if (data.ContainsKey ("mscale")) {
												multiPlayerPivot.transform.GetChild (0).localScale = Utility.ParserToVector3 (data ["mscale"].ToString ());
										}
										updateFrameAddress(data);
										return;
								}
						} else if (characters.Count > 0 && characters [Character.Position.RIGHT].checkJsonData (jsonmapArray [0])) {
								Character rightC = characters [Character.Position.RIGHT];
												if (mFlip != data["flip"].Equals ("1")) {
														flip ();
												}
												rightC.setCharacterPositionFromJson (jsonmapArray [0]);

								Transform targetTransform = characters[Character.Position.RIGHT].mGameObject.transform;

								if (data.ContainsKey ("pos")) {
										targetTransform.localPosition = Utility.ParserToVector3 (data ["pos"].ToString ());
								}
								if (data.ContainsKey ("scal")) {
										targetTransform.localScale = Utility.ParserToVector3 (data ["scal"].ToString ());
								}
								if (data.ContainsKey ("rot")) {
										targetTransform.localEulerAngles = Utility.ParserToVector3 (data ["rot"].ToString ());
								}

									updateFrameAddress(data);
									return;
						}
				}

						// Rebuild path. Delete empties the map, and mFlip starts false so that
						// OnUpdate's flip() call produces the saved state.
						Log.E("create sticker!!!");
								Delete ();
								mFlip = false;
								isMultiCharacter = data ["isMulti"].ToString ().Equals ("1");
								// initDelegate must run after isMultiCharacter changes, or
								// pos/rot/scale would go through the wrong mode's delegates.
								initDelegate ();
								updateFrameAddress(data);
								animationCategory = int.Parse (data ["animationcategory"].ToString ());
								Character.Position position_focus = (data ["focus"].ToString ().Equals ("1")) ? Character.Position.LEFT : Character.Position.RIGHT;

								mInitData = data;
								IDictionary<string,object>[] jsonmapArray2 = data ["characterDatas"] as IDictionary<string,object>[];

								if (jsonmapArray2 != null) {
										if (jsonmapArray2.Length > 0) {
												// The map is created only for a non-empty array.
												// Duplicate positions make Add throw.
												mCharacterDatas = new SortedList<string, IDictionary<string,object>> ();
										}
										for (int i = 0; i < jsonmapArray2.Length; i++) {
												mCharacterDatas.Add (Character.ParserPosition (jsonmapArray2 [i]).ToString (), jsonmapArray2 [i]);

												addCharacterQueue.Enqueue (Character.createInfoFromJson (jsonmapArray2 [i]));
					
										}
					
								}
								
								
								isNeedInit = true;
								FrameworkManager.Instance.UnRegisterUpdate (OnUpdate);
								FrameworkManager.Instance.RegisterUpdate (OnUpdate);
		}

		/// <summary>
		/// True only when every character the mode needs exists and reports ready. A lone character
		/// in a multi sticker, or an empty map, gives false.
		/// </summary>
		public bool isReady ()
		{
				switch (characters.Count) {
				case 1:
						if (isMultiCharacter) {
								return false;
						} else {
								return characters [Character.Position.RIGHT].isReady ();
						}
				case 2:
						if (characters [Character.Position.RIGHT].isReady () && characters [Character.Position.LEFT].isReady ()) {
								return true;
						} else {
								return false;
						}
				default:
						return false;
				}
		}

		/// <summary>
		/// Linear search that returns the first character with a matching id, or null.
		/// </summary>
		public Character getCharacterById (string characterId)
		{
				foreach (KeyValuePair<Character.Position,Character> valuePair in characters) {
						if (valuePair.Value.characterId.Equals (characterId)) {
								return valuePair.Value;
						}
				}
				return null;
		}

		/// <summary>
		/// Passes the frame on to AnimationControl for every character.
		/// </summary>
		public void addFrame (int frame)
		{
				foreach (KeyValuePair<Character.Position, Character> valuePair in characters) {
						AnimationControl.addFrame (valuePair.Value, frame);
				}
		}

		/// <summary>
		/// Mirrors the sticker and toggles mFlip. Scale x is negated and yaw becomes 360 - y, so 30
		/// becomes 330. Calling it twice restores the transform. In VR a pair is mirrored on the
		/// pivot's first child, and outside VR on the pivot itself. Avatar and effect are reset
		/// after mirroring.
		/// </summary>
		public void flip ()
		{
				mFlip = !mFlip;
				if(isMultiCharacter){
					if(FrameworkManager.Instance.mVideoFramework.mIsVr){
						
						Transform animationTransform = multiPlayerPivot.transform.GetChild (0);
						Vector3 position = multiPlayerPivot.transform.localPosition;
						Vector3 oldScale = animationTransform.localScale;
						animationTransform.localScale = new Vector3 (oldScale.x * -1, oldScale.y, oldScale.z);
						foreach ( KeyValuePair<Character.Position, Character> valuePair in characters) {
							valuePair.Value.resetAvatar();
							valuePair.Value.resetEffect();
						}
					}else{
						Vector3 position = multiPlayerPivot.transform.localPosition;
						Vector3 oldScale = multiPlayerPivot.transform.localScale;
						Vector3 euler = multiPlayerPivot.transform.localEulerAngles;

						multiPlayerPivot.transform.localScale = new Vector3 (oldScale.x * -1, oldScale.y, oldScale.z);
						multiPlayerPivot.transform.localEulerAngles = new Vector3(euler.x,360-euler.y,euler.z);

						foreach ( KeyValuePair<Character.Position, Character> valuePair in characters) {
							valuePair.Value.resetAvatar();
							valuePair.Value.resetEffect();
						}
					}
				}else{
					Vector3 euler = focusCharacter.GameObject.transform.localEulerAngles;
					// OTHER mirrors the GameObject's scale and yaw. Other categories mirror scale
					// on mGameObject and also negate the GameObject's x position.
					if(animationCategory == (int)ANIMATION_TYPE.ANIM_OTHER){
						Vector3 oldScale = focusCharacter.GameObject.transform.localScale;
						focusCharacter.GameObject.transform.localScale = new Vector3 (oldScale.x * -1, oldScale.y, oldScale.z);
						focusCharacter.GameObject.transform.localEulerAngles = new Vector3(euler.x,360-euler.y,euler.z);
					}else{
						Vector3 oldScale = focusCharacter.mGameObject.transform.localScale;
						Vector3 oldPosition = focusCharacter.GameObject.transform.localPosition;
						focusCharacter.mGameObject.transform.localScale = new Vector3 (oldScale.x * -1, oldScale.y, oldScale.z);
						focusCharacter.GameObject.transform.localEulerAngles = new Vector3(euler.x,360-euler.y,euler.z);
						focusCharacter.GameObject.transform.localPosition = new Vector3(oldPosition.x * -1,oldPosition.y,oldPosition.z);

						focusCharacter.resetAvatar();
						focusCharacter.resetEffect();
					}

				}
		}

		/// <summary>
		/// For a pair, the last character in enumeration order whose isPassive is false decides. If
		/// every character is passive, the result is false.
		/// </summary>
		public bool isCheckPosition ()
		{

				if (isMultiCharacter) {
						Character realCharacter = null;
						foreach (KeyValuePair<Character.Position, Character> valuePair in characters) {
								if (!valuePair.Value.isPassive) {
										realCharacter = valuePair.Value;
								}
						}
						if (realCharacter != null) {
								return realCharacter.checkPosition ();
						} else {
								return false;
						}
				} else {
						return focusCharacter.checkPosition ();
				}
		}

		/// <summary>
		/// Reapplies the non-VR pair layout from OnCreateCharacter, with both characters moved
		/// directly under the pivot and RIGHT mirrored. A single character uses its own reset.
		/// </summary>
		public void resetPos(){
			if (isMultiCharacter) {
					
					Character c1 = characters [Character.Position.LEFT];
					Character c2 = characters [Character.Position.RIGHT];

					

					c1.mGameObject.transform.parent = multiPlayerPivot.transform;
					c2.mGameObject.transform.parent = multiPlayerPivot.transform;
					
					c1.GameObject.transform.localPosition = ErrorHandle.mDefaultMultiPos;
					
					c1.GameObject.transform.localEulerAngles = ErrorHandle.mDefaultMultiRot;
					c1.GameObject.transform.localScale = ErrorHandle.mLeftDefaultScale;
					c2.GameObject.transform.localPosition = ErrorHandle.mDefaultMultiPos;
					c2.GameObject.transform.localEulerAngles = ErrorHandle.mDefaultMultiRot;
					c2.GameObject.transform.localScale = ErrorHandle.mLeftDefaultScale;
					
					c1.mGameObject.transform.localScale = Vector3.one;
					c1.mGameObject.transform.localEulerAngles = Vector3.zero;
					c1.mGameObject.transform.localPosition = Vector3.zero;
					
					c2.mGameObject.transform.localScale = new Vector3 (-1, 1f, 1f);
					c2.mGameObject.transform.localEulerAngles = Vector3.zero;
					c2.mGameObject.transform.localPosition = Vector3.zero;
					
					
				}else{
					Character c = characters [Character.Position.RIGHT];
					c.resetDefaultPosRotScale();
				}
		}

	public void resetFrame(){
	}

		/// <summary>
		/// Replays a recorded frame through the pos/rot/scale setters using the layout
		/// OnWriteFramePos writes. While a video is being made, the movie texture is paused and
		/// seeked to step × frame, so frame 45 becomes 1.5 seconds.
		/// </summary>
		public void updateByFrame (int frame)
		{
				if (mFrameAddress.ContainsKey (frame)) {
						List<float> addList = mFrameAddress [frame];
						pos = new Vector3 (addList [0], addList [1], addList [2]);
						rot = new Vector3 (addList [3], addList [4], addList [5]);
						scale = new Vector3 (addList [6], addList [7], addList [8]);
				}
	
			if (FrameworkManager.Instance.mVideoFramework.mIsMakeVideo && animationCategory.Equals((int)ANIMATION_TYPE.ANIM_VIDEO)) {
				double duration = focusCharacter.movieTexture.Duration;
				focusCharacter.movieTexture.SeekKeyFrame = true;
				focusCharacter.movieTexture.Pause = true;
				double previousPosition = focusCharacter.movieTexture.PlayPosition;
				float playNow = Sticker.step * frame;
				
				focusCharacter.movieTexture.PlayPosition = playNow;
				
				Log.E ("focusCharacter.movieTexture.PlayPosition = " + playNow +":"+previousPosition);
				
			}
		}

		/// <summary>
		/// Binds the property delegates to the single or multi handlers. Every place that sets
		/// isMultiCharacter calls it afterwards.
		/// </summary>
		public void initDelegate ()
		{
				if (isMultiCharacter) {
						setPos = onSetMultiPos;
						setRot = onSetMultiRot;
						setScale = onSetMultiScale;
						setRecoverScale = onSetMultiScale;
						getPos = onGetMultiPos;
						getRot = onGetMultiRot;
						getScale = onGetMultiScale;
				} else {
						setPos = onSetSinglePos;
						setRot = onSetSingleRot;
						setScale = onSetSingleScale;
						setRecoverScale = onSetSingleNormalScale;
						getPos = onGetSinglePos;
						getRot = onGetSingleRot;
						getScale = onGetSingleScale;
				}
		}

		public void onSetSingleNormalScale(Vector3 scale){
			focusCharacter.setScaleRatio (scale.x,false);
		}

		public void onSetSinglePos (Vector3 pos)
		{
				focusCharacter.GameObject.transform.localPosition = pos;
		}

		public void onSetSingleRot (Vector3 rot)
		{
				focusCharacter.GameObject.transform.localEulerAngles = rot;
		}

		/// <summary>
		/// Only scale.x is used, as a uniform ratio. The second flag is true when the current state
		/// is the VR editor (in VR) or UIMERGE mode (outside VR).
		/// </summary>
		public void onSetSingleScale (Vector3 scale)
		{
			if(FrameworkManager.Instance.mVideoFramework.mIsVr){
				focusCharacter.setScaleRatio (scale.x, FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.VR_EDITOR_MODE));
			}else{
				focusCharacter.setScaleRatio (scale.x, FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME.Equals(StateMachine.StateName.UIMERGE_MODE));
			}
		}

		public void onSetMultiPos (Vector3 pos)
		{
		multiPlayerPivot.transform.localPosition = pos;

		}

		public void onSetMultiRot (Vector3 rot)
		{
				multiPlayerPivot.transform.localEulerAngles = rot;
		}

		/// <summary>
		/// In VR the pivot's own scale stays at one and user scale lives on its first child.
		/// Outside VR it goes on the pivot.
		/// </summary>
		public void onSetMultiScale (Vector3 scale)
		{
			Vector3 newScale = scale;
					if (FrameworkManager.Instance.mVideoFramework.mIsVr) {
							multiPlayerPivot.transform.GetChild (0).localScale = newScale;
					} else {
							multiPlayerPivot.transform.localScale = newScale;
					}
		}

		public Vector3 onGetSinglePos ()
		{
				return focusCharacter.GameObject.transform.localPosition;
		}

		public Vector3 onGetSingleRot ()
		{
				return focusCharacter.GameObject.transform.localEulerAngles;
		}

		/// <summary>
		/// Returns the uniform ratio, so non-uniform scale on the focus character is not reported.
		/// </summary>
		public Vector3 onGetSingleScale ()
		{
			float ratio = focusCharacter.mScaleRatio;
			return new Vector3 (ratio, ratio, ratio);
		}

		public Vector3 onGetMultiPos ()
		{
				return multiPlayerPivot.transform.localPosition;
		}

		public Vector3 onGetMultiRot ()
		{
				return multiPlayerPivot.transform.localEulerAngles;
		}

		public Vector3 onGetMultiScale ()
		{
				if (FrameworkManager.Instance.mVideoFramework.mIsVr) {
						return multiPlayerPivot.transform.GetChild (0).localScale;
				} else {
						return multiPlayerPivot.transform.localScale;
				}
		}

		/// <summary>
		/// Records the current pos/rot/scale for the video framework's current frame as nine
		/// floats, replacing any earlier entry for that frame.
		/// </summary>
		public void OnWriteFramePos ()
		{
				int frame = FrameworkManager.Instance.mVideoFramework.mFrame;
				List<float> addList = new List<float> ();
				float[] addOne = new float[9];
				Vector3 pos = this.pos;
				Vector3 rot = this.rot;
				Vector3 scale = this.scale;
				addList.Add (pos.x);
				addList.Add (pos.y);
				addList.Add (pos.z);
				addList.Add (rot.x);
				addList.Add (rot.y);
				addList.Add (rot.z);
				addList.Add (scale.x);
				addList.Add (scale.y);
				addList.Add (scale.z);
				
				if (mFrameAddress.ContainsKey (frame)) {
						mFrameAddress [frame] = addList;
				} else {
						mFrameAddress.Add (frame, addList);
				}
		}

		/// <summary>
		/// Reads "stickerId" through ToString. The value must be present, because a null value
		/// would throw here.
		/// </summary>
		public static string getStickerId (IDictionary<string,object> jsonmap)
		{
		return jsonmap ["stickerId"].ToString ();
		}
}
