/*
 * A debug panel that drives the app through the same XcodeToUnity entry points the native side
 * uses, building small JSON strings from fixed values and two shared text fields. OnGui runs on
 * every GUI pass, and each button acts in the pass where it was clicked. PlaybackOnGui is drawn at
 * the end of every pass to scale game time. Long-running tests run as coroutines on
 * FrameworkManager and never finish on their own. The eyelid test instead registers Tooz as a
 * per-frame update, which unregisters itself once the test clip stops.
 */
using UnityEngine;
using JsonFx.Json;
using System;
using System.Collections.Generic;
using System.Collections;

public class DebugMenuOfBelvodex : DebugMenu {

	/// <summary>
	/// Text shared across buttons: most actions read a number or name from mTemp1, and the
	/// play-animation buttons also read a character id from mTemp2.
	/// </summary>
	private string mTemp1 = string.Empty;
	private string mTemp2 = string.Empty;
	public DebugMenuOfBelvodex() : base("Belvodex") {
		// -1 restores the platform's default frame rate; the loop test button later fixes it at
		// 30.
		Application.targetFrameRate = -1;
	}
	/// <summary>
	/// Read by loopTest31 and loopTest32 to pick an animation id; loopTest12 writes mCharacterId2
	/// with a random 1 or 2.
	/// </summary>
	private int mCharacterId1 = 0;
	private int mCharacterId2 = 0;
	/// <summary>
	/// Endless coroutine: it waits a random number of frames, plays an animation on the current
	/// state, then repeats until stopped.
	/// </summary>
	IEnumerator loopTest11() {
		while(true) {
			// The bound is redrawn on every check, so the wait ends at the first frame whose fresh
			// draw (0 to 299) is not above i; each yield pauses one frame.
			for(int i=0;i<UnityEngine.Random.Range(0,300);i++) {
				yield return false;
			}
			FrameworkManager.Instance.mStateMachine.CurrentState.PlayAnimation("1",559,7);
		}
	}

	IEnumerator loopTest12() {
		while(true) {
			for(int i=0;i<UnityEngine.Random.Range(0,100);i++) {
				yield return false;
			}
			// Integer Random.Range excludes the upper bound, so this is 1 or 2.
			mCharacterId2 = UnityEngine.Random.Range(1,3);
			string jsonData = "{\"is_local_user\":false,\"user_id\":\"2\",\"character_id\":" + mCharacterId2 + ",\"position\":\"RIGHT\""+",\"show_on_created\":true}";
			XcodeToUnity.Instance.AddCharacter(jsonData);
		}
	}

	IEnumerator loopTest2() {
		while(true) {
			for(int i=0;i<UnityEngine.Random.Range(0,100);i++) {
				yield return false;
			}
			// Range(0,2) yields 0 or 1, so this switches at random between the first two state
			// values.
			string jsonData = "{\"state\":"+UnityEngine.Random.Range(0,2)+"}";
			XcodeToUnity.Instance.ChangeState(jsonData);
		}
	}


	IEnumerator loopTest31() {
		while(true) {
			for(int i=0;i<UnityEngine.Random.Range(0,100);i++) {
				yield return false;
			}
			int aniId = 0;
			// Maps character ids 1 to 3 to one fixed animation id each; any other id, including
			// the initial 0, leaves aniId at 0.
			switch(mCharacterId1) {
			case 1:
				aniId = 219;
				break;
			case 2:
				aniId = 298;
				break;
			case 3:
				aniId = 358;
				break;
			}
			// Sent as user 2; loopTest32 sends the same message as user 1 with mCharacterId2.
			string jsonData = "{\"user_id\":2,\"animation_id\":"+aniId+",\"character_id\":"+mCharacterId1+"}";
			XcodeToUnity.Instance.PlayAnimation(jsonData);
		}
	}
	IEnumerator loopTest32() {
		while(true) {
			for(int i=0;i<UnityEngine.Random.Range(0,100);i++) {
				yield return false;
			}
			int aniId = 0;
			switch(mCharacterId2) {
			case 1:
				aniId = 219;
				break;
			case 2:
				aniId = 298;
				break;
			case 3:
				aniId = 358;
				break;
			}
			string jsonData = "{\"user_id\":1,\"animation_id\":"+aniId+",\"character_id\":"+mCharacterId2+"}";
			XcodeToUnity.Instance.PlayAnimation(jsonData);
		}
	}

