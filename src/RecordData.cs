/*
 * Holds one recorded clip on a frame timeline: its begin and end frames, a list of
 * FrameDataProperty entries, and last-state and thumbnail data. A clip is built either fresh
 * through Init, which captures a screenshot or adds a DefaultProperty, or from saved JSON through
 * Load, and ToJson writes the same keys back. Moving BeginFrame shifts every property's frame by
 * the same amount. Setting mEndFrame recomputes mLength and, when the first property is a VBG,
 * reseeks the scene's VBG control. The mEndFrame setter and getSceneAngle expect mPropertys[0] to
 * be a DefaultProperty.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;



public class RecordData{
	public string mRecordDataId;
	public int mBeginFrame;
	int length;
	public int mIndex;
	public int mEndframe;

	// 記錄上筆資料
	public int mLastSceneId;
	public string mLastBackGround;
	public string mLastSubTitle;
	public string mLastUserId;
	public string mCustomBackgroundPath;
	public bool isAction;

	public bool mIsVbg;
	public bool mIsVr;

	public List<FrameDataProperty> mPropertys = new List<FrameDataProperty>();
	public string mCaptureFilePath = string.Empty;
	public string mCatpion = string.Empty;
	public bool mEnableAddProperty = true;

	public RecordData(IDictionary<string,System.Object> json,RecordDataList list)
	{
		// The id is a fresh tick count and is not read from json; Load fills in everything else.
		mRecordDataId = DateTime.Now.Ticks.ToString();
		Load(json,list);
	}

	public RecordData(int index,int frame , bool isCreatePhoto,bool isVr)
	{

		Init (index,frame, isCreatePhoto,isVr);
	}

	public RecordData(int index,int frame,bool isCreatePhoto) {
		Init (index,frame, isCreatePhoto,false);
	}

	public void Init(int index,int frame , bool isCreatePhoto,bool isVr)
	{
		mBeginFrame = frame;
		mRecordDataId = DateTime.Now.Ticks.ToString();


		// A photo clip gets its capture path from the auto-save folder, mutes video volume and
		// requests a screenshot. Any other clip instead starts with a DefaultProperty.
		if (isCreatePhoto) {
			mCaptureFilePath = FrameworkManager.Instance.mResourceManager.getAutoSaveFolder();
			Directory.CreateDirectory(mCaptureFilePath);

			XcodeToUnity.OnSetVideoVolume(0f);
			FrameworkManager.Instance.mVideoFramework.CreateScreenShot (this);

		} else {
			Debug.LogError("RecordData isVr:"+isVr);
			AddProperty (new FrameDataProperty.DefaultProperty (FrameworkManager.Instance.mVideoFramework.mRecordDataList,this,isVr));
		}



	}

	public void AddProperty(FrameDataProperty property) {
		// When mEnableAddProperty is false, the property is dropped without notice.
		if (mEnableAddProperty) {
			mPropertys.Add (property);
		}


	}

	// 將 FrameDataProperty 的資料填入
	public void SetFrameDataProperty( ref Dictionary<int,List<FrameDataProperty>> propertys ,ref List<int> frames) {

		// Groups properties by frame and appends a frame to frames only the first time it is seen,
		// so frames keeps distinct frames in first-seen order. Example: frames 5, 8, 5 give
		// propertys {5:[a,c], 8:[b]} and frames [5,8].
		for(int i=0,max = mPropertys.Count;i<max;i++) {
			if (!propertys.ContainsKey (mPropertys [i].mFrame)) {

				List<FrameDataProperty> frameProperties = new List<FrameDataProperty>();
				frameProperties.Add (mPropertys [i]);
				propertys.Add (mPropertys [i].mFrame,frameProperties);
				frames.Add (mPropertys [i].mFrame);
			} else {
				propertys[mPropertys [i].mFrame].Add(mPropertys [i]);
			}
		}
	}

	public void Destory(RecordDataList list,bool isDeleteFile) {
		Log.E ("Destory() clip!!!!");
		for (int i = 0;i<mPropertys.Count;i++) {
			mPropertys [i].Destory (list,this);	
		}

		// The capture file is deleted only when requested and when the path is non-empty and the
		// file exists.
		if (isDeleteFile && mCaptureFilePath != null && mCaptureFilePath.Length > 0 && File.Exists(mCaptureFilePath)) {
			File.Delete(mCaptureFilePath);
		}



	}


	public void Load(IDictionary<string,System.Object> json,RecordDataList list) {
		// When called from the constructor, mPropertys is still empty at this point, so the
		// BeginFrame setter shifts nothing.
		BeginFrame = int.Parse( json["bf"].ToString());
		// ef is held until the end because the mEndFrame setter reads mPropertys[0], which needs
		// the properties loaded first.
		int ef = int.Parse( json["ef"].ToString());

		if (json.ContainsKey ("thumb")) {
			int thumbId = int.Parse( json["thumb"].ToString());

			mCaptureFilePath = list.mResource.GetFileNameById(thumbId);
		}

		System.Object[] pys = (System.Object[]) json["pys"];
		for (var i = 0;i < pys.Length;i++) {
			mPropertys.Add(FrameDataProperty.createFrameDataProperty((IDictionary<string,object>)pys[i],list,this));
		}

		if (json.ContainsKey ("lst")) {

			IDictionary<string,System.Object> lastData = (IDictionary<string,System.Object>)json["lst"];
			// Both "1" and "true" in any case are accepted, and ToJson writes a bool here.
			isAction = lastData["isa"].ToString().Equals("1") || lastData["isa"].ToString().Equals("true", StringComparison.OrdinalIgnoreCase);

			
			// Each last-state field is copied only when its stored value is non-null.
			if (lastData ["st"] != null) {
				mLastSubTitle = lastData ["st"].ToString ();
			}
			
			if (lastData ["uid"] != null) {
				mLastUserId = lastData ["uid"].ToString ();
			}
			
			if (lastData ["sid"] != null) {
				mLastSceneId = int.Parse (lastData ["sid"].ToString ());
			}

			// This key fills mLastBackGround, while ToJson writes mCustomBackgroundPath under the
			// same key.
			if (lastData ["bg"] != null) {
				mLastBackGround = lastData ["bg"].ToString ();
			}

		}

		mEndFrame = ef;

		// A non-positive end frame is replaced by 1 with mLength 1, and mEndframe is set directly
		// so the setter is bypassed.
		if (mEndFrame <= 0) {
			mLength = 1;
			mEndframe = 1;
		}
	}


	public IDictionary<string,System.Object> ToJson(ref RecordDataList recordDatalist,ref RecordDataList.RecordDataListResource resource) {
		IDictionary<string,System.Object> json = new Dictionary<string,System.Object>();

		json.Add ("bf", BeginFrame);
		json.Add ("ef", mEndframe);

		var pys = new List<IDictionary<string,System.Object>>();

		for (int i = 0;i< mPropertys.Count; i ++ ) {
			pys.Add (mPropertys[i].ToJson(ref recordDatalist,ref resource,this));
		}

		json.Add ("pys", pys);

		// Thumbnail and last-state data are written only for drafts, and Load treats both keys as
		// optional.
		if ( FrameworkManager.Instance.mVideoFramework.mRecordDataList.mIsDraft ) {
			int thumbId = resource.GetResourceFileName(mCaptureFilePath);
			json.Add ("thumb", thumbId);

			var lastData = new Dictionary<string,System.Object>();
			lastData.Add ("isa",isAction);
			lastData.Add ("st",mLastSubTitle);
			lastData.Add ("uid",mLastUserId);
			lastData.Add ("sid",mLastSceneId);
			lastData.Add ("bg",mCustomBackgroundPath);


			json.Add ("lst", lastData);

			// After saving, mCaptureFilePath holds the name the resource maps to thumbId, which is
			// what Load would set.
			mCaptureFilePath = resource.GetFileNameById(thumbId);

		}




		return json;
	}

	public void updateLastState() {
	}


	public int mLength
	{
		get { return length; }
		set { 	
			length = value;
			
		}
	}

	public int BeginFrame
	{
		get { return mBeginFrame; }
		set { 	
			int oldValue = mBeginFrame;

			mBeginFrame = value; 


			int oldFrame = 0;

			// Each property keeps its offset from the clip start. Example: moving begin from 10 to
			// 25 takes a property at frame 14 to 29, and updatePropertyFrame receives 14 and 29.
			foreach (FrameDataProperty p in mPropertys) {
				oldFrame = p.mFrame;
				p.mFrame -= oldValue;
				p.mFrame += mBeginFrame;

				p.updatePropertyFrame(oldFrame,p.mFrame);
			}
		
		}
	}

	public int mEndFrame
	{
		get { return mEndframe; }
		set { 	
			Log.E("value = " + value + ":" + mBeginFrame);
			// mLength is the span from begin to end; for example, begin 10 and end 70 give 60.
			mLength = value - mBeginFrame;
			mEndframe = value; 

			FrameDataProperty.DefaultProperty p = (FrameDataProperty.DefaultProperty)mPropertys[0];
			if (p.isVBG) {
				// The video frame wraps inside the VBG clip. Example: start 100, end 400,
				// mVBGFrame 150 and mLength 320 give clip 300 and run 50+320=370, so 370%300=70
				// and the frame is 170.
				int clipStandardFrame = p.mVBGEndTime - p.mVBGStartTime ;
				int runFrame = p.mVBGFrame - p.mVBGStartTime + mLength; // mLength 會跟著 timeline 範圍 影片怕記錄在偏移舉 mRecordFrame 一起移動
				int frame = p.mVBGStartTime + runFrame%clipStandardFrame;

				// Seeks only when a control exists and its recorded frame differs from the
				// computed one.
				if (FrameworkManager.Instance.mSceneManager.mVbgControl != null && FrameworkManager.Instance.mSceneManager.mVbgControl.mRecordFrame != frame) {

					Log.E("fix movie...."+FrameworkManager.Instance.mSceneManager.mVbgControl.mRecordFrame +" -> " +  frame);
					FrameworkManager.Instance.mSceneManager.mVbgControl.mRecordFrame = frame;

					FrameworkManager.Instance.mSceneManager.mVbgControl.Seek(frame);
				}
					

			} 







		}
	}

	public bool checkVideoReady() {

		bool isReady = true;
		bool isPropertyReady = true;
		// Every property is checked even after one fails, because &= does not short-circuit; an
		// empty list gives true.
		for (int i = 0; i < mPropertys.Count;i++) {
			isPropertyReady = mPropertys[i].OnCheckVideoPropertyFileOk();
			isReady &= isPropertyReady;
		}
		
		return isReady;
	}

	public bool checkReady() {
		bool isReady = true;
		bool isPropertyReady = true;
		// Uses the same accumulation as checkVideoReady, with isReady as the per-property check.
		for (int i = 0; i < mPropertys.Count;i++) {
			isPropertyReady = mPropertys[i].isReady();
			isReady &= isPropertyReady;
		}

		return isReady;
	}

	public float getSceneAngle {
		get {
			// Returns the first property's angle only for a cylinder VR background, and 0
			// otherwise, including when the list is empty.
			if (mPropertys.Count > 0) {
				FrameDataProperty.DefaultProperty d = (FrameDataProperty.DefaultProperty) mPropertys[0];

				if (d.mVRBGModel == VR_BGMODEL.VR_CYLINDER ) {
					return d.mSceneAngle;
				}
			}

			return 0;
		}
	}


}
