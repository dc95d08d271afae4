/*
 * Holds a video clip's file path, screen area, video size and begin and end frames, and converts
 * it to and from a JSON object whose values are all strings. The string constructor hands off to
 * init, which reads the keys ToJson writes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JsonFx.Json;

public class VideoInfo
{

	public VideoInfo(string jsonstring)
	{
		init (jsonstring);
	}

	public VideoInfo(string file, Rect area, Vector2 videosize, int videoBegin, long videoEnd)
	{
		mFile = file;
		mArea = area;
		mVideoSize = videosize;
		mVideoBegin = videoBegin;
		mVideoEnd = videoEnd;
	}

	public string ToJson()
	{
		Log.E ("toJson = " + mFile);
		// Pairs are written as comma-separated text, rect as x,y,width,height, and the frames
		// appear both as the frame pair and as separate keys.
		return JsonWriter.Serialize(new Dictionary<string, string>() {{"rect", "" + mArea.x + "," + mArea.y + "," + mArea.size.x + "," + mArea.size.y}, {"file", mFile}, {"videosize", "" + mVideoSize.x + "," + mVideoSize.y}, {"frame", "" + mVideoBegin + "," + mVideoEnd}, {"videobegin", "" + mVideoBegin}, {"videoend", "" + mVideoEnd}});
	}

	public void init(string jsonString)
	{
		IDictionary json = (IDictionary)JsonReader.Deserialize(jsonString);
		// Parts are read with float.Parse, so fractional text such as "10.5" is accepted.
		string[] rects = json["rect"].ToString().Split (',');
		mArea = new Rect (float.Parse (rects[0]), float.Parse (rects[1]), float.Parse (rects[2]), float.Parse (rects[3]));
		string[] frames = json["frame"].ToString().Split (new char [] {','});
		mVideoBegin = int.Parse (frames[0]);
		mVideoEnd = int.Parse (frames[1]);
		string[] videosize = json["videosize"].ToString().Split (new char[] {','});
		mVideoSize = new Vector2 (float.Parse (videosize[0]), float.Parse (videosize[1]));
		// The separate videobegin and videoend keys overwrite the frame pair just parsed; with
		// frame "0,10" and videobegin "5", mVideoBegin ends as 5.
		mVideoBegin = int.Parse (json["videobegin"].ToString());
		mVideoEnd = int.Parse (json["videoend"].ToString());
		mFile = json["file"].ToString();
	}

	public Rect mArea;//区域
	public string mFile;//视频路径
	public Vector2 mVideoSize;//视频大小
	public int mVideoBegin;//视频片段播放开始帧
	public long mVideoEnd;//视频片段结束帧
}