	public override void OnGui () {
		// GUI.TextField returns the edited text, so assigning it back keeps the typed value from
		// one pass to the next.
		mTemp1 = GUI.TextField(new Rect(0,ButtonHeight*2,ButtonWidth,ButtonHeight),mTemp1);
		mTemp2 = GUI.TextField(new Rect(ButtonWidth,ButtonHeight*2,ButtonWidth,ButtonHeight),mTemp2);
		if(GUI.Button(new Rect(0, ButtonHeight*3, ButtonWidth, ButtonHeight),"cam test")) {
			UnityEngine.Object.Instantiate(Resources.Load("Test/cam_test"));
		}

		if(GUI.Button(new Rect(ButtonWidth, ButtonHeight*3, ButtonWidth, ButtonHeight),"cam test2")) {
			UnityEngine.Object.Instantiate(Resources.Load("Test/cam_test_640_960_final"));
		}

		// Each press starts another instance of the endless loopTest11 coroutine.
		if(GUI.Button(new Rect(ButtonWidth*2, ButtonHeight*3, ButtonWidth, ButtonHeight),"loop test")) {
			Application.targetFrameRate = 30;

			FrameworkManager.Instance.StartCoroutine(loopTest11());
		}
		
		if(GUI.Button(new Rect(ButtonWidth*3, ButtonHeight*3, ButtonWidth, ButtonHeight),"android test")) {
			
			// Calls a static Java method on the Android side; the using block disposes the
			// AndroidJavaClass reference right after the call.
			using (AndroidJavaClass jc = new AndroidJavaClass("com.melnovia.faceon_chat.framework.unity.UnityToAndroid")) { 
				jc.CallStatic("changeToShop");
			}
		}
		if(GUI.Button(new Rect(ButtonWidth*4, ButtonHeight*3, ButtonWidth, ButtonHeight),"android test 2")) {
			
			using (AndroidJavaClass jc = new AndroidJavaClass("com.melnovia.faceon_chat.framework.unity.UnityToAndroid")) { 
				jc.CallStatic("changeToTooz");
			}
		}
		if(GUI.Button(new Rect(0, ButtonHeight*4, ButtonWidth, ButtonHeight),"reload")) {
			FrameworkManager.Instance.Reload();
		}
		if(GUI.Button(new Rect(ButtonWidth, ButtonHeight*4, ButtonWidth, ButtonHeight),"set room id")) {
			string jsonData = "{\"chat_room_id\":\"2\"}";
			XcodeToUnity.Instance.SetCurrentChatRoomId(jsonData);
		}
		if(GUI.Button(new Rect(0,ButtonHeight*5,ButtonWidth,ButtonHeight),"play ani")) {
			// Both fields are pasted unquoted into the JSON, so they must hold numbers for the
			// payload to parse; the self variant below differs only by user_id 1.
			string jsonData = "{\"user_id\":2,\"animation_id\":"+mTemp1+",\"character_id\":"+mTemp2+"}";
			XcodeToUnity.Instance.PlayAnimation(jsonData);
		}
		if(GUI.Button(new Rect(ButtonWidth,ButtonHeight*5,ButtonWidth,ButtonHeight),"self play ani")) {
			string jsonData = "{\"user_id\":1,\"animation_id\":"+mTemp1+",\"character_id\":"+mTemp2+"}";
			XcodeToUnity.Instance.PlayAnimation(jsonData);
		}
		if(GUI.Button(new Rect(0,ButtonHeight*6,ButtonWidth,ButtonHeight),"change state")) {
			string jsonData = "{\"state\":"+mTemp1+"}";
			XcodeToUnity.Instance.ChangeState(jsonData);
		}
		if(GUI.Button(new Rect(ButtonWidth,ButtonHeight*6,ButtonWidth,ButtonHeight),"previous state")) {
			FrameworkManager.Instance.mStateMachine.BackToPreviousState();
		}
		if(GUI.Button(new Rect(ButtonWidth*3,ButtonHeight*6,ButtonWidth,ButtonHeight),"change scene")) {
			// A bare number becomes a prefab name by zero-padding to three digits, e.g. 6 becomes
			// screen006; int.Parse throws on any other text that lacks screen.
			if(!mTemp1.Contains("screen")) {
				string id = string.Format("{0:000}",int.Parse(mTemp1));
				mTemp1 = "screen" + id;
			}
			// Doubling single quotes keeps a typed quote inside the SQL string literal. The lookup
			// is asynchronous, and the scene changes only if the callback gets at least one row,
			// using the first row's id.
			FrameworkManager.Instance.mResourceManager.SetDelegateForQuerySql("SELECT id FROM scenes WHERE prefab_name = '" + mTemp1.Replace("'", "''") + "'",delegate(List<IDictionary<string,string>> dbData) {
				if(dbData.Count>0) {
					string jsonData =  "{\"scene_id\":" + dbData[0]["id"] +",\"height\":480}";
					XcodeToUnity.Instance.ChangeScene(jsonData);
				}
			});
		}
		if(GUI.Button(new Rect(ButtonWidth*4, ButtonHeight*6, ButtonWidth, ButtonHeight),"change sceneId")) {
			// Sends the typed number straight through as the scene id, skipping the prefab-name
			// lookup.
			int id = int.Parse( mTemp1);
			string jsonData =  "{\"scene_id\":" + id +",\"height\":480}";
			XcodeToUnity.Instance.ChangeScene(jsonData);
		}
		if(GUI.Button(new Rect(ButtonWidth*5, ButtonHeight*7, ButtonWidth, ButtonHeight),"ani on")) {
			string jsonData =  "{\"is_on\":true}";
			XcodeToUnity.Instance.SwitchSceneAnimation(jsonData);
		}
		if(GUI.Button(new Rect(ButtonWidth*6, ButtonHeight*7, ButtonWidth, ButtonHeight),"ani off")) {
			string jsonData =  "{\"is_on\":false}";
			XcodeToUnity.Instance.SwitchSceneAnimation(jsonData);
		}
		if(GUI.Button(new Rect(0, ButtonHeight*7, ButtonWidth, ButtonHeight),"play audio")) {
			// Acts on the character found under user id 1; mTemp1 is passed through as the audio
			// here and as the effect in the next two buttons.
			FrameworkManager.Instance.mCharacterManager.FindCharacter("1").PlayAudio(mTemp1, false);
		}
		if(GUI.Button(new Rect(0, ButtonHeight*8, ButtonWidth, ButtonHeight),"play effect")) {
			FrameworkManager.Instance.mCharacterManager.FindCharacter("1").PlayEffect(mTemp1);
		}
		if(GUI.Button(new Rect(ButtonWidth, ButtonHeight*8, ButtonWidth, ButtonHeight),"stop effect")) {
			FrameworkManager.Instance.mCharacterManager.FindCharacter("1").StopEffect(mTemp1);
		}
		if(GUI.Button(new Rect(0,ButtonHeight*9,ButtonWidth,ButtonHeight),"add char")) {
			
			// Adds a remote character as user 2 on the left; the self variant below adds the local
			// user as user 1 on the right.
			string jsonData =  "{\"is_local_user\":false,\"user_id\":\"2\",\"character_id\":"+mTemp1+",\"position\":\"LEFT\""+",\"show_on_created\":true}";
			XcodeToUnity.Instance.AddCharacter(jsonData);
		}
		if(GUI.Button(new Rect(ButtonWidth,ButtonHeight*9,ButtonWidth,ButtonHeight),"self add char")) {
			string jsonData =  "{\"is_local_user\":true,\"user_id\":\"1\",\"character_id\":"+mTemp1+",\"position\":\"RIGHT\""+",\"show_on_created\":true}";
			XcodeToUnity.Instance.AddCharacter(jsonData);
		}
		if(GUI.Button(new Rect(ButtonWidth*2,ButtonHeight*9,ButtonWidth,ButtonHeight),"add dummy")) {
			string jsonData =  "{\"character_id\":"+mTemp1+"}";
			XcodeToUnity.Instance.AddDummyCharacter(jsonData);
		}
		if(GUI.Button(new Rect(ButtonWidth*3,ButtonHeight*9,ButtonWidth,ButtonHeight),"remove dummy")) {
			XcodeToUnity.Instance.RemoveDummyCharacter();
		}

		if(GUI.Button(new Rect(ButtonWidth*4,ButtonHeight*9,ButtonWidth,ButtonHeight),"add ufo")) {
			string jsonData =  "{\"user_id\":\"2\"}";
			XcodeToUnity.Instance.AddUfo(jsonData);
		}


		if(GUI.Button(new Rect(0,ButtonHeight*10,ButtonWidth,ButtonHeight),"equip")) {
			string jsonData =  "{\"user_id\":\"2\",\"accessory_id\":"+mTemp1+"}";
			XcodeToUnity.Instance.EquipAccessory(jsonData);
		}
		if(GUI.Button(new Rect(ButtonWidth,ButtonHeight*10,ButtonWidth,ButtonHeight),"self equip")) {
			string jsonData =  "{\"user_id\":\"1\",\"accessory_id\":"+mTemp1+"}";
			XcodeToUnity.Instance.EquipAccessory(jsonData);
		}
		if(GUI.Button(new Rect(0,ButtonHeight*12,ButtonWidth,ButtonHeight),"screen001")) {
			string jsonData =  "{\"scene_id\":1,\"height\":480}";
			XcodeToUnity.Instance.ChangeScene(jsonData);
		}
		if(GUI.Button(new Rect(ButtonWidth,ButtonHeight*12,ButtonWidth,ButtonHeight),"screen002")) {
			string jsonData =  "{\"scene_id\":2,\"height\":480}";
			XcodeToUnity.Instance.ChangeScene(jsonData);
		}
		if(GUI.Button(new Rect(ButtonWidth*2,ButtonHeight*12,ButtonWidth,ButtonHeight),"screen006")) {
			string jsonData =  "{\"scene_id\":5,\"height\":480}";
			XcodeToUnity.Instance.ChangeScene(jsonData);
		}
		if(GUI.Button(new Rect(0,ButtonHeight*15,ButtonWidth,ButtonHeight),"test key frame")) {
			// Unregistering before registering should keep a second press from leaving two Tooz
			// handlers, since delegates for the same method and instance compare equal.
			GameObject.Find("Tooz_eye_test").animation.Play("Take 001");
			FrameworkManager.Instance.UnRegisterUpdate(new FrameworkManager.UnityUpdateEventHandler(Tooz));
			FrameworkManager.Instance.RegisterUpdate(new FrameworkManager.UnityUpdateEventHandler(Tooz));
		}
		if(GUI.Button(new Rect(ButtonWidth*2,ButtonHeight*15,ButtonWidth,ButtonHeight),"unload assets")) {
			XcodeToUnity.Instance.UnloadUnusedAsset();
		}

		if(GUI.Button(new Rect(ButtonWidth,ButtonHeight*15,ButtonWidth,ButtonHeight),"test")) {
			// float.Parse throws if the field is not a number. The value is a normalized clip
			// time, e.g. 0.5 is the middle of Take 001.
			float normalizedTime = float.Parse(mTemp1);
			AnimationState animState = null;

			animState = GameObject.Find("acc_head008_ch002_l").animation["Take 001"];
			if(animState!=null) {
				// Speed 0 on an enabled state at full weight holds the pose at that time instead
				// of playing on.
				animState.normalizedTime = normalizedTime;
				animState.weight = 1;
				animState.enabled = true;
				animState.speed =0;
			}
			animState = GameObject.Find("acc_head008_ch002_r").animation["Take 001"];
			if(animState!=null) {
				animState.normalizedTime = normalizedTime;
				animState.weight = 1;
				animState.enabled = true;
				animState.speed =0;
			}
		}
		if(GUI.Button(new Rect(ButtonWidth*3,ButtonHeight*15,ButtonWidth,ButtonHeight),"load asset bundle")) {
			// Loaded in a coroutine: the assetBundle is read once the download has finished.
			WWW localFile = new WWW("file://" + Application.dataPath + "/ch001.assetbundle");
			Log.E("loading ... file://" + Application.dataPath + "/ch001.assetbundle");
			// mTemp1 supplies the asset name, which LoadAssetBundle prefixes with pre_.
			FrameworkManager.Instance.StartCoroutine(LoadAssetBundle(localFile, mTemp1));
		}

		// Drawn last on every pass, so the playback controls appear whichever button was pressed.
		PlaybackOnGui();
	}

