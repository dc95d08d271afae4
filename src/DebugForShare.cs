/*
 * Debug menu page titled "Share" that draws a grid of buttons and turns each click into a command.
 * Most buttons build a small JSON-like string by hand, or serialize a dictionary with JsonWriter,
 * and pass it to an XcodeToUnity.Instance method. Some buttons instead set properties on
 * FrameworkManager.Instance.mVideoFramework or its text property directly. A few buttons step
 * through fixed lists using index fields that keep their value between clicks. Buttons that read
 * mRecordDataList by index only work once enough clips exist in that list. The IEnumerator methods
 * are timed scripts of the same commands, mostly wrapped in VideoRecordStart and VideoRecordStop;
 * the "test" button starts test_forRecordMutiAndSingleAction on FrameworkManager.Instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Holds only small cursor state for the cycling buttons. These are instance fields, so each cycle
/// continues from where it stopped for as long as this menu object lives.
/// </summary>
public class DebugForShare : DebugMenu {

	/// <summary>
	/// Position in the eleven-entry caption list of the "set caption" button. It is used as an
	/// array index before it is incremented, so it must stay between 0 and 10; the button wraps it
	/// back to 0 after index 10.
	/// </summary>
	public int subIndex = 0;
	/// <summary>
	/// Position in the ten-entry command list of the second "change scene" button. It stays between
	/// 0 and 9 by the same wrap-after-use rule.
	/// </summary>
	public int backgroundIndex = 0;
	/// <summary>
	/// Four entries, and its Length of 4 bounds the two face cycles. test_change_text reads entries
	/// 0 to 3 as text image filenames.
	/// </summary>
	string[] facePaths = new string[]{
		"/Users/devuser/facedata/0_t.png","/Users/devuser/facedata/1_t.png","/Users/devuser/facedata/2_t.png","/Users/devuser/facedata/3_t.png"
	};
	/// <summary>
	/// Seven id strings. The friend buttons send them as facePath with facetype "2", and
	/// test3_changeface uses the first five. Length 7 bounds both friend cycles.
	/// </summary>
	string[] friend = new string[] {
		"532ea6986be161-74523000-2e08",
		"5330f799057093-19093820-73d9",
		"53300224afd903-83240855-a440",
		"533432644412e9-02177329-0a9f",
		"53310831a03555-83112320-5649",
		"53382c98056fa0-83181750-881d",
		"533bc37b484361-47405971-e989"
	};

	/// <summary>
	/// Cycles 0 to 6 over friend. It is read by the button labelled "right friend", which targets
	/// user "1".
	/// </summary>
	private int leftFrinedIndex = 0;
	/// <summary>
	/// Cycles 0 to 6 over friend. It is read by the button labelled "left friend", which targets
	/// user "2".
	/// </summary>
	private int rightFriendIndex = 0;
	/// <summary>
	/// Cycles 0 to 3, bounded by facePaths.Length. It is read by the button labelled "right face"
	/// for user "1", which sends the number itself rather than a path.
	/// </summary>
	private int leftIndex = 0;
	/// <summary>
	/// Same 0 to 3 cycle. It is read by the button labelled "left face" for user "2".
	/// </summary>
	private int rightIndex = 0;
	/// <summary>
	/// Only passes the page title "Share" to the DebugMenu base constructor.
	/// </summary>
	public DebugForShare():base("Share"){
		
	}
	
	/// <summary>
	/// Immediate-mode GUI, so the whole method runs again for every GUI event. GUI.Button returns
	/// true only on the event where a click completes, so each block body runs once per click.
	/// Buttons sit in rows: within a row left grows by ButtonWidth per button, and at a new row
	/// left goes back to 0 and top grows by one.
	/// </summary>
	public override void OnGui(){
		// Horizontal pixel offset of the next button within the current row.
		int left = 0;
		// Row counter, starting at 11, so the first row is drawn at y = 11 × ButtonHeight. The
		// eleven rows use top values 11 through 21. For example, the sixth button of this row
		// lands at x = 5 × ButtonWidth.
		int top = 11;
		//1
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "Single")){
			// Message is cast to int so the state appears as a bare number. The keys are
			// single-quoted exactly as typed, and the string goes to ChangeState unchanged.
			string data = "{'state':" + (int)Message.CAMERA_SINGLE_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);		
		}
		// Shifts the next button one width to the right; every block in a row is followed by this
		// same step.
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "Multi")){
			string data = "{'state':" + (int)Message.CAMERA_MULTI_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "dress")){
			string data = "{'state':" + (int)Message.DRESS_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "photo")){
			string data = "{'state':" + (int)Message.PHOTOBOOTH_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
		}
		left += DebugMenu.ButtonWidth;
		
		// Adds a bubble for user 1 using two texture paths from the resource manager.
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "addBubble1")){
			ResourceManager resource = FrameworkManager.Instance.mResourceManager;
			// getCustomPhotoTexture is called with ("1", 11) for the text image and ("1", 12) for
			// the second image. Both returned strings are pasted between single quotes. user_id
			// goes in as a bare number, while bubble_id is the quoted string '0'.
			string data = "{'user_id':" + 1 + ",'bubble_id':'0','textimagefilepath':'" + resource.getCustomPhotoTexture("1", 11) + "','helfImageFilePath':'" + resource.getCustomPhotoTexture("1", 12) + "'}";
			XcodeToUnity.Instance.ShowTextBubble(data);
		}
		left += DebugMenu.ButtonWidth;
		
		// Same bubble command for user 2, with both texture paths looked up under "2".
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "addBubble2")){
			ResourceManager resource = FrameworkManager.Instance.mResourceManager;
			string data = "{'user_id':" + 2 + ",'bubble_id':'0','textimagefilepath':'" + resource.getCustomPhotoTexture("2", 11) + "','helfImageFilePath':'" + resource.getCustomPhotoTexture("2", 12) + "'}";
			XcodeToUnity.Instance.ShowTextBubble(data);
		}
		
		//2
		left = 0;
		// Starts row two at top 12; left was reset to 0 on the line above.
		top++;
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "setFocus1")){
			// user_id is sent as the quoted string '1' here, unlike the bare number in the bubble
			// commands.
			string data = "{'user_id': '1' }";
			XcodeToUnity.Instance.SetClickUser(data);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "setFocus2")){
			string data = "{'user_id': '2' }";
			XcodeToUnity.Instance.SetClickUser(data);
		}
		left += DebugMenu.ButtonWidth;
		
		
		// This row has two pairs of buttons labelled "change 11" and "change 12". The first pair
		// sends AddCharacter for user '2' with is_local_user 'true'; the second pair does the same
		// for user '1' with 'false'. character_id is a bare 11 or 12.
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "change 11")){
			string data = "{'user_id': '2', 'is_local_user':'true','character_id':11 }";
			XcodeToUnity.Instance.AddCharacter(data);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "change 12")){
			string data = "{'user_id': '2', 'is_local_user':'true','character_id':12 }";
			XcodeToUnity.Instance.AddCharacter(data);
		}
		left += DebugMenu.ButtonWidth;
		
		
		// Second "change 11", for user '1' marked as not local.
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "change 11")){
			string data = "{'user_id': '1', 'is_local_user':'false','character_id':11 }";
			XcodeToUnity.Instance.AddCharacter(data);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "change 12")){
			string data = "{'user_id': '1', 'is_local_user':'false','character_id':12 }";
			XcodeToUnity.Instance.AddCharacter(data);
		}
		
		left = 0;
		// Row three at top 13.
		top++;
		//3
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "test")){
			// Started through FrameworkManager.Instance.StartCoroutine, so the run is owned by
			// that object. Each click starts another independent run, so two quick clicks overlap
			// and both call VideoRecordStart.
			FrameworkManager.Instance.StartCoroutine(test_forRecordMutiAndSingleAction());
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "photo 1")){
			// photo_ids is a quoted string, so one id is sent as '3'.
			string data = "{'photo_ids':'3'}";
			XcodeToUnity.Instance.PlayPhotoAnimation(data);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "change scene")){
			// Uses the same texture path that addBubble2 uses for its text image, here as a
			// background path.
			string path = FrameworkManager.Instance.mResourceManager.getCustomPhotoTexture("2", 11);
			string data = "{'bgpath':'" + path + "'}";
			XcodeToUnity.Instance.SetBackGraound(data);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "cancel")){
			// Commands with no payload get string.Empty; the same pattern is used by every such
			// button in this page.
			XcodeToUnity.Instance.CancelVideo(string.Empty);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "shop")){
			// Switches to the shop state using the same hand-built state message as row one.
			string data = "{'state':" + (int)Message.SHOP_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
		}
		
		left = 0;
		// Row four at top 14.
		top++;
		//4
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "init")){
			IDictionary<string, string> data = new Dictionary<string, string>();
			// Every value is a string, so the serialized object has only string fields. The screen
			// sizes are turned into strings with "" + int; for example, a width of 1024 becomes
			// "1024".
			data.Add("dbpath",FrameworkManager.DB_FOLDER);
			data.Add("packagepath",FrameworkManager.PACKAGE_FOLDER);
			data.Add("custom_scene_path",FrameworkManager.CUSTOM_SCENE);
			data.Add("screenwidth",""+Screen.width);
			data.Add("screenheight",""+Screen.height);
			// JsonWriter produces real double-quoted JSON here, unlike the hand-built
			// single-quoted strings elsewhere in this page.
			XcodeToUnity.Instance.InitResourceManager(JsonWriter.Serialize(data));
			
			// A fresh dictionary is created so the subtitle object carries only its own key and
			// none of the init keys.
			data = new Dictionary<string, string>();
			data.Add("subtitle","12345");
			XcodeToUnity.Instance.SetSubTitle(JsonWriter.Serialize(data));
			
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "pause")){
			XcodeToUnity.Instance.FramePause(string.Empty);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "resume")){
			XcodeToUnity.Instance.FrameResume(string.Empty);
		}
		left += DebugMenu.ButtonWidth;
		
		// startRecord, stopRecord and play in this row form one manual sequence: start capturing,
		// stop, then play back what was recorded.
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "startRecord")){
			XcodeToUnity.Instance.StartRecordProcess(string.Empty);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "stopRecord")){
			XcodeToUnity.Instance.StopRecordProcess(string.Empty);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "play")){
			XcodeToUnity.Instance.PlayRecordData(string.Empty);
		}
		
		//5
		top++;
		left = 0;
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "clear data")){
			// Clears recorded clips. Buttons that index mRecordDataList need new recordings after
			// this.
			XcodeToUnity.Instance.ClearVideoClip(string.Empty);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "set caption")){
			// The captions array is rebuilt on every click; only its eleven entries and subIndex
			// decide what is shown.
			string[] captions = new string[11]{"test 1","test 2","test 3","test 4","test 5","test 6","test 7","test 8","test 9","test 10","test 11"};
				                             
			// Sets SubTitle directly on the video framework instead of going through XcodeToUnity.
			FrameworkManager.Instance.mVideoFramework.SubTitle = captions[subIndex];
			// Increment after use and wrap. After "test 11" at index 10 is shown, subIndex becomes
			// 11, which equals Length, so it goes back to 0.
			subIndex++;
			if(subIndex == captions.Length)
				subIndex = 0;
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "change scene")){
			// Ten commands alternating between a background image path and scene id 1.
			string[] backgroundCommands = new string[]{
				"{'bgpath':'/Users/devuser/customphoto/2_ch011_t.png'}",
				"{'scene_id':'1'}",
				"{'bgpath':'/Users/devuser/customphoto/2_ch011_t.png'}",
				"{'scene_id':'1'}",
				"{'bgpath':'/Users/devuser/customphoto/2_ch011_t.png'}",
				"{'scene_id':'1'}",
				"{'bgpath':'/Users/devuser/customphoto/2_ch011_t.png'}",
				"{'scene_id':'1'}",
				"{'bgpath':'/Users/devuser/customphoto/2_ch011_t.png'}",
				"{'scene_id':'1'}"
			};
			
			// A command is routed by whether its text contains "scene_id". Even indexes hold
			// bgpath and go to SetBackGraound; odd indexes go to ChangeScene. Clicks therefore
			// alternate image background, scene, image background, and so on.
			if(!backgroundCommands[backgroundIndex].Contains("scene_id"))
				XcodeToUnity.Instance.SetBackGraound(backgroundCommands[backgroundIndex]);
			else
				XcodeToUnity.Instance.ChangeScene(backgroundCommands[backgroundIndex]);
			
			// Same increment-and-wrap as the caption cycle: after index 9 the index returns to 0.
			backgroundIndex++;
			if(backgroundIndex == backgroundCommands.Length)
				backgroundIndex = 0;
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "getInfo")){
			XcodeToUnity.Instance.GetVideoRecordInfo(string.Empty);
		}
		left += DebugMenu.ButtonWidth;
		
		// RePlay and "stop play" work on the recorded data, like "play" in the row above.
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "RePlay")){
			XcodeToUnity.Instance.RePlay(string.Empty);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "stop play")){
			XcodeToUnity.Instance.StopPlayRecordData(string.Empty);
		}
		
		//6
		top++;
		left = 0;
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "makeRecod")){
			XcodeToUnity.Instance.MakeRecordVideo(string.Empty);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "cancelRecod")){
			XcodeToUnity.Instance.CancelRecordVideo(string.Empty);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "Record String ")){
			// Dumps the record list through its ToString at error log level.
			Log.E("record = " + FrameworkManager.Instance.mVideoFramework.mRecordDataList.ToString());
		}
		left += DebugMenu.ButtonWidth;
		
		// The id is taken from the clip currently at index 2, then that clip is moved by id to
		// position 0. GetByIndex(2) needs at least three clips in the list.
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "mov 2 0")){
			RecordDataList recordDataList  = FrameworkManager.Instance.mVideoFramework.mRecordDataList;
			string id = recordDataList.GetByIndex(2).mRecordDataId;
			FrameworkManager.Instance.mVideoFramework.mRecordDataList.Move(id, 0);
		}
		left += DebugMenu.ButtonWidth;
		
		// Same lookup as the button before, moving the third clip to position 1.
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "move 2 1")){
			RecordDataList recordDataList  = FrameworkManager.Instance.mVideoFramework.mRecordDataList;
			string id = recordDataList.GetByIndex(2).mRecordDataId;
			FrameworkManager.Instance.mVideoFramework.mRecordDataList.Move(id, 1);
		}
		left += DebugMenu.ButtonWidth;
		
		// Same lookup, targeting position 3. It uses the local recordDataList reference, which is
		// the same list object the previous buttons reach through the full path.
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "move 2 3")){
			RecordDataList recordDataList  = FrameworkManager.Instance.mVideoFramework.mRecordDataList;
			string id = recordDataList.GetByIndex(2).mRecordDataId;
			recordDataList.Move(id, 3);
		}
		
		//7
		top++;
		left = 0;
		// Enter and leave the record editor, with no payload.
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "EnterPlayRecord")){
			XcodeToUnity.Instance.EnterRecordEditor(string.Empty);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "LeavePlayRecord")){
			XcodeToUnity.Instance.LeaveRecordEditor(string.Empty);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "set clip")){
			RecordDataList recordDataList  = FrameworkManager.Instance.mVideoFramework.mRecordDataList;
			int nCount  = recordDataList.Count;
			// The int overload of Random.Range excludes its upper bound, so index runs from 0 to
			// nCount − 1. For example, with four clips the index is one of 0, 1, 2 or 3.
			int index = Random.Range(0, nCount);
			// Focuses one random clip by id.
			string data = "{'clip_id':'" + recordDataList.GetByIndex(index).mRecordDataId + "'}";
			XcodeToUnity.Instance.SetFocusClip(data);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "play clip")){
			RecordDataList recordDataList  = FrameworkManager.Instance.mVideoFramework.mRecordDataList;
			int nCount  = recordDataList.Count;
			int index = Random.Range(0, nCount);
			// Plays from a random clip through the last one. For example, with five clips and
			// index 2, begin is the id at 2 and end is the id at 4.
			string data = "{'begin_id':'" + recordDataList.GetByIndex(index).mRecordDataId + "','end_id':'" + recordDataList.GetByIndex(recordDataList.Count - 1).mRecordDataId + "'}";
			XcodeToUnity.Instance.PlayClip(data);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "framepause")){
			// RePlay runs first so that FramePause acts on the playback just started; both calls
			// happen in the same click.
			XcodeToUnity.Instance.RePlay(string.Empty);
			XcodeToUnity.Instance.FramePause(string.Empty);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "first clip")){
			XcodeToUnity.Instance.SetFirstClipPause(string.Empty);
		}
		
		//8
		top++;
		left = 0;
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "play all clip ")){
			RecordDataList recordDataList  = FrameworkManager.Instance.mVideoFramework.mRecordDataList;
			// Covers the whole list, from index 0 through Count − 1, and logs the string before
			// sending it.
			string data = "{'begin_id':'" + recordDataList.GetByIndex(0).mRecordDataId + "','end_id':'" + recordDataList.GetByIndex(recordDataList.Count - 1).mRecordDataId + "'}";
			
			Log.E("json = " + data);
			XcodeToUnity.Instance.PlayClip(data);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "play clip")){
			RecordDataList recordDataList  = FrameworkManager.Instance.mVideoFramework.mRecordDataList;
			int nCount  = recordDataList.Count;
			int index = Random.Range(0, nCount);
			// begin_id and end_id come from the same random index, so exactly one clip is played.
			string data = "{'begin_id':'" + recordDataList.GetByIndex(index).mRecordDataId + "','end_id':'" + recordDataList.GetByIndex(index).mRecordDataId + "'}";
			XcodeToUnity.Instance.PlayClip(data);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "debug clip")){
			// Fixed playback order by list index. The largest entry is 5, so the list must hold at
			// least six clips.
			int[] clipOrder  = new int[]{2,1,3,5,0,4};
			RecordDataList recordDataList  = FrameworkManager.Instance.mVideoFramework.mRecordDataList;
			string clips = string.Empty;
			// Builds a comma-separated id list in clipOrder sequence, adding a comma only once the
			// string is non-empty. For example, ids a to f at indexes 0 to 5 give "c,b,d,f,e,a".
			for(int index = 0 ; index < clipOrder.Length ; index ++)
			{
				if(clips.Length > 0)
					clips += ",";
				clips += recordDataList.GetByIndex(clipOrder[index]).mRecordDataId;
			}
				
			// The whole list is sent as one quoted string value under clip_ids, not as a JSON
			// array.
			string data = "{'clip_ids':'" + clips + "'}";
			XcodeToUnity.Instance.SetCurrentMovieClipArray(data);
		}
		
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "time free")){
			// timeScale 0 freezes scaled time. WaitForSeconds in the coroutines of this class
			// counts scaled time, so any of them waiting at that point stalls. Nothing in this
			// page sets timeScale back.
			Time.timeScale = 0;
		}
		left += DebugMenu.ButtonWidth;
		
		// Round-trip check of JsonWriter and JsonReader that only writes to the log.
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "jsontest")){
			IDictionary<string ,object> json = new Dictionary<string, object>();
			IDictionary<string, object> resource = new Dictionary<string, object>();
			resource.Add("AnimationIds", "1,2,3,4,5,6,7,8,9");
			resource.Add("AvatarIds", "1,2,3,4,5,6,7,8,9");
			
			
			json.Add("Resources", resource);
			
			List<object> list = new List<object>();
			
			// The list holds the same dictionary instance three times.
			list.Add(resource);
			list.Add(resource);
			list.Add(resource);
			
			json.Add("RecordList", list);
			
			string jsonStr = JsonWriter.Serialize(json);
			Log.E("json = " + jsonStr);
			
			// The deserialized result is untyped and is cast back to a string-keyed dictionary.
			json = (IDictionary<string ,object>)JsonReader.Deserialize(jsonStr);
			
			
			// Reads Resources back from the parsed data, not from the original dictionary.
			resource = (IDictionary<string, object>)json["Resources"];
			
			foreach(KeyValuePair<string, object> pair in resource)
			{
				Log.E(pair.Key + "=" + pair.Value.ToString());
			}
			
			
			Log.E(json["RecordList"].ToString());
			// The cast expects the reader to return RecordList as an array of dictionaries. If it
			// returns another shape, the cast throws InvalidCastException.
			IDictionary<string,object>[]  recordList = (IDictionary<string,object>[])json["RecordList"];
			
			Log.E("list count = " + recordList.Length);
			for(int j=0 ; j < recordList.Length ; j++){
				foreach(KeyValuePair<string, object> pair in recordList[j])
				{
					Log.E(pair.Key + "=" + pair.Value.ToString());
				}
			}
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "export Test")){
			// Export request with draft "0" and a fixed absolute path. The second "export Test" in
			// row nine sends draft "1".
			IDictionary<string ,object> json = new Dictionary<string, object>();
			
			json.Add("draft","0");
			json.Add("path","/Users/devuser/Drift/1234");
			string jsonStr = JsonWriter.Serialize(json);
			XcodeToUnity.Instance.ExportRenderScript(jsonStr);
		}
		
		//9
		top++;
		// Row nine at top 19.
		left = 0;
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "createNew")){
			IDictionary<string ,object> json = new Dictionary<string, object>();
			
			// Builds the work folder as MyDocuments plus "/Drift/1234".
			string WORK_FOLDER = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);    
			WORK_FOLDER = WORK_FOLDER + "/Drift/1234";
			// Directory.CreateDirectory also creates any missing parent folders and does nothing
			// if the folder already exists, so repeated clicks are harmless.
			System.IO.Directory.CreateDirectory(WORK_FOLDER);
			
			json.Add("folder",WORK_FOLDER);
			json.Add("draft","false");
			// Sends the created folder with draft as the text "false"; the export buttons use "0"
			// and "1" for their draft field.
			XcodeToUnity.Instance.SetWorkFolder(JsonWriter.Serialize(json));
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "right face")){
			IDictionary<string ,object> json = new Dictionary<string, object>();
			json.Add("user_id", "1");
			// Sends the index itself as text, such as "2", not the path stored in facePaths[2].
			// facetype "0" goes with these numbered faces.
			json.Add("facePath", "" + leftIndex);
			json.Add("facetype", "0");
			
			string jsonStr = JsonWriter.Serialize(json);
			
			XcodeToUnity.Instance.ResetCharacterFace(jsonStr);
			// Wraps after index 3, because facePaths has four entries.
			leftIndex ++;
			if(leftIndex == facePaths.Length)
				leftIndex = 0;
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "left face")){
			IDictionary<string ,object> json = new Dictionary<string, object>();
			json.Add("user_id", "2");
			json.Add("facePath", "" + rightIndex);
			json.Add("facetype", "0");
			
			string jsonStr = JsonWriter.Serialize(json);
			
			XcodeToUnity.Instance.ResetCharacterFace(jsonStr);
			rightIndex ++;
			if(rightIndex == facePaths.Length)
				rightIndex = 0;
		}
		left += DebugMenu.ButtonWidth;
		
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "right friend")){
			IDictionary<string ,object> json = new Dictionary<string, object>();
			json.Add("user_id", "1");
			// Sends a friend id string as facePath with facetype "2".
			json.Add("facePath", "" + friend[leftFrinedIndex]);
			json.Add("facetype", "2");
			
			string jsonStr = JsonWriter.Serialize(json);
			
			XcodeToUnity.Instance.ResetCharacterFace(jsonStr);
			// Wraps after index 6, the last of the seven friend ids.
			leftFrinedIndex ++;
			if(leftFrinedIndex == friend.Length)
				leftFrinedIndex = 0;
			
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "left friend")){
			IDictionary<string ,object> json = new Dictionary<string, object>();
			json.Add("user_id", "2");
			json.Add("facePath", "" + friend[rightFriendIndex]);
			json.Add("facetype", "2");
			
			string jsonStr = JsonWriter.Serialize(json);
			
			XcodeToUnity.Instance.ResetCharacterFace(jsonStr);
			rightFriendIndex ++;
			if(rightFriendIndex == friend.Length)
				rightFriendIndex = 0;
		}
		left += DebugMenu.ButtonWidth;
		
		// Same export request as row four, but with draft "1".
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "export Test")){
			IDictionary<string ,object> json = new Dictionary<string, object>();
			
			json.Add("draft","1");
			json.Add("path","/Users/devuser/Drift/1234");
			string jsonStr = JsonWriter.Serialize(json);
			XcodeToUnity.Instance.ExportRenderScript(jsonStr);
		}
		
		//10
		top ++;
		left = 0;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "enter reply")){
			IDictionary<string ,object> json = new Dictionary<string, object>();
			json.Add("isText", "1");
			// inboxdata is itself a JSON text stored as a string value, so the serializer escapes
			// its inner quotes instead of nesting an object.
			json.Add("inboxdata", "{\"state\":\"8\",\"rightAnimation\":\"299\",\"focus\":\"2\",\"leftAnimation\":\"299\",\"titlePosition\":\"0,0,0\"}");
			string jsonStr = JsonWriter.Serialize(json);
			
			// isText "1" marks the reply as text; "make replay" below sends "0" with an empty
			// caption.
			XcodeToUnity.Instance.MakeReply(jsonStr);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "create text")){
			IDictionary<string ,object> json = new Dictionary<string, object>();
			// Sets caption text from an image file, with text_attrib "1".
			json.Add("filename", "/Users/devuser/textEditor/1404958568_p.png");
			json.Add("text_attrib", "1");
			json.Add("caption", "123");
			string jsonStr = JsonWriter.Serialize(json);
			
			XcodeToUnity.Instance.SetTextWithFilename(jsonStr);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "make replay")){
			IDictionary<string ,object> json = new Dictionary<string, object>();
			// Same inbox layout as "enter reply", but with animation 294 on both sides and an
			// empty caption.
			string str = "{\"state\":\"8\",\"caption\":\"\",\"focus\":\"2\",\"leftAnimation\":\"294\",\"rightAnimation\":\"294\",\"titlePosition\":\"0,0,0\"}";
			json.Add("isText", "0");
			json.Add("inboxdata", str);
			string jsonStr = JsonWriter.Serialize(json);
			
			XcodeToUnity.Instance.MakeReply(jsonStr);
		}
		left += DebugMenu.ButtonWidth;
		
		
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "set trans")){
			
			
			// Works on the text property directly: it makes the text visible and gives it a
			// transparent background.
			TextProperty textProperty = FrameworkManager.Instance.mVideoFramework.mTextProperty;
			textProperty.isTextVisible = true;
			
			// SetPixels32 replaces every pixel of the texture, so the array length must equal
			// width × height. This one-entry array therefore fits only a 1 × 1 texture.
			// Color32(0,0,0,0) is fully transparent black.
			Color32[] pixel = new Color32[1];
			pixel[0] = new Color32(0,0,0,0);
			textProperty.mTransparentBackground.SetPixels32(pixel);
			// Apply uploads the changed pixels to the GPU; without it the new colour would not be
			// drawn.
			textProperty.mTransparentBackground.Apply();
			
			// Puts the updated transparent texture onto the text object.
			textProperty.ChangeTexture(textProperty.mTextObject, textProperty.mTransparentBackground);
		}
		left += DebugMenu.ButtonWidth;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "import test")){
			IDictionary<string ,object> json = new Dictionary<string, object>();
			
			// Creates the same Documents work folder as "createNew".
			string WORK_FOLDER = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
			WORK_FOLDER = WORK_FOLDER + "/Drift/1234";
			System.IO.Directory.CreateDirectory(WORK_FOLDER);
			
			// Sends an empty string as the folder, unlike "createNew", which sends the folder path
			// it just created.
			json.Add("folder",string.Empty);
			json.Add("draft","false");
			XcodeToUnity.Instance.SetWorkFolder(JsonWriter.Serialize(json));
		}
		
		//11
		top ++;
		left = 0;
		
		if(GUI.Button(new Rect(left, DebugMenu.ButtonHeight * top, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "text show")){
			IDictionary<string ,object> json = new Dictionary<string, object>();
			// Reads the current visibility and sends its opposite as "1" or "0". This button does
			// not change isTextVisible itself, so the next click reads whatever SetTextShow left
			// there.
			bool isshow = FrameworkManager.Instance.mVideoFramework.mTextProperty.isTextVisible;
			
			isshow = !isshow;
			json.Add("isshow", isshow ? "1" : "0");
			XcodeToUnity.Instance.SetTextShow(JsonWriter.Serialize(json));
		}
		
		
	}
	

	
	/// <summary>
	/// Records about six seconds: animation 13, then after three seconds animation 34, for user 2
	/// and character 11. It then stops and opens the record editor. Recording starts before the
	/// first animation so the switch is captured.
	/// </summary>
	IEnumerator test_forRecordMutiAndSingleAction()
	{
		FrameworkManager.Instance.mVideoFramework.VideoRecordStart();
		string data = "{'user_id':'2','character_id':'11','animation_id':'13'}";			
		XcodeToUnity.Instance.PlayAnimation(data);
		yield return new WaitForSeconds(3f);
		// Logged at error level so the animation switch stands out in the log.
		Debug.LogError("change animation!!!!");
		data = "{'user_id':'2','character_id':'11','animation_id':'34'}";
		XcodeToUnity.Instance.PlayAnimation(data);
		yield return new WaitForSeconds(3f);
		FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
		// The editor is entered only after VideoRecordStop, so it sees the finished recording.
		XcodeToUnity.Instance.EnterRecordEditor(string.Empty);
		
	}
	
	
	/// <summary>
	/// Same six-second script as the method above, but it ends by playing the recording instead of
	/// opening the editor.
	/// </summary>
	IEnumerator test_forRecordMutiAndSingleAction1()
	{
		FrameworkManager.Instance.mVideoFramework.VideoRecordStart();
		string data = "{'user_id':'2','character_id':'11','animation_id':'13'}";			
		XcodeToUnity.Instance.PlayAnimation(data);
		yield return new WaitForSeconds(3f);
		data = "{'user_id':'2','character_id':'11','animation_id':'34'}";
		XcodeToUnity.Instance.PlayAnimation(data);
		yield return new WaitForSeconds(3f);
		FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
		XcodeToUnity.Instance.PlayRecordData(string.Empty);
	}
	
	/// <summary>
	/// Switches single, multi, single, multi, one second apart. Unlike the hand-built messages, the
	/// state here is a quoted string, because the dictionary values are strings; for example "" +
	/// value turns the number into text.
	/// </summary>
	IEnumerator test_single_and_multi()
	{
		IDictionary<string ,string> json = new Dictionary<string, string>();
		json.Add("state","" + (int)Message.CAMERA_SINGLE_INFO);
		XcodeToUnity.Instance.ChangeState(JsonWriter.Serialize(json));
		yield return new WaitForSeconds(1);

		json = new Dictionary<string, string>();
		json.Add("state","" + (int)Message.CAMERA_MULTI_INFO);
		XcodeToUnity.Instance.ChangeState(JsonWriter.Serialize(json));
		yield return new WaitForSeconds(1);
		
		json = new Dictionary<string, string>();
		json.Add("state","" + (int)Message.CAMERA_SINGLE_INFO);
		XcodeToUnity.Instance.ChangeState(JsonWriter.Serialize(json));
		yield return new WaitForSeconds(1);

		json = new Dictionary<string, string>();
		json.Add("state","" + (int)Message.CAMERA_MULTI_INFO);
		XcodeToUnity.Instance.ChangeState(JsonWriter.Serialize(json));
		yield return new WaitForSeconds(1);
	}
	
	/// <summary>
	/// Captions four text images from facePaths. Each change is hidden, swapped and shown again,
	/// and the recording runs from the first wait to the end, roughly nine seconds.
	/// </summary>
	IEnumerator test_change_text()
	{
		IDictionary<string, string> hidedata = new Dictionary<string, string>();
		hidedata.Add("isshow", "0");
		// The hide and show messages are serialized once and reused for every step.
		string hidestring = JsonWriter.Serialize(hidedata);
		
		IDictionary<string, string> showdata = new Dictionary<string, string>();
		showdata.Add("isshow", "1");
		string showstring = JsonWriter.Serialize(showdata);
		
		// Text starts hidden before the first image is loaded.
		XcodeToUnity.Instance.SetTextShow(hidestring);

		IDictionary<string, string> data = new Dictionary<string, string>();
		data.Add("filename", facePaths[0]);
		data.Add("text_attrib", "1");
		data.Add("caption", "1");
		XcodeToUnity.Instance.SetTextShow(hidestring);
		XcodeToUnity.Instance.SetTextWithFilename(JsonWriter.Serialize(data));
		// Showing after SetTextWithFilename makes the new image appear only once it has been set.
		XcodeToUnity.Instance.SetTextShow(showstring);
		
		yield return new WaitForSeconds(1);
		// Recording starts one second after the first text is shown, so that text is already
		// visible when capture begins.
		FrameworkManager.Instance.mVideoFramework.VideoRecordStart();
		
		yield return new WaitForSeconds(2);
		data = new Dictionary<string, string>();
		data.Add("filename", facePaths[1]);
		data.Add("text_attrib", "1");
		data.Add("caption", "1");
		XcodeToUnity.Instance.SetTextShow(hidestring);
		XcodeToUnity.Instance.SetTextWithFilename(JsonWriter.Serialize(data));
		XcodeToUnity.Instance.SetTextShow(showstring);
		
		
		yield return new WaitForSeconds(2);
		data = new Dictionary<string, string>();
		data.Add("filename", facePaths[2]);
		data.Add("text_attrib", "1");
		data.Add("caption", "1");
		XcodeToUnity.Instance.SetTextShow(hidestring);
		XcodeToUnity.Instance.SetTextWithFilename(JsonWriter.Serialize(data));
		XcodeToUnity.Instance.SetTextShow(showstring);
		
		
		yield return new WaitForSeconds(2);
		data = new Dictionary<string, string>();
		data.Add("filename", facePaths[3]);
		data.Add("text_attrib", "1");
		data.Add("caption", "1");
		XcodeToUnity.Instance.SetTextShow(hidestring);
		XcodeToUnity.Instance.SetTextWithFilename(JsonWriter.Serialize(data));
		XcodeToUnity.Instance.SetTextShow(showstring);
		
		
		yield return new WaitForSeconds(2);
		// Stops after the fourth image has been visible for two seconds.
		FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
		Log.E("=======set end=======");
	}
	
	
	
	/// <summary>
	/// Records text visibility toggling hide, show, hide, show at two-second intervals, about eight
	/// seconds in all.
	/// </summary>
	IEnumerator test_textrecord()
	{
		// Fixes the frame rate at 30 for the rest of the run; it is not restored afterwards.
		Application.targetFrameRate = 30;
		
		IDictionary<string, string> data = new Dictionary<string, string>();
		data.Add("filename", "/Users/devuser/textEditor/1403535696_p.png");
		data.Add("text_attrib", "1");
		data.Add("caption", "1");
		XcodeToUnity.Instance.SetTextWithFilename(JsonWriter.Serialize(data));
		
		// A short pause lets the text settle before capture starts.
		yield return new WaitForSeconds(0.1f);
		
		FrameworkManager.Instance.mVideoFramework.VideoRecordStart();
		
		data = new Dictionary<string, string>();
		data.Add("isshow", "0");
		XcodeToUnity.Instance.SetTextShow(JsonWriter.Serialize(data));
		yield return new WaitForSeconds(2);
		
		data = new Dictionary<string, string>();
		data.Add("isshow", "1");
		XcodeToUnity.Instance.SetTextShow(JsonWriter.Serialize(data));
		yield return new WaitForSeconds(2);
		
		data = new Dictionary<string, string>();
		data.Add("isshow", "0");
		XcodeToUnity.Instance.SetTextShow(JsonWriter.Serialize(data));
		yield return new WaitForSeconds(2);
		
		data = new Dictionary<string, string>();
		data.Add("isshow", "1");
		XcodeToUnity.Instance.SetTextShow(JsonWriter.Serialize(data));
		yield return new WaitForSeconds(2);
		
		FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
		Log.E("=======set end=======");
	}
	
	/// <summary>
	/// Three separate two-second recordings, each with its own text image, loaded half a second
	/// before recording starts. text_attrib uses the colon-separated form "1:2:3".
	/// </summary>
	IEnumerator test_textrecord_defaultProperty()
	{
		Application.targetFrameRate = 30;
		
		IDictionary<string, string> data = new Dictionary<string, string>();
		data.Add("filename", "/Users/devuser/textEditor/1403535696_p.png");
		data.Add("text_attrib", "1:2:3");
		data.Add("caption", "1");
		XcodeToUnity.Instance.SetTextWithFilename(JsonWriter.Serialize(data));
		
		yield return new WaitForSeconds(0.5f);
		
		FrameworkManager.Instance.mVideoFramework.VideoRecordStart();

		yield return new WaitForSeconds(2);
		// Stopping here closes one recording before the next text is set, so each text lands in
		// its own recording.
		FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
		
		data = new Dictionary<string, string>();
		data.Add("filename", "/Users/devuser/textEditor/1403535640_p.png");
		data.Add("text_attrib", "1:2:3");
		data.Add("caption", "1");
		XcodeToUnity.Instance.SetTextWithFilename(JsonWriter.Serialize(data));
		
		yield return new WaitForSeconds(0.5f);
		
		FrameworkManager.Instance.mVideoFramework.VideoRecordStart();
		
		yield return new WaitForSeconds(2);
		FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
		
		data = new Dictionary<string, string>();
		data.Add("filename", "/Users/devuser/textEditor/1403535666_p.png");
		data.Add("text_attrib", "1:2:3");
		// The third recording uses the two-character caption "12".
		data.Add("caption", "12");
		XcodeToUnity.Instance.SetTextWithFilename(JsonWriter.Serialize(data));
		
		yield return new WaitForSeconds(0.5f);
		
		FrameworkManager.Instance.mVideoFramework.VideoRecordStart();
		
		yield return new WaitForSeconds(2);
		FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
		Log.E("=======set end=======");
	}
	
	/// <summary>
	/// Four state changes, one frame apart, with no recording.
	/// </summary>
	IEnumerator testrecord()
	{
		string data = "{'state':" + (int)Message.CAMERA_SINGLE_INFO + "}";
		XcodeToUnity.Instance.ChangeState(data);
		
		
		// WaitForEndOfFrame resumes after the current frame has rendered, so each change lands in
		// a later frame.
		yield return new WaitForEndOfFrame();
		data = "{'state':" + (int)Message.CAMERA_MULTI_INFO + "}";
		XcodeToUnity.Instance.ChangeState(data);
		
		yield return new WaitForEndOfFrame();
		data = "{'state':" + (int)Message.CAMERA_SINGLE_INFO + "}";
		XcodeToUnity.Instance.ChangeState(data);
		
		yield return new WaitForEndOfFrame();
		data = "{'state':" + (int)Message.CAMERA_MULTI_INFO + "}";
		XcodeToUnity.Instance.ChangeState(data);
	}
	

	
	/// <summary>
	/// Records six animations on user "2", half a second each, for about three seconds. The second
	/// argument steps from 1 to 6 while the first and third stay "2" and 11.
	/// </summary>
	IEnumerator test3(){
		Application.targetFrameRate = 30;
		
		FrameworkManager.Instance.mVideoFramework.VideoRecordStart();
		FrameworkManager.Instance.mVideoFramework.SetAnimation("2", 1,11);
		yield return new WaitForSeconds(0.5f);
		FrameworkManager.Instance.mVideoFramework.SetAnimation("2", 2,11);
		yield return new WaitForSeconds(0.5f);
		FrameworkManager.Instance.mVideoFramework.SetAnimation("2", 3,11);
		yield return new WaitForSeconds(0.5f);
		FrameworkManager.Instance.mVideoFramework.SetAnimation("2", 4,11);
		yield return new WaitForSeconds(0.5f);
		
		FrameworkManager.Instance.mVideoFramework.SetAnimation("2", 5,11);
		yield return new WaitForSeconds(0.5f);
		FrameworkManager.Instance.mVideoFramework.SetAnimation("2", 6,11);
		yield return new WaitForSeconds(0.5f);
		
		
		
		FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
		
		
		
		Log.E("=======set end=======");
	}
	
	IEnumerator test3_changeface(){
		
		// Takes the current focus character of user "2" once. Every SetFace below targets that
		// same object, even if the focus changes during the run.
		Character left = FrameworkManager.Instance.mCharacterManager.mUsers["2"].mFocusCharacter;
		
		Application.targetFrameRate = 30;
		
		// Twelve face changes on the same character, 0.2 s apart. It covers local faces 0 to 3,
		// BravenixStar 0 to 3, and the first five friend ids.
		FrameworkManager.Instance.mVideoFramework.VideoRecordStart();
		FrameworkManager.Instance.mVideoFramework.SetFace(left, Character.FaceType.LocalFace, "0");
		yield return new WaitForSeconds(0.2f);
		FrameworkManager.Instance.mVideoFramework.SetFace(left, Character.FaceType.LocalFace, "1");
		yield return new WaitForSeconds(0.2f);
		FrameworkManager.Instance.mVideoFramework.SetFace(left, Character.FaceType.LocalFace, "2");
		yield return new WaitForSeconds(0.2f);
		FrameworkManager.Instance.mVideoFramework.SetFace(left, Character.FaceType.LocalFace, "3");
		yield return new WaitForSeconds(0.2f);
		
		FrameworkManager.Instance.mVideoFramework.SetFace(left, Character.FaceType.BravenixStar, "0");
		yield return new WaitForSeconds(0.2f);
		FrameworkManager.Instance.mVideoFramework.SetFace(left, Character.FaceType.BravenixStar, "1");
		yield return new WaitForSeconds(0.2f);
		FrameworkManager.Instance.mVideoFramework.SetFace(left, Character.FaceType.BravenixStar, "2");
		yield return new WaitForSeconds(0.2f);
		FrameworkManager.Instance.mVideoFramework.SetFace(left, Character.FaceType.BravenixStar, "3");
		yield return new WaitForSeconds(0.2f);
		
		
		
		FrameworkManager.Instance.mVideoFramework.SetFace(left, Character.FaceType.Friend, friend[0]);
		yield return new WaitForSeconds(0.2f);
		FrameworkManager.Instance.mVideoFramework.SetFace(left, Character.FaceType.Friend, friend[1]);
		yield return new WaitForSeconds(0.2f);
		FrameworkManager.Instance.mVideoFramework.SetFace(left, Character.FaceType.Friend, friend[2]);
		yield return new WaitForSeconds(0.2f);
		FrameworkManager.Instance.mVideoFramework.SetFace(left, Character.FaceType.Friend, friend[3]);
		yield return new WaitForSeconds(0.2f);
		FrameworkManager.Instance.mVideoFramework.SetFace(left, Character.FaceType.Friend, friend[4]);
		yield return new WaitForSeconds(0.2f);
		
		FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
		
		
		
		Log.E("=======set end=======");
	}
	
	
	/// <summary>
	/// Focuses user "2", switches to single video, then steps the user left from x = −0.1 to x =
	/// −1.0 in 0.1 steps, 0.2 seconds apart. Recording starts before the focus change, so about 2.4
	/// seconds are captured.
	/// </summary>
	IEnumerator test3_mov(){
		User user = FrameworkManager.Instance.mCharacterManager.mUsers["2"];
		
		Application.targetFrameRate = 30;
		
		FrameworkManager.Instance.mVideoFramework.VideoRecordStart();
		FrameworkManager.Instance.mCharacterManager.SetFocusObject("2");

		yield return new WaitForSeconds(0.2f);
		FrameworkManager.Instance.mVideoFramework.ChangeState(StateMachine.StateName.SINGLE_VIDEO);
		yield return new WaitForSeconds(0.2f);
		
		
		// SetPos moves the user, and setCharacterPos then passes that user's focus character to
		// the video framework. Each step makes both calls in this order.
		user.SetPos(new Vector3(-0.1f, 0f , 0f));
		FrameworkManager.Instance.mVideoFramework.setCharacterPos(user.mFocusCharacter);
		yield return new WaitForSeconds(0.2f);
		user.SetPos(new Vector3(-0.2f, 0f , 0f));
		FrameworkManager.Instance.mVideoFramework.setCharacterPos(user.mFocusCharacter);
		yield return new WaitForSeconds(0.2f);
		user.SetPos(new Vector3(-0.3f, 0f, 0f));
		FrameworkManager.Instance.mVideoFramework.setCharacterPos(user.mFocusCharacter);
		yield return new WaitForSeconds(0.2f);
		user.SetPos(new Vector3(-0.4f, 0f, 0f));
		FrameworkManager.Instance.mVideoFramework.setCharacterPos(user.mFocusCharacter);
		yield return new WaitForSeconds(0.2f);
		user.SetPos(new Vector3(-0.5f, 0f, 0f));
		FrameworkManager.Instance.mVideoFramework.setCharacterPos(user.mFocusCharacter);
		yield return new WaitForSeconds(0.2f);
		user.SetPos(new Vector3(-0.6f, 0f, 0f));
		FrameworkManager.Instance.mVideoFramework.setCharacterPos(user.mFocusCharacter);
		yield return new WaitForSeconds(0.2f);
		user.SetPos(new Vector3(-0.7f, 0f, 0f));
		FrameworkManager.Instance.mVideoFramework.setCharacterPos(user.mFocusCharacter);
		yield return new WaitForSeconds(0.2f);
		user.SetPos(new Vector3(-0.8f, 0f, 0f));
		FrameworkManager.Instance.mVideoFramework.setCharacterPos(user.mFocusCharacter);
		yield return new WaitForSeconds(0.2f);
		user.SetPos(new Vector3(-0.9f, 0f, 0f));
		FrameworkManager.Instance.mVideoFramework.setCharacterPos(user.mFocusCharacter);
		yield return new WaitForSeconds(0.2f);
		user.SetPos(new Vector3(-1f, 0f, 0f));
		FrameworkManager.Instance.mVideoFramework.setCharacterPos(user.mFocusCharacter);
		yield return new WaitForSeconds(0.2f);
		
		FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
		
		
		
		Log.E("=======set end=======");
	}
	
	/// <summary>
	/// Equips and then unequips foot and body items. The second argument is "1" for the first four
	/// calls and "2" for the last four. There are eight calls half a second apart, about four
	/// seconds recorded.
	/// </summary>
	IEnumerator test3_unEquipt(){
		Application.targetFrameRate = 30;
		
		FrameworkManager.Instance.mVideoFramework.VideoRecordStart();
		FrameworkManager.Instance.mVideoFramework.EquipAccessory("1", "1", "11", (int)Accessory.ItemType.TYPE_FOOT);
		yield return new WaitForSeconds(0.5f);
		FrameworkManager.Instance.mVideoFramework.UnEquipAccessory("1", "1", "11", (int)Accessory.ItemType.TYPE_FOOT);
		yield return new WaitForSeconds(0.5f);
		FrameworkManager.Instance.mVideoFramework.EquipAccessory("1", "1", "11", (int)Accessory.ItemType.TYPE_BODY);
		yield return new WaitForSeconds(0.5f);
		FrameworkManager.Instance.mVideoFramework.UnEquipAccessory("1", "1", "11", (int)Accessory.ItemType.TYPE_BODY);
		yield return new WaitForSeconds(0.5f);
		FrameworkManager.Instance.mVideoFramework.EquipAccessory("1", "2", "11", (int)Accessory.ItemType.TYPE_FOOT);
		yield return new WaitForSeconds(0.5f);
		FrameworkManager.Instance.mVideoFramework.UnEquipAccessory("1", "2", "11", (int)Accessory.ItemType.TYPE_FOOT);
		yield return new WaitForSeconds(0.5f);
		FrameworkManager.Instance.mVideoFramework.EquipAccessory("1", "2", "11", (int)Accessory.ItemType.TYPE_BODY);
		yield return new WaitForSeconds(0.5f);
		FrameworkManager.Instance.mVideoFramework.UnEquipAccessory("1", "2", "11", (int)Accessory.ItemType.TYPE_BODY);
		yield return new WaitForSeconds(0.5f);
		
		FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
		
		
		
		Log.E("=======set end=======");
	}
	
	/// <summary>
	/// Equips foot, body, left hand and right hand, each with second argument "1" then "2", and
	/// never unequips. Eight calls, about four seconds.
	/// </summary>
	IEnumerator test_equipt(){
		Application.targetFrameRate = 30;
		
		FrameworkManager.Instance.mVideoFramework.VideoRecordStart();
		FrameworkManager.Instance.mVideoFramework.EquipAccessory("1", "1", "11", (int)Accessory.ItemType.TYPE_FOOT);
		yield return new WaitForSeconds(0.5f);
		FrameworkManager.Instance.mVideoFramework.EquipAccessory("1", "2", "11", (int)Accessory.ItemType.TYPE_FOOT);
		yield return new WaitForSeconds(0.5f);
		FrameworkManager.Instance.mVideoFramework.EquipAccessory("1", "1", "11", (int)Accessory.ItemType.TYPE_BODY);
		yield return new WaitForSeconds(0.5f);
		FrameworkManager.Instance.mVideoFramework.EquipAccessory("1", "2", "11", (int)Accessory.ItemType.TYPE_BODY);
		yield return new WaitForSeconds(0.5f);
		
		FrameworkManager.Instance.mVideoFramework.EquipAccessory("1", "1", "11", (int)Accessory.ItemType.TYPE_LEFT_HAND);
		yield return new WaitForSeconds(0.5f);
		FrameworkManager.Instance.mVideoFramework.EquipAccessory("1", "2", "11", (int)Accessory.ItemType.TYPE_LEFT_HAND);
		yield return new WaitForSeconds(0.5f);
		
		FrameworkManager.Instance.mVideoFramework.EquipAccessory("1", "1", "11", (int)Accessory.ItemType.TYPE_RIGHT_HAND);
		yield return new WaitForSeconds(0.5f);
		FrameworkManager.Instance.mVideoFramework.EquipAccessory("1", "2", "11", (int)Accessory.ItemType.TYPE_RIGHT_HAND);
		yield return new WaitForSeconds(0.5f);
		
		FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
		
		
		
		Log.E("=======set end=======");
	}
	
	/// <summary>
	/// Records a growing subtitle from "1" to "12345678", one second per step, about eight seconds.
	/// </summary>
	IEnumerator test_caption(){
		Application.targetFrameRate = 30;
		FrameworkManager.Instance.mVideoFramework.VideoRecordStart();
		// Waiting for the end of the frame lets the first subtitle be set after the frame in which
		// recording began.
		yield return new WaitForEndOfFrame();
		FrameworkManager.Instance.mVideoFramework.SubTitle = "1";
		
		yield return new WaitForSeconds(1);
		FrameworkManager.Instance.mVideoFramework.SubTitle = "12";
		yield return new WaitForSeconds(1);
		FrameworkManager.Instance.mVideoFramework.SubTitle = "123";
		yield return new WaitForSeconds(1);
		FrameworkManager.Instance.mVideoFramework.SubTitle = "1234";
		yield return new WaitForSeconds(1);
		FrameworkManager.Instance.mVideoFramework.SubTitle = "12345";
		yield return new WaitForSeconds(1);
		FrameworkManager.Instance.mVideoFramework.SubTitle = "123456";
		yield return new WaitForSeconds(1);
		FrameworkManager.Instance.mVideoFramework.SubTitle = "1234567";
		yield return new WaitForSeconds(1);
		FrameworkManager.Instance.mVideoFramework.SubTitle = "12345678";
		yield return new WaitForSeconds(1);
		
		FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
		
		Log.E("=======set end=======");
	}
	
	/// <summary>
	/// Alternates background image paths and scene ids 2, 4, 6 and 8, one second apart, about eight
	/// seconds recorded.
	/// </summary>
	IEnumerator test_background(){
		Application.targetFrameRate = 30;
		FrameworkManager.Instance.mVideoFramework.VideoRecordStart();
		yield return new WaitForEndOfFrame();
		FrameworkManager.Instance.mVideoFramework.BackGroundPath = "/Users/devuser/bg/1.png";
		yield return new WaitForSeconds(1);
		FrameworkManager.Instance.mVideoFramework.SceneId = 2;
		yield return new WaitForSeconds(1);
		FrameworkManager.Instance.mVideoFramework.BackGroundPath = "/Users/devuser/bg/2.jpg";
		yield return new WaitForSeconds(1);
		FrameworkManager.Instance.mVideoFramework.SceneId = 4;
		yield return new WaitForSeconds(1);
		FrameworkManager.Instance.mVideoFramework.BackGroundPath = "/Users/devuser/bg/3.jpg";
		yield return new WaitForSeconds(1);
		FrameworkManager.Instance.mVideoFramework.SceneId = 6;
		yield return new WaitForSeconds(1);
		FrameworkManager.Instance.mVideoFramework.BackGroundPath = "/Users/devuser/bg/4.jpg";
		yield return new WaitForSeconds(1);
		FrameworkManager.Instance.mVideoFramework.SceneId = 8;
		yield return new WaitForSeconds(1);
		
		
		
		FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
		
		Log.E("=======set end=======");
	}
	
	
	/// <summary>
	/// Six separate three-second recordings, each with one animation: 1, 2, 3, 4, 34 and 37, on
	/// user "2" and 11.
	/// </summary>
	IEnumerator test2(){
		Application.targetFrameRate = 30;
		FrameworkManager.Instance.mVideoFramework.SetAnimation("2", 1,11);
		// The animation is set one frame before recording starts, so each clip begins with the new
		// animation already applied.
		yield return new WaitForEndOfFrame();
		FrameworkManager.Instance.mVideoFramework.VideoRecordStart();
		yield return new WaitForSeconds(3);
		FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
		
		
		FrameworkManager.Instance.mVideoFramework.SetAnimation("2", 2,11);
		yield return new WaitForEndOfFrame();
		FrameworkManager.Instance.mVideoFramework.VideoRecordStart();
		yield return new WaitForSeconds(3);
		FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
		
		
		FrameworkManager.Instance.mVideoFramework.SetAnimation("2", 3,11);
		yield return new WaitForEndOfFrame();
		FrameworkManager.Instance.mVideoFramework.VideoRecordStart();
		yield return new WaitForSeconds(3);
		FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
		
		FrameworkManager.Instance.mVideoFramework.SetAnimation("2", 4,11);
		yield return new WaitForEndOfFrame();
		FrameworkManager.Instance.mVideoFramework.VideoRecordStart();
		yield return new WaitForSeconds(3);
		FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
		
		FrameworkManager.Instance.mVideoFramework.SetAnimation("2", 34,11);
		yield return new WaitForEndOfFrame();
		FrameworkManager.Instance.mVideoFramework.VideoRecordStart();
		yield return new WaitForSeconds(3);
		FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
		
		FrameworkManager.Instance.mVideoFramework.SetAnimation("2", 37,11);
		yield return new WaitForEndOfFrame();
		FrameworkManager.Instance.mVideoFramework.VideoRecordStart();
		yield return new WaitForSeconds(3);
		FrameworkManager.Instance.mVideoFramework.VideoRecordStop();
		
		
		Log.E("=======set end=======");
	}
	
	
	
	/// <summary>
	/// Stress run of 100 passes. Each pass sends ten state-change or add-character commands, with
	/// random waits of 0.01 to 0.03 seconds. A wait shorter than one frame still resumes no earlier
	/// than the next frame, so each pass takes at least ten frames. Every pass ends in the multi
	/// state.
	/// </summary>
	IEnumerator playAnimation2(){
		int Count = 0;
		string data = "{'user_id':'2','character_id':'11','animation_id':'64'}";
		while(Count < 100)
		{
			
		
			data = "{'state':" + (int)Message.CAMERA_SINGLE_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'user_id': '2', 'is_local_user':'true','character_id':11 }";
			XcodeToUnity.Instance.AddCharacter(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'user_id': '2', 'is_local_user':'true','character_id':12 }";
			XcodeToUnity.Instance.AddCharacter(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'state':" + (int)Message.CAMERA_MULTI_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'state':" + (int)Message.CAMERA_SINGLE_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'state':" + (int)Message.CAMERA_MULTI_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'state':" + (int)Message.CAMERA_SINGLE_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'user_id': '2', 'is_local_user':'true','character_id':11 }";
			XcodeToUnity.Instance.AddCharacter(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'user_id': '2', 'is_local_user':'true','character_id':12 }";
			XcodeToUnity.Instance.AddCharacter(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'state':" + (int)Message.CAMERA_MULTI_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			// One increment per pass, so the loop runs exactly 100 times.
			Count++;
		}
	}
	
	/// <summary>
	/// Same kind of stress run with a different command order in each pass. Count rises by two per
	/// pass, so only 50 passes run: for example, 0, 2, 4, and so on to 98.
	/// </summary>
	IEnumerator playAnimation1(){
		int Count = 0;
		string data = "{'user_id':'2','character_id':'11','animation_id':'65'}";
		while(Count < 100)
		{
			
		
			data = "{'state':" + (int)Message.CAMERA_SINGLE_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			
			data = "{'state':" + (int)Message.CAMERA_MULTI_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			
			data = "{'state':" + (int)Message.CAMERA_SINGLE_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			
			
			data = "{'state':" + (int)Message.CAMERA_MULTI_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			
			
			data = "{'user_id': '2', 'is_local_user':'true','character_id':11 }";
			XcodeToUnity.Instance.AddCharacter(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'user_id': '2', 'is_local_user':'true','character_id':12 }";
			XcodeToUnity.Instance.AddCharacter(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			
			data = "{'state':" + (int)Message.CAMERA_SINGLE_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			
			data = "{'user_id': '2', 'is_local_user':'true','character_id':11 }";
			XcodeToUnity.Instance.AddCharacter(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'user_id': '2', 'is_local_user':'true','character_id':12 }";
			XcodeToUnity.Instance.AddCharacter(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			
			data = "{'state':" + (int)Message.CAMERA_MULTI_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			Count++;
			Count++;
		}
	}
	
	
	/// <summary>
	/// Starts in single state and waits one second. It then runs ten commands per pass; with Count
	/// rising by two toward 10, that gives five passes.
	/// </summary>
	IEnumerator changeState(){
		int Count = 0;
		string data = "{'state':" + (int)Message.CAMERA_SINGLE_INFO + "}";
		XcodeToUnity.Instance.ChangeState(data);
		yield return new WaitForSeconds(1);
		
		while(Count < 10)
		{
			data = "{'state':" + (int)Message.CAMERA_SINGLE_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			
			data = "{'state':" + (int)Message.CAMERA_MULTI_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			
			data = "{'user_id': '2', 'is_local_user':'true','character_id':11 }";
			XcodeToUnity.Instance.AddCharacter(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'user_id': '2', 'is_local_user':'true','character_id':12 }";
			XcodeToUnity.Instance.AddCharacter(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			
			data = "{'state':" + (int)Message.CAMERA_SINGLE_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			
			data = "{'state':" + (int)Message.CAMERA_MULTI_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			
			data = "{'user_id': '2', 'is_local_user':'true','character_id':11 }";
			XcodeToUnity.Instance.AddCharacter(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'user_id': '2', 'is_local_user':'true','character_id':12 }";
			XcodeToUnity.Instance.AddCharacter(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'state':" + (int)Message.CAMERA_SINGLE_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'state':" + (int)Message.CAMERA_MULTI_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			Count++;
			Count++;
		}
	}
	
	
	/// <summary>
	/// Five passes of ten mixed state and add-character commands with short random waits, ending
	/// each pass in multi state.
	/// </summary>
	IEnumerator changeTest(){
		int Count = 0;
		string data = "";
		while(Count < 5)
		{
			data = "{'state':" + (int)Message.CAMERA_SINGLE_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			
			data = "{'state':" + (int)Message.CAMERA_MULTI_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			
			data = "{'user_id': '2', 'is_local_user':'true','character_id':11 }";
			XcodeToUnity.Instance.AddCharacter(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'user_id': '2', 'is_local_user':'true','character_id':12 }";
			XcodeToUnity.Instance.AddCharacter(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'state':" + (int)Message.CAMERA_SINGLE_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'state':" + (int)Message.CAMERA_MULTI_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			
			data = "{'user_id': '2', 'is_local_user':'true','character_id':11 }";
			XcodeToUnity.Instance.AddCharacter(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'user_id': '2', 'is_local_user':'true','character_id':12 }";
			XcodeToUnity.Instance.AddCharacter(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'state':" + (int)Message.CAMERA_SINGLE_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'state':" + (int)Message.CAMERA_MULTI_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			Count++;
		}
	}
	
	/// <summary>
	/// Five passes of six alternating single and multi state changes, 30 switches in all, with no
	/// character changes.
	/// </summary>
	IEnumerator changModeTest()
	{
		int Count = 0;
		string data = "";
		while(Count < 5)
		{
			data = "{'state':" + (int)Message.CAMERA_SINGLE_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'state':" + (int)Message.CAMERA_MULTI_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			
			
			data = "{'state':" + (int)Message.CAMERA_SINGLE_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'state':" + (int)Message.CAMERA_MULTI_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			
			data = "{'state':" + (int)Message.CAMERA_SINGLE_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			data = "{'state':" + (int)Message.CAMERA_MULTI_INFO + "}";
			XcodeToUnity.Instance.ChangeState(data);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f,0.03f));
			Count++;
		}
	}
}
