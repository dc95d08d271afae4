/*
 * Drives the framework through a HostFixture by sending host messages by name, then checks the
 * recorded host callbacks, the state machine and static framework settings. Each test opens a
 * project with OpenNew before sending anything else. Helpers place a character and record a clip
 * so that later steps have saved data to work on. ErrorHandle and Log values are static and
 * outlive the fixture, so tests that change them set them back afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;
using com.bravenix.moment.framework.unity;

// Jobs 2, 3, 17 and 18: open a project, save and reset it, command lists, runtime settings.
public class ProjectTests
{
	/// <summary>
	/// Reads the state name from the singleton's state machine each time, so it shows the state
	/// after the latest Send or Step.
	/// </summary>
	static StateMachine.StateName Current { get { return FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME; } }

	static VideoFramework Video { get { return FrameworkManager.Instance.mVideoFramework; } }

	// Places the sample character and records one clip of 20 frames (autosaved on stop).
	static void PlaceAndRecord(HostFixture host)
	{
		// The steps between sends give each message frames to take effect: the character is placed
		// before recording starts, and the autosave runs after the stop.
		host.Send("PlayAnimation", new { characterId = "", model = "", pkgid = "default", id = "idle01", type = "anim_single" });
		host.Step(10);
		host.Send("StartRecordProcess", "{}");
		host.Step(20);
		host.Send("StopRecordProcess", "{}");
		host.Step(5);
	}

	static JsonElement ClipInfo(HostFixture host)
	{
		// Parses the first argument of the latest onGetVideoClipInfo call, so it shows the clip
		// list the host was told about most recently.
		return JsonDocument.Parse(host.Last("onGetVideoClipInfo")[0]).RootElement;
	}

	[Fact]
	public void NewProjectOpensTheEditorAndStatesChange()
	{
		using (HostFixture host = new HostFixture(true))
		{
			host.OpenNew();
			// Opening a new project reports the state to the host as the string "13" and an empty
			// clip array.
			Assert.Equal("13", host.Last("OnState")[0]);
			Assert.NotEmpty(host.Calls("onLoadResourceReady"));
			Assert.Equal(StateMachine.StateName.UIMERGE_MODE, Current);
			Assert.Equal(0, ClipInfo(host).GetProperty("array").GetArrayLength());

			// ChangeState switches to StateOfUfo within the Send. The OnState count is taken
			// afterwards, so the later check sees exactly the one report caused by going back.
			host.Send("ChangeState", "{\"state\":7}");
			Assert.IsType<StateOfUfo>(FrameworkManager.Instance.mStateMachine.CurrentState);
			int onState = host.Calls("OnState").Count;
			host.Send("BackToPreviousState", "");
			Assert.Equal(StateMachine.StateName.UIMERGE_MODE, Current);
			// Going back changes the state at once, but its OnState report arrives on a later
			// frame, so the test steps until it appears before counting.
			Assert.True(host.StepUntil("OnState"));
			Assert.Equal(onState + 1, host.Calls("OnState").Count);
			// Only one step back: a second call stays where it is.
			host.Send("BackToPreviousState", "");
			Assert.Equal(StateMachine.StateName.UIMERGE_MODE, Current);
			host.Step(10);
			host.AssertNoErrors();
		}
	}

	[Fact]
	public void AutosaveIsOpenedOnTheNextStartUnlessReset()
	{
		// A unique temp folder keeps repeated runs from sharing saved data, and the finally block
		// deletes it even when an assertion fails.
		string saved = Path.Combine(Path.GetTempPath(), "projecttest-" + Guid.NewGuid().ToString("N"));
		string frames;
		try
		{
			using (HostFixture host = new HostFixture(true))
			{
				host.OpenNew();
				PlaceAndRecord(host);
				Assert.True(File.Exists(Path.Combine(host.Folder, "autosave", "frs43.data")));
				frames = ClipInfo(host).GetProperty("TotalFrame").GetString();
				// The folder is copied while the first fixture is still open, after the autosave
				// written on stop.
				HostFixture.Copy(host.Folder, saved);
			}
			// Built from the copied folder rather than from true, the second fixture starts on the
			// first one's saved data.
			using (HostFixture host = new HostFixture(saved))
			{
				// The host learns at start that there is something to reset.
				Assert.Equal(new[] { "true", "false" }, host.Calls("onResetState")[0].Args);
				// The VR editor starts a new project of its own: the autosave is not for it.
				host.OpenNew("1");
				Assert.Equal("17", host.Last("OnState")[0]);
				Assert.Equal(StateMachine.StateName.VR_EDITOR_MODE, Current);
				Assert.Equal(0, Video.mRecordDataList.Count);
				// Opening without the VR argument loads the autosave: one clip with the same
				// TotalFrame, and one sticker for the placed character.
				host.OpenNew();
				Assert.Equal(StateMachine.StateName.UIMERGE_MODE, Current);
				Assert.Equal(1, ClipInfo(host).GetProperty("array").GetArrayLength());
				Assert.Equal(frames, ClipInfo(host).GetProperty("TotalFrame").GetString());
				Assert.Single(FrameworkManager.Instance.mStickerFramework.sortedStickers);
				host.AssertNoExceptions();
			}
		}
		finally
		{
			Directory.Delete(saved, true);
		}
	}

	[Fact]
	public void ExportedFolderOpensWithTheSameClips()
	{
		using (HostFixture host = new HostFixture(true))
		{
			host.OpenNew();
			PlaceAndRecord(host);
			string frames = ClipInfo(host).GetProperty("TotalFrame").GetString();
			// The trailing slash matters, because callbacks echo the path exactly as given and the
			// background path below is built by plain concatenation.
			string path = Path.Combine(host.Folder, "export1") + "/";

			host.Send("ExportRenderScript", new { draft = "1", path = path });
			Assert.Equal(new[] { path }, host.Last("onExportReady"));
			JsonElement saved = JsonDocument.Parse(File.ReadAllText(Path.Combine(path, "frs43.data"))).RootElement;
			// "rs" holds one entry per recorded clip, and "da.ris" lists resource file names
			// relative to the export folder.
			Assert.Equal(1, saved.GetProperty("rs").GetArrayLength());
			// The background and the thumbnail are copied beside it, not left in the autosave.
			JsonElement resources = saved.GetProperty("da").GetProperty("ris");
			Assert.Equal(2, resources.GetArrayLength());
			foreach (JsonElement r in resources.EnumerateArray())
				Assert.True(File.Exists(Path.Combine(path, r.GetString())), r.GetString());
			// So is the face, which the autosave before left under a bare name.
			Assert.True(File.Exists(Path.Combine(path, FacePath(saved))), FacePath(saved));

			// Loading the exported folder is asynchronous, so the test steps until
			// onLoadResourceReady before it counts the clips.
			host.Send("SetWorkFolder", new { folder = path, draft = "1", isvr = "0" });
			Assert.True(host.StepUntil("onLoadResourceReady"));
			Assert.Equal(new[] { path }, host.Last("onLoadResourceReady"));
			Assert.Equal(1, Video.mRecordDataList.Count);
			Assert.Equal(frames, ClipInfo(host).GetProperty("TotalFrame").GetString());
			// The second argument of onSetScene is the background's full path: the folder plus the
			// first resource name.
			Assert.Equal(path + resources[0].GetString(), host.Last("onSetScene")[1]);

			// Saved again elsewhere, the face is copied from the opened folder.
			string path2 = Path.Combine(host.Folder, "export2") + "/";
			host.Send("ExportRenderScript", new { draft = "1", path = path2 });
			string face = FacePath(JsonDocument.Parse(File.ReadAllText(Path.Combine(path2, "frs43.data"))).RootElement);
			Assert.True(File.Exists(Path.Combine(path2, face)), face);
			host.AssertNoExceptions();
		}
	}

	/// <summary>
	/// Walks from the first clip through its first pys entry, first sticker and first character to
	/// facepath. A missing level throws, which fails the test.
	/// </summary>
	static string FacePath(JsonElement saved)
	{
		return saved.GetProperty("rs")[0].GetProperty("pys")[0].GetProperty("sticks")[0]
			.GetProperty("characterDatas")[0].GetProperty("facepath").GetString();
	}

	[Fact]
	public void ResetAndClearEmptyTheProject()
	{
		using (HostFixture host = new HostFixture(true))
		{
			host.OpenNew();
			PlaceAndRecord(host);

			// The first clip's capture is copied as the project's screenshot.
			host.Send("createFirstScreenShot", "{}");
			// The first four bytes are then compared with the PNG file signature, so the copied
			// file is a real image.
			string shot = host.Last("OnCaptureImageFinish")[0];
			Assert.Equal(shot, host.Last("onCopy")[1]);
			Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(shot)[0..4]);

			host.Send("GetResetState", "{\"isvr\":\"0\"}");
			// Before the reset, the first argument is "true" because the project holds a clip.
			// Reset reports "false" within the same Send.
			Assert.Equal(new[] { "true", "false" }, host.Last("onResetState"));
			host.Send("Reset", "{\"isvr\":\"0\"}");
			Assert.Equal(new[] { "false", "false" }, host.Last("onResetState"));
			host.Step(10);
			Assert.Empty(FrameworkManager.Instance.mStickerFramework.sortedStickers);
			Assert.Equal(0, Video.mRecordDataList.Count);
			// Opened again, the reset project is a new one with nothing to reset.
			host.OpenNew();
			Assert.Equal(0, ClipInfo(host).GetProperty("array").GetArrayLength());
			host.Send("GetResetState", "{\"isvr\":\"0\"}");
			Assert.Equal(new[] { "false", "false" }, host.Last("onResetState"));

			host.Send("PlayAnimation", new { characterId = "", model = "", pkgid = "default", id = "idle01", type = "anim_single" });
			host.Step(10);
			Assert.Single(FrameworkManager.Instance.mStickerFramework.sortedStickers);
			// ClearStickers clears the VR editor's stickers too, though it was never entered.
			host.Send("ClearStickers", "{}");
			host.Step(10);
			Assert.Empty(FrameworkManager.Instance.mStickerFramework.sortedStickers);
			Assert.Equal(StateMachine.StateName.UIMERGE_MODE, Current);
			// Counts the sticks in the VR state's saved characterData JSON, which shows that the
			// VR side was emptied as well.
			Assert.Equal(0, StickerManager.GetStickCountFromJson(FrameworkManager.Instance.mResourceManager.mVRStateData.characterData));
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void ClearVideoClipCleansTheCustomSceneFolder()
	{
		using (HostFixture host = new HostFixture(true))
		{
			host.OpenNew();
			string scenes = Path.Combine(host.Folder, "custom_scene");
			// WriteAllText throws if the directory is missing, so custom_scene must already exist
			// once the project is open.
			File.WriteAllText(Path.Combine(scenes, "old.jpg"), "old");
			host.Send("ClearVideoClip", "{}");
			host.Step(5);
			// Stale files go; the default backgrounds stay.
			Assert.False(File.Exists(Path.Combine(scenes, "old.jpg")));
			Assert.True(File.Exists(Path.Combine(scenes, "main_default.jpg")));
			Assert.True(File.Exists(Path.Combine(scenes, "vr_default.jpg")));
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void CommandListRunsInOrderThenFinishes()
	{
		using (HostFixture host = new HostFixture(true))
		{
			host.OpenNew();
			// The call count is noted first, so that only calls made by the list are compared.
			// ExecuteList runs within the Send, so no stepping is needed.
			int before = UnityToAndroid.Calls.Count;
			host.Send("ExecuteList", JsonSerializer.Serialize(new
			{
				userData = "list-1",
				cmdlist = new[] {
					new { cmd = "SetMaxRecordFrame", parameter = "{\"maxframe\":\"120\"}" },
					new { cmd = "GetResetState", parameter = "{\"isvr\":\"1\"}" } }
			}));
			List<UnityToAndroid.Call> after = UnityToAndroid.Calls.GetRange(before, UnityToAndroid.Calls.Count - before);
			// Each command's callback comes in list order, and OnCmdFinish carrying the userData
			// comes last.
			Assert.Equal(new[] { "onUpdateMaxRecordFrame", "onResetState", "OnCmdFinish" }, after.ConvertAll(c => c.Name));
			Assert.Equal(new[] { "120" }, after[0].Args);
			Assert.Equal(new[] { "list-1" }, after[2].Args);
			host.AssertNoErrors();
		}
		// The list set this static value to 120, so it is put back for the other tests.
		ErrorHandle.mDefaultMaxFrame = 360;
	}

	[Fact]
	public void UnknownCommandStopsTheList()
	{
		using (HostFixture host = new HostFixture(true))
		{
			host.OpenNew();
			host.Send("ExecuteList", JsonSerializer.Serialize(new
			{
				userData = "list-2",
				cmdlist = new[] {
					new { cmd = "SetFadeOut", parameter = "{\"fadeout\":\"2\"}" },
					new { cmd = "NoSuchCommand", parameter = "{}" },
					new { cmd = "SetFadeOut", parameter = "{\"fadeout\":\"1\"}" } }
			}));
			// The first SetFadeOut of 2 stored 2 × 30 = 60. The unknown command throws
			// KeyNotFoundException, which ends the list, so the third command and OnCmdFinish
			// never run.
			Assert.Equal(60, ErrorHandle.mDefaultFadeout);
			Assert.Empty(host.Calls("OnCmdFinish"));
			Assert.Contains(host.Errors, e => e.Contains("KeyNotFoundException"));
		}
		ErrorHandle.mDefaultFadeout = 90;
	}

	[Fact]
	public void RuntimeSettingsTakeEffect()
	{
		using (HostFixture host = new HostFixture(true))
		{
			try
			{
				host.OpenNew();
				host.Send("SetDebug", "{\"debug\":\"1\"}");
				host.Send("ChangeState", "{\"state\":7}");
				// With debug on, every received message is logged with this prefix. With it off,
				// nothing is logged for the same path.
				Assert.Contains(host.Errors, e => e.StartsWith("[ Unity ] Receive message from Xcode: ChangeState"));
				Assert.IsType<StateOfUfo>(FrameworkManager.Instance.mStateMachine.CurrentState);
				host.Send("SetDebug", "{\"debug\":\"0\"}");
				// The error list is cleared after debug is turned off, so only the effects of the
				// next ChangeState count.
				host.Errors.Clear();
				host.Send("ChangeState", "{\"state\":13}");
				host.Step(10);
				Assert.Empty(host.Errors);

				host.Send("SetUpdateFramePause", "{\"pause\":\"1\"}");
				// Pausing lowers the target frame rate to 5 and stops the vbg control's counting.
				// Unpausing restores 30.
				Assert.Equal(5, Application.targetFrameRate);
				Assert.False(FrameworkManager.Instance.mSceneManager.mVbgControl.isCounting);
				host.Send("SetUpdateFramePause", "{\"pause\":\"0\"}");
				Assert.Equal(30, Application.targetFrameRate);

				host.Send("SetFadeOut", "{\"fadeout\":\"1.5\"}");
				// Fadeout is given in seconds and stored times 30: 1.5 × 30 = 45.
				Assert.Equal(45, ErrorHandle.mDefaultFadeout);

				ResourceManager resources = FrameworkManager.Instance.mResourceManager;
				Assert.NotEmpty(resources.mTextures);
				// ReleaseAllMemory empties the texture cache within the Send. For
				// UnloadUnusedAsset, the test only checks that no errors follow over the next
				// frames.
				host.Send("ReleaseAllMemory", "{}");
				Assert.Empty(resources.mTextures);
				host.Step(2);
				host.Send("UnloadUnusedAsset", "{}");
				host.Step(2);
				host.AssertNoErrors();
			}
			finally
			{
				// Restored in finally so that a failed assertion cannot leave debug logging or the
				// changed fadeout active for other tests.
				Log.SetDebug(false);
				ErrorHandle.mDefaultFadeout = 90;
			}
		}
	}

	[Fact]
	public void FramePauseWaitsWhileAClipIsCaptured()
	{
		using (HostFixture host = new HostFixture(true))
		{
			host.OpenNew();
			host.Send("PlayAnimation", new { characterId = "", model = "", pkgid = "default", id = "idle01", type = "anim_single" });
			host.Step(10);
			host.Send("StartRecordProcess", "{}");
			// The clip's thumbnail is being captured: the pause waits for it to be written.
			Assert.True(Video.mIsCapture);
			host.Send("SetUpdateFramePause", "{\"pause\":\"1\"}");
			Assert.Equal(30, Application.targetFrameRate);
			Assert.True(host.StepUntil("OnCaptureImageFinish"));
			Assert.Equal(5, Application.targetFrameRate);
			host.AssertNoExceptions();
		}
	}
}
