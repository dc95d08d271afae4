/*
 * Exports recorded clips to a raw video file from the merge editor and from the VR editor, and
 * cancels an export part way. RecordAndPlay opens a project, records one clip and starts looping
 * playback, from which MakeRecordVideo is then sent. The tests step until stopVideoRecord, then
 * compare the order and arguments of the export calls in UnityToAndroid.Calls and the output file
 * size, where each frame takes width × height × 4 bytes.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;
using com.bravenix.moment.framework.unity;

public class ExportTests
{
	// Opens a new project (merge editor or VR editor), records one clip over the given frames,
	// starts playback and answers the clips' total frames.
	static int RecordAndPlay(HostFixture host, string isvr, int frames)
	{
		host.OpenNew(isvr);
		host.Step(5);
		host.Send("StartRecordProcess", "{}");
		host.Step(frames);
		host.Send("StopRecordProcess", "{}");
		host.Step(10);
		List<UnityToAndroid.Call> infos = host.Calls("onGetVideoClipInfo");
		// The total is parsed from the TotalFrame string of the last clip info; a zero total would
		// leave nothing to export.
		int total = int.Parse(JsonDocument.Parse(infos[infos.Count - 1].Args[0]).RootElement.GetProperty("TotalFrame").GetString());
		Assert.True(total > 0);
		host.Send("PlayRecordData", new { loop = "1" });
		host.Step(5);
		return total;
	}

	static int Index(string name)
	{
		// Gives the position of the last call with that name in the whole call log, or -1 if there
		// is none, so that calls can be ordered.
		return UnityToAndroid.Calls.FindLastIndex(c => c.Name == name);
	}

	[Fact]
	public void MergeEditorExportWritesEveryClipFrameAndReturnsToMergeMode()
	{
		using (HostFixture host = new HostFixture(true))
		{
			int total = RecordAndPlay(host, "0", 20);
			string sound = Path.Combine(host.Folder, "voice.aac");
			// A small voice file is written so that the merged sound can be checked by its
			// content.
			File.WriteAllText(sound, "voice");
			string output = Path.Combine(host.Folder, "out.raw");
			// An empty music name leaves only the voice to merge, and the export is allowed up to
			// 600 steps to finish.
			host.Send("MakeRecordVideo", new { music = "", sound = sound, path = output });
			Assert.True(host.StepUntil("stopVideoRecord", 600));
			host.Step(10);

			// The merged sound lands in the app's cache and is handed on with the output file.
			UnityToAndroid.Call merge = host.Calls("mergeSound")[0];
			// The first mergeSound call takes the voice path as argument 1 and writes to argument
			// 4, whose content must equal the voice file's.
			Assert.Equal(sound, merge.Args[1]);
			Assert.Equal("voice", File.ReadAllText(merge.Args[4]));
			Assert.Equal(new[] { total.ToString() }, host.Calls("startVideoRecord")[0].Args);
			UnityToAndroid.Call info = host.Calls("onSetRecoredVideoInfo")[0];
			// onSetRecoredVideoInfo passes the output, 640 by 640, the merged sound path from the
			// second mergeSound call, the total, and "false" for the merge editor.
			Assert.Equal(new[] { output, "640", "640", host.Calls("mergeSound")[1].Args[4], total.ToString(), "false" }, info.Args);
			// Frames are counted from 1 and the loop runs one past the end before it polls.
			List<UnityToAndroid.Call> added = host.Calls("addFrame");
			// For a total of 20 this gives 21 addFrame calls, the first numbered "1".
			Assert.Equal(total + 1, added.Count);
			Assert.Equal("1", added[0].Args[0]);
			// The export must run addFrame, then onCheckVideoFinish, then onMovieClipInfo, then
			// stopVideoRecord, compared by their last positions.
			Assert.True(Index("addFrame") < Index("onCheckVideoFinish"));
			Assert.True(Index("onCheckVideoFinish") < Index("onMovieClipInfo"));
			Assert.True(Index("onMovieClipInfo") < Index("stopVideoRecord"));
			// The movie is exported once.
			Assert.Single(host.Calls("onMovieClipInfo").FindAll(c => UnityToAndroid.Calls.IndexOf(c) > Index("startVideoRecord")));
			// The raw output holds exactly total frames of 640 × 640 × 4 bytes, even though total
			// + 1 addFrame calls were made.
			Assert.Equal((long)total * 640 * 640 * 4, new FileInfo(output).Length);

			Assert.Equal(StateMachine.StateName.UIMERGE_MODE, FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME);
			Assert.False(FrameworkManager.Instance.mVideoFramework.mIsMakeVideo);
			// After the export the editor is back in UIMERGE_MODE with time running at scale 1.
			Assert.Equal(1f, Time.timeScale);
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void VrEditorExportTakesEachFrameFromTheComposerCamera()
	{
		using (HostFixture host = new HostFixture(true))
		{
			int total = RecordAndPlay(host, "1", 4);
			// vrScene's angles are kept so the test can check that the export leaves the scene
			// turned as it was.
			GameObject vrScene = GameObject.Find("vrScene");
			Vector3 angles = vrScene.transform.localEulerAngles;
			string output = Path.Combine(host.Folder, "vr.raw");
			host.Send("MakeRecordVideo", new { path = output });
			host.Step(3);
			// During the export a SICamera with a 3Cam_Front camera is added under CardboardMain;
			// it is gone once recording stops.
			Assert.NotNull(GameObject.Find("CardboardMain(Clone)/SICamera(Clone)/3Cam_Front"));
			Assert.True(host.StepUntil("stopVideoRecord", 300));
			host.Step(2);

			// The VR export is 1920 by 960 with "true" as the last argument, and it uses the first
			// mergeSound call's output.
			Assert.Equal(new[] { output, "1920", "960", host.Calls("mergeSound")[0].Args[4], total.ToString(), "true" }, host.Calls("onSetRecoredVideoInfo")[0].Args);
			Assert.Equal(total, host.Calls("addFrame").Count);
			// Exactly the clips' frames: the loop never polls onCheckVideoFinish.
			Assert.Empty(host.Calls("onCheckVideoFinish"));
			Assert.Single(host.Calls("onMovieClipInfo").FindAll(c => UnityToAndroid.Calls.IndexOf(c) > Index("startVideoRecord")));
			// The file size is total × 1920 × 960 × 4 bytes.
			Assert.Equal((long)total * 1920 * 960 * 4, new FileInfo(output).Length);
			Assert.Null(GameObject.Find("SICamera(Clone)"));
			Assert.Equal(angles, vrScene.transform.localEulerAngles);
			Assert.False(FrameworkManager.Instance.mVideoFramework.mIsMakeVideo);
			host.AssertNoExceptions();
		}
	}

	// Merge editor: the loop stops on mIsMakeVideo; VR editor: on mIsCancel.
	[Theory]
	[InlineData("0", "CancelRecordVideo")]
	[InlineData("1", "CancelVideo")]
	public void CancelStopsTheExportEarlyAndReturnsToPlayback(string isvr, string cancel)
	{
		using (HostFixture host = new HostFixture(true))
		{
			int total = RecordAndPlay(host, isvr, 20);
			string output = Path.Combine(host.Folder, "out.raw");
			host.Send("MakeRecordVideo", new { path = output });
			// The cancel is sent after the first addFrame, so at least one and fewer than total
			// frames are written, and the file holds exactly those frames.
			Assert.True(host.StepUntil("addFrame", 60));
			host.Send(cancel, "{}");
			Assert.True(host.StepUntil("stopVideoRecord", 60));
			host.Step(5);

			int frames = host.Calls("addFrame").Count;
			Assert.InRange(frames, 1, total - 1);
			Assert.Empty(host.Calls("onCheckVideoFinish"));
			// On cancel no onMovieClipInfo follows startVideoRecord, and playback goes on in
			// PLAY_VIDEO at time scale 1.
			Assert.True(Index("onMovieClipInfo") < Index("startVideoRecord"));
			int size = isvr == "1" ? 1920 * 960 * 4 : 640 * 640 * 4;
			Assert.Equal((long)frames * size, new FileInfo(output).Length);
			Assert.Equal(StateMachine.StateName.PLAY_VIDEO, FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME);
			Assert.Equal(1f, Time.timeScale);
			host.AssertNoExceptions();
		}
	}
}