	/// <summary>
	/// Yielding the WWW suspends until the download finishes. The asset is then looked up as pre_
	/// plus the given name, e.g. ch001 gives pre_ch001, and the result is logged before
	/// Instantiate.
	/// </summary>
	private IEnumerator LoadAssetBundle(WWW localFile, string assetName) {
		yield return localFile;
		UnityEngine.Object loadedObject = localFile.assetBundle.Load("pre_" + assetName);
		if(loadedObject==null) {
			Log.E("is null");
		} else {
			Log.E("found obj");
		}
		UnityEngine.Object.Instantiate(loadedObject);
	}

	/// <summary>
	/// Kept apart from Time.timeScale so stop can freeze time without losing the chosen speed.
	/// </summary>
	private float mTimeScale = 1;
	private void PlaybackOnGui() {
		// Steps down by 0.1 and floors at 0, while >> has no upper bound. After stop, >> resumes
		// from the stored value, e.g. 1.0, then stop, then >> gives 1.1.
		if(GUI.Button(new Rect(ButtonWidth*2,ButtonHeight*2,ButtonWidth,ButtonHeight),"<<")) {
			mTimeScale -= 0.1f;
			if(mTimeScale<0) {
				mTimeScale = 0;
			}
			Time.timeScale = mTimeScale;
		}
		if(GUI.Button(new Rect(ButtonWidth*3,ButtonHeight*2,ButtonWidth,ButtonHeight),"stop")) {
			Time.timeScale = 0;
		}
		if(GUI.Button(new Rect(ButtonWidth*4,ButtonHeight*2,ButtonWidth,ButtonHeight),">>")) {
			mTimeScale += 0.1f;
			Time.timeScale = mTimeScale;
		}
		GUI.Label(new Rect(ButtonWidth*5,ButtonHeight*2,ButtonWidth,ButtonHeight),"x" + mTimeScale);
	}
	/// <summary>
	/// Running range of observed eyelid angles in degrees. It starts from fixed bounds and only
	/// widens when Tooz sees an angle outside it, so it persists across test runs.
	/// </summary>
	private float minZ = -10.97f;
	private float maxZ = 73.66f;

