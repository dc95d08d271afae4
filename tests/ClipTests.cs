/*
 * Drives a HostFixture through recording, playback and clip-editor commands, stepping frames
 * between them and checking the clips reported in the last onGetVideoClipInfo, other host
 * callbacks, the autosave file and framework state. Each test opens a fresh project through Open;
 * Record wraps a start, a run of frames and a stop. Video and Current read the FrameworkManager
 * singleton, so they reflect whichever fixture is open, and tests also read the global
 * Time.timeScale.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;
using com.bravenix.moment.framework.unity;

// Jobs 5, 6 and 7: record clips, play them, edit them.
public class ClipTests
{
	/// <summary>
	/// Id of the character Open places; Flip and the autosave checks address it by this id.
	/// </summary>
	const string Character = "s1_RIGHT";

	static VideoFramework Video { get { return FrameworkManager.Instance.mVideoFramework; } }

	static StateMachine.StateName Current { get { return FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME; } }

	// A new project with one placed character (sticker "s1").
	static HostFixture Open()
	{
		HostFixture host = new HostFixture(HostFixture.Data("clips"));
		host.OpenNew();
		host.Send("PlayAnimation", new { characterId = Character, model = "", pkgid = "p1", id = "idle01", type = "anim_single" });
		// Ten frames let the placement settle before any test starts recording.
		host.Step(10);
		return host;
	}

	// Records one clip over that many frames; the thumbnail capture is over when it returns.
	static void Record(HostFixture host, int frames)
	{
		host.Send("StartRecordProcess", "{}");
		host.Step(frames);
		host.Send("StopRecordProcess", "{}");
		host.Step(2);
	}

	static int LastFrame(HostFixture host, string name)
	{
		// Parses the first argument of the most recent call of that name; an onUpdateRecordFrame
		// call with "8" gives 8.
		return int.Parse(host.Last(name)[0]);
	}

	// The clips of the last onGetVideoClipInfo: id, begin and end of each, in order.
	static List<string[]> Clips(HostFixture host)
	{
		List<string[]> clips = new List<string[]>();
		// Begin and end are read as JSON strings, so callers compare them as text unless they
		// parse them.
		foreach (JsonElement clip in JsonDocument.Parse(host.Last("onGetVideoClipInfo")[0]).RootElement.GetProperty("array").EnumerateArray())
			clips.Add(new[] { clip.GetProperty("id").GetString(), clip.GetProperty("begin").GetString(), clip.GetProperty("end").GetString() });
		return clips;
	}

	[Fact]
	public void RecordedClipsKeepTheCommandsAndAreAutosaved()
	{
		using (HostFixture host = Open())
		{
			// A second character, later removed mid-recording, so the clip also holds a removal
			// command.
			host.Send("PlayAnimation", new { characterId = "kb_LEFT", model = "", pkgid = "p1", id = "idle01", type = "anim_single" });
			host.Step(10);
			host.Send("StartRecordProcess", "{}");
			// Checked before any step: starting a recording clears the music, reports a video
			// volume of "0" and reports the max frame at once.
			Assert.NotEmpty(host.Calls("clearMusic"));
			Assert.Equal("0", host.Last("onSetVideoVolume")[0]);
			Assert.NotEmpty(host.Calls("onUpdateMaxRecordFrame"));
			host.Step(10);
			host.Send("Flip", new { characterId = Character });
			host.Send("RemoveSticker", new { strickid = "kb", delete = "1" });
			host.Step(10);
			host.Send("StopRecordProcess", "{}");
			host.Step(2);
			Assert.False(Video.mIsRecord);
			List<string[]> clips = Clips(host);
			Assert.Single(clips);
			string end = clips[0][2];
			// Ten frames before and ten after the commands, so the clip must end at frame 20 or
			// later.
			Assert.True(int.Parse(end) >= LastFrame(host, "onUpdateRecordFrame"));
			Assert.True(int.Parse(end) >= 20);
			string saved = File.ReadAllText(Path.Combine(host.Folder, "autosave", "frs43.data"));
			// The commands recorded during the clip are autosaved under their property keys, fsp
			// and rsp.
			Assert.Contains("\"key\":\"fsp\"", saved);
			Assert.Contains("\"key\":\"rsp\"", saved);

			Record(host, 10);
			clips = Clips(host);
			Assert.Equal(2, clips.Count);
			// The second clip goes on from the first.
			Assert.Equal(end, clips[1][1]);
			// The autosave stores the second clip's begin as "bf".
			Assert.Contains("\"bf\":" + end + ",", File.ReadAllText(Path.Combine(host.Folder, "autosave", "frs43.data")));

			host.Send("ClearVideoClip", "{}");
			host.Step(3);
			Assert.Empty(Clips(host));
			// Clearing also resets the frame counter to 0.
			Assert.Equal(0, Video.mFrame);
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void PauseStopsTheCountAndTheMaxFrameEndsIt()
	{
		using (HostFixture host = Open())
		{
			host.Send("SetMaxRecordFrame", new { maxframe = 20 });
			Assert.Equal("20", host.Last("onUpdateMaxRecordFrame")[0]);
			host.Send("StartRecordProcess", "{}");
			Assert.Equal("20", host.Last("onUpdateMaxRecordFrame")[0]);
			host.Step(8);
			host.Send("FramePause", "{}");
			// Paused after 8 frames; the next 5 steps must leave the count unchanged because
			// timeScale is 0.
			int paused = LastFrame(host, "onUpdateRecordFrame");
			host.Step(5);
			Assert.Equal(paused, LastFrame(host, "onUpdateRecordFrame"));
			Assert.Equal(0f, Time.timeScale);
			host.Send("FrameResume", "{}");
			host.Step(5);
			// Counting resumes from the paused value: 5 more steps give paused + 5.
			Assert.Equal(paused + 5, LastFrame(host, "onUpdateRecordFrame"));
			// The count stops at the max although recording goes on until stopped.
			host.Step(30);
			Assert.Equal(20, LastFrame(host, "onUpdateRecordFrame"));
			Assert.True(Video.mIsRecord);
			host.Send("StopRecordProcess", "{}");
			// The count stopped at 20, and the clip's end is stored one past it, as "21".
			Assert.Equal("21", Clips(host)[0][2]);
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void PlayReplaysTheClipsAndStopReturnsToTheEditor()
	{
		using (HostFixture host = Open())
		{
			Record(host, 10);
			host.Send("Flip", new { characterId = Character });
			Record(host, 10);
			int total = int.Parse(JsonDocument.Parse(host.Last("onGetVideoClipInfo")[0]).RootElement.GetProperty("TotalFrame").GetString());
			Sticker sticker = FrameworkManager.Instance.mStickerFramework.GetSicker("s1");
			Assert.True(sticker.mFlip);

			host.Send("PlayRecordData", new { loop = "1" });
			Assert.Equal("11", host.Last("OnState")[0]);
			Assert.Equal(StateMachine.StateName.PLAY_VIDEO, Current);
			// Allows 10 frames beyond the clip total for playback to reach its end.
			Assert.True(host.StepUntil("onPlayVideoEnd", total + 10));
			List<UnityToAndroid.Call> frames = host.Calls("OnUpdatePlayVideoFrame");
			for (int i = 0; i < frames.Count; i++)
				Assert.Equal(new[] { i.ToString(), total.ToString() }, frames[i].Args);
			// One frame callback for each frame from 0 through total inclusive, so total + 1
			// calls, each with its index and the total.
			Assert.Equal(total + 1, frames.Count);
			// Each clip's snapshot is replayed: the first shows the sticker unflipped.
			Assert.True(host.StepUntil("OnUpdatePlayVideoFrame"));
			host.Step(3);
			Assert.False(sticker.mFlip);
			// It loops, and RePlay starts it over.
			host.Step(5);
			host.Send("RePlay", "{}");
			host.Step(1);
			Assert.Equal("0", host.Last("OnUpdatePlayVideoFrame")[0]);

			host.Send("StopPlayRecordData", "{}");
			// The state changes during the Send, but OnState "13" is only reported after further
			// steps.
			Assert.Equal(StateMachine.StateName.UIMERGE_MODE, Current);
			Assert.True(host.StepUntil("OnState"));
			Assert.Equal("13", host.Last("OnState")[0]);
			// Playback leaves both recorded clips in place.
			Assert.Equal(2, Video.mRecordDataList.Count);
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void PlayOnceEndsOnTheFirstFrameAndStops()
	{
		using (HostFixture host = Open())
		{
			Record(host, 10);
			host.Send("PlayRecordData", new { loop = "0" });
			Assert.True(host.StepUntil("onPlayVideoEnd", 60));
			host.Step(20);
			// With loop "0", 20 further frames after the end add no second onPlayVideoEnd; time
			// stays stopped and mIsPlay is false.
			Assert.Single(host.Calls("onPlayVideoEnd"));
			Assert.Equal(0f, Time.timeScale);
			Assert.False(Video.mIsPlay);
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void EditorReordersClipsAndKeepsTheNewArray()
	{
		using (HostFixture host = Open())
		{
			Record(host, 10);
			Record(host, 6);
			List<string[]> clips = Clips(host);
			string first = clips[0][0], second = clips[1][0];
			// If the clips span 0–11 and 11–18, length2 is "7" and total is "18".
			string length2 = (int.Parse(clips[1][2]) - int.Parse(clips[1][1])).ToString(), total = clips[1][2];

			host.Send("EnterRecordEditor", "{}");
			Assert.True(host.StepUntil("OnState"));
			Assert.Equal("12", host.Last("OnState")[0]);
			host.Send("GetVideoRecordInfo", "{}");
			Assert.Equal(2, Clips(host).Count);

			host.Send("MoveClip", new { clip_id = second, index = "0" });
			clips = Clips(host);
			Assert.Equal(new[] { second, "0", length2 }, clips[0]);
			// Moving a clip recomputes every begin and end: the moved clip now spans 0 to length2,
			// and the other follows it up to the unchanged total.
			Assert.Equal(new[] { first, length2, total }, clips[1]);

			host.Send("PlayClip", new { begin_id = second, end_id = first });
			Assert.True(host.StepUntil("onPlayClipEnd", 60));
			host.Send("SetFocusClip", new { clip_id = second });
			// Focusing a clip reports onEditorCharacterReady once.
			Assert.Single(host.Calls("onEditorCharacterReady"));
			host.Send("SetFocusClip", new { clip_id = first });
			host.Step(3);
			host.Send("SetFirstClipPause", "{}");
			host.Step(3);

			host.Send("SetCurrentMovieClipArray", new { clip_ids = second + "," + first });
			// Committing the new order leaves the total frame count unchanged.
			Assert.Equal(total, host.Last("onGetTotalClipFrames")[0]);
			Assert.NotEmpty(host.Calls("onLeaveEditClip"));
			host.Send("LeaveRecordEditor", "{}");
			// Once an array is committed, leaving the editor keeps that order.
			Assert.Equal(new[] { second, first }, new[] { Clips(host)[0][0], Clips(host)[1][0] });
			Assert.True(host.StepUntil("OnState"));
			Assert.Equal("13", host.Last("OnState")[0]);
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void PlayingAClipAgainAtOnceRunsOnePlayback()
	{
		using (HostFixture host = Open())
		{
			Record(host, 10);
			string clip = Clips(host)[0][0];
			host.Send("EnterRecordEditor", "{}");
			Assert.True(host.StepUntil("OnState"));
			host.Send("PlayClip", new { begin_id = clip, end_id = clip });
			host.Step(3);
			// Restarted in the same frame: the old playback ends, only the new one plays on.
			host.Send("SetFocusClip", new { clip_id = clip });
			host.Send("PlayClip", new { begin_id = clip, end_id = clip });
			host.Step(60);
			// Two PlayClip sends, and only one end is reported in 60 frames.
			Assert.Single(host.Calls("onPlayClipEnd"));
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void LeavingTheEditorWithoutAnArrayRestoresTheClips()
	{
		using (HostFixture host = Open())
		{
			Record(host, 10);
			Record(host, 6);
			List<string[]> before = Clips(host);
			host.Send("EnterRecordEditor", "{}");
			Assert.True(host.StepUntil("OnState"));
			host.Send("MoveClip", new { clip_id = before[1][0], index = "0" });
			host.Send("DeleteMovieClip", new { clip_id = before[1][0] });
			// After the move and the delete, the remaining clip starts at 0 and keeps its own end.
			Assert.Equal(new[] { before[0][0], "0", before[0][2] }, Clips(host)[0]);

			host.Send("LeaveRecordEditor", "{}");
			List<string[]> after = Clips(host);
			// No SetCurrentMovieClipArray was sent, so leaving discards the move and the delete
			// and restores every id, begin and end.
			Assert.Equal(before.Count, after.Count);
			for (int i = 0; i < before.Count; i++)
				Assert.Equal(before[i], after[i]);
			host.Step(10);
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void ReopenedAutosaveKeepsTheFrameOfEachCommand()
	{
		// The GUID keeps the folder name unique to this run; the finally block deletes it and
		// ignores an IOException.
		string saved = Path.Combine(Path.GetTempPath(), "cliptest-" + Guid.NewGuid().ToString("N"));
		try
		{
			int flipFrame;
			using (HostFixture host = Open())
			{
				host.Send("StartRecordProcess", "{}");
				host.Step(8);
				host.Send("Flip", new { characterId = Character });
				// The frame stored with the flip, taken 8 frames into the recording, is what the
				// reopened project must restore.
				flipFrame = Video.mRecordDataList.GetByIndex(0).mPropertys.Find(p => p.mKey == "fsp").mFrame;
				host.Send("EquipAccessorySet", new { characterId = Character, ids = "hair01", pkgids = "p1" });
				host.Send("SetBackGraound", new { bgpath = Path.Combine(HostFixture.Data("caption"), "bg.png") });
				host.Step(5);
				host.Send("StopRecordProcess", "{}");
				host.Step(2);
				// The default background and the one set while recording are each in use once.
				Assert.Equal(new[] { 1, 1 }, Video.mRecordDataList.mResource.mCustomBackground.Values);
				// Copied while the first fixture is still open, so the second fixture can open the
				// saved project.
				HostFixture.Copy(host.Folder, saved);
			}
			using (HostFixture host = new HostFixture(saved))
			{
				host.OpenNew();
				host.Step(5);
				Assert.Equal(1, Video.mRecordDataList.Count);
				Assert.Equal(flipFrame, Video.mRecordDataList.GetByIndex(0).mPropertys.Find(p => p.mKey == "fsp").mFrame);
				FrameDataProperty.CharacterEquiptItemSetProperty set = (FrameDataProperty.CharacterEquiptItemSetProperty)Video.mRecordDataList.GetByIndex(0).mPropertys.Find(p => p.mKey == "ets");
				// After reopening, the equip-set command refers to the live character object
				// again.
				Assert.Same(FrameworkManager.Instance.mStickerFramework.GetCharacterFromCharacterId(Character), set.character);
				Assert.Equal(new[] { 1, 1 }, Video.mRecordDataList.mResource.mCustomBackground.Values);
				host.AssertNoExceptions();
			}
		}
		finally
		{
			try { Directory.Delete(saved, true); } catch (IOException) { }
		}
	}
}