	/// <summary>
	/// Per-frame handler during the eye test: it turns the upper-eyelid rotation into a ratio and
	/// holds both accessory halves at that point of their idle clip.
	/// </summary>
	private void Tooz() {
		float zRuation = GameObject.Find("L_Up_Eyelid_Rot").transform.localEulerAngles.z;
		// Euler angles come back in 0 to 360, so values above 100 are shifted negative, e.g. 350
		// becomes -10, keeping small tilts on both sides of 0 adjacent.
		if(zRuation>100) {
			zRuation -= 360;
		}
		if(minZ > zRuation) {
			minZ = zRuation;
		}
		if(maxZ < zRuation) {
			maxZ = zRuation;
		}
		// Maps the angle inversely onto the range. With the starting bounds, z = 73.66 gives 0, z
		// = -10.97 gives 1 and z = 31.345 gives 0.5; the clamp then keeps the result at 0.2 or
		// more.
		float ratio = ((maxZ - zRuation)/(maxZ- minZ));
		ratio = Mathf.Clamp(ratio,0.2f,1);
		AnimationState animState = null;

		animState = GameObject.Find("acc_head008_ch002_l").animation["idle"];
		if(animState!=null) {
			animState.normalizedTime = ratio;
			animState.weight = 1;
			animState.enabled = true;
			animState.speed =0;
		}
		animState = GameObject.Find("acc_head008_ch002_r").animation["idle"];
		if(animState!=null) {
			animState.normalizedTime = ratio;
			animState.weight = 1;
			animState.enabled = true;
			animState.speed =0;
		}
		Log.E("ratio = "+ratio);
		// Ends the per-frame work started by the test key frame button once its clip stops
		// playing.
		if(!GameObject.Find("Tooz_eye_test").animation.IsPlaying("Take 001")) {
			FrameworkManager.Instance.UnRegisterUpdate(new FrameworkManager.UnityUpdateEventHandler(Tooz));
		}
	}
}
