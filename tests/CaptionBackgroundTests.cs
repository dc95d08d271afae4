/*
 * Drives the framework through a host fixture to check the caption, the developer console reached
 * by typing captions, and the image, video, mask and VR backgrounds. Each test builds a fixture
 * with Start, sends host commands by name with JSON or anonymous-object arguments, and runs frames
 * with Step or StepUntil. It then reads the calls the framework made back to the host, or the live
 * scene objects reached through FrameworkManager.Instance. Static settings such as
 * ErrorHandle.isShowTextRange and mDefaultMaxFrame would carry into later tests, so they are saved
 * first and put back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;
using com.bravenix.moment.framework.unity;

// Jobs 10, 11 and 12: the caption, the developer console typed as a caption, the backgrounds.
public class CaptionBackgroundTests
{
	// The sample project with the images and the video file of tests/data/caption beside it.
	static HostFixture Start()
	{
		HostFixture host = new HostFixture(true);
		// File.Copy is called without overwrite, so a data file whose name already exists in the
		// project folder throws and fails setup.
		foreach (string f in Directory.GetFiles(HostFixture.Data("caption")))
			System.IO.File.Copy(f, Path.Combine(host.Folder, Path.GetFileName(f)));
		return host;
	}

	/// <summary>
	/// Because this helper is named File, it hides System.IO.File inside the class, which is why
	/// every file-system call here spells out System.IO.File.
	/// </summary>
	static string File(HostFixture host, string name) { return Path.Combine(host.Folder, name); }

	static TextProperty Property { get { return FrameworkManager.Instance.mVideoFramework.mTextProperty; } }

	/// <summary>
	/// Builds a SetTextWithFilename argument with no image file and no text attributes, the form a
	/// typed caption takes; the developer console test sends its commands this way.
	/// </summary>
	static string Typed(string caption)
	{
		return JsonSerializer.Serialize(new { filename = "", text_attrib = "", caption = caption });
	}

	[Fact]
	public void CaptionIsPlacedShownHiddenRecordedAndSaved()
	{
		using (HostFixture host = Start())
		{
			host.OpenNew();
			// The caption image comes with a 200 by 50 box, which the scale check below depends
			// on; the texture width of 8 comes from text.png itself.
			host.Send("SetTextWithFilename", new { filename = File(host, "text.png"), text_attrib = "{\"size\":20}", caption = "hello", width = "200", height = "50" });
			host.Step();
			GameObject text = Property.mTextObject;
			Assert.Equal(8, text.GetComponent<MeshRenderer>().material.mainTexture.width);
			Assert.Equal(ErrorHandle.mDefaultTextPos, text.transform.localPosition);
			// Only the ratio of the scale axes is checked: 200 / 50 = 4, to three decimal places.
			Assert.Equal(4f, text.transform.localScale.x / text.transform.localScale.y, 3);
			Assert.Equal("Default", LayerMask.LayerToName(text.layer));
			// Showing and hiding swap the object's layer between Hide and Default, and the change
			// is visible at once without a Step.
			host.Send("SetTextShow", "{\"isshow\":\"0\"}");
			Assert.Equal("Hide", LayerMask.LayerToName(text.layer));
			host.Send("SetTextShow", "{\"isshow\":\"1\"}");
			Assert.Equal("Default", LayerMask.LayerToName(text.layer));

			host.Send("StartRecordProcess", "{}");
			host.Step(5);
			// A caption set in the middle of recording must be kept in the clip, so the autosave's
			// first clip is read back below and its property list searched for an entry with key
			// st holding the text.
			host.Send("SetTextWithFilename", Typed("plain words"));
			host.Step(5);
			host.Send("StopRecordProcess", "{}");
			host.Step(3);
			// Read three frames after StopRecordProcess, by which point the autosave is expected
			// to hold the finished clip.
			JsonElement clip = JsonDocument.Parse(System.IO.File.ReadAllText(Path.Combine(host.Folder, "autosave", "frs43.data"))).RootElement.GetProperty("rs")[0];
			Assert.Contains(clip.GetProperty("pys").EnumerateArray(), p => p.GetProperty("key").GetString() == "st" && p.GetProperty("t").GetString() == "plain words");

			// A caption shown before the photo page is shown again after it.
			Assert.True(Property.isTextVisible);
			host.Send("enterPhotoPage", "{}");
			// Waits at most 30 frames for the OnState call that follows entering the photo page.
			Assert.True(host.StepUntil("OnState", 30));
			host.Send("leavePhotoPage", "{}");
			host.Step(5);
			Assert.True(Property.isTextVisible);
			Assert.Equal("Default", LayerMask.LayerToName(Property.mTextObject.layer));
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void PlainCaptionIsDrawnByTheHostBeforeItIsShownAgain()
	{
		using (HostFixture host = Start())
		{
			host.OpenNew();
			host.Send("SetTextWithFilename", Typed("plain words"));
			// Earlier onSetSubTitle records are cleared so that the waits and checks below only
			// see calls made after the work folder is set.
			host.Calls("onSetSubTitle").Clear();
			// Setting the work folder makes the framework ask the host to draw the plain caption:
			// onCreateSubTitle carries the text first and the image path it expects second.
			host.Send("SetWorkFolder", new { folder = "", draft = "0", isvr = "0" });
			Assert.True(host.StepUntil("onCreateSubTitle"));
			string[] create = host.Last("onCreateSubTitle");
			Assert.Equal("plain words", create[0]);
			// Not shown while the host has not drawn it.
			host.Step(10);
			// Ten frames without SetTextReady must not produce an onSetSubTitle for the text, so
			// the caption stays hidden until the host answers.
			Assert.DoesNotContain(UnityToAndroid.Calls, c => c.Name == "onSetSubTitle" && c.Args[0] == "plain words");

			// Plays the host's part by writing an image at the requested path and reporting it
			// ready with a 120 by 30 size, which becomes mTextBounds.
			System.IO.File.Copy(File(host, "text.png"), create[1]);
			host.Send("SetTextReady", new { file = create[1], width = "120", height = "30" });
			Assert.True(host.StepUntil("onSetSubTitle"));
			Assert.Equal("plain words", host.Last("onSetSubTitle")[0]);
			Assert.Equal(new Vector2(120, 30), Property.mTextBounds);
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void DeveloperConsoleBindsItsCommandsWhileEnabled()
	{
		// The console reads its files from the phone's /sdcard/DCIM: the test makes them there.
		string dcim = "/sdcard/DCIM";
		// Records the highest directory the test itself creates: /sdcard when absent, otherwise
		// /sdcard/DCIM when absent, otherwise nothing. The finally block deletes only that
		// directory, so folders that already existed stay.
		string made = !Directory.Exists("/sdcard") ? "/sdcard" : !Directory.Exists(dcim) ? dcim : null;
		// A fresh id keeps the .info file name unique, and the viode command below is given the
		// same id to find it.
		string id = Guid.NewGuid().ToString("N");
		string info = Path.Combine(dcim, "video_" + id + ".info");
		// The "s text" command flips this static flag, so its value is kept here and restored in
		// finally.
		bool showTextRange = ErrorHandle.isShowTextRange;
		using (HostFixture host = Start())
		{
			try
			{
				host.OpenNew();
				host.Send("SetDebug", "{\"debug\":\"1\"}");
				// Before "enable true", typed commands are plain captions even with debug on, so
				// "state" must write no "current state =" error.
				host.Send("SetTextWithFilename", Typed("state"));
				Assert.DoesNotContain(host.Errors, e => e.StartsWith("current state ="));
				host.Send("SetTextWithFilename", Typed("enable true"));
				host.Send("SetTextWithFilename", Typed("state"));
				// Once enabled, "state" reports the current state through the error log, which is
				// UIMERGE_MODE for a newly opened project.
				Assert.Contains(host.Errors, e => e.StartsWith("current state = UIMERGE_MODE"));
				// Debug is turned off again, yet the commands below still run: the binding follows
				// "enable" and not SetDebug.
				host.Send("SetDebug", "{\"debug\":\"0\"}");

				host.Send("SetTextWithFilename", Typed("s text"));
				// "s text" inverts the flag, so the check compares against the saved value negated
				// rather than against a constant.
				Assert.Equal(!showTextRange, ErrorHandle.isShowTextRange);

				host.Send("SetTextWithFilename", Typed("mask show"));
				// "mask show" hands the host /sdcard/DCIM/mask.png through onCopy, and "mask hide"
				// hands it an empty path.
				Assert.Equal("/sdcard/DCIM/mask.png", host.Last("onCopy")[0]);
				host.Send("SetTextWithFilename", Typed("mask hide"));
				Assert.Equal("", host.Last("onCopy")[0]);

				Directory.CreateDirectory(dcim);
				// The .info file has the same fields that setBackgroundInfo takes. "viode" plus
				// the id makes the console read video_<id>.info from DCIM and play the file it
				// names.
				System.IO.File.WriteAllText(info, JsonSerializer.Serialize(new { file = File(host, "bg.mp4"), top = "0", left = "0", width = "640", height = "640", videowidth = "640", videoheight = "640", begin = "0", end = "0" }));
				host.Send("SetTextWithFilename", Typed("viode " + id));
				Assert.True(host.StepUntil("OnPlayVideo"));
				Assert.Equal(File(host, "bg.mp4"), host.Last("OnPlayVideo")[0]);

				host.Send("SetTextWithFilename", Typed("enable false"));
				// After "enable false" a console command counts as a caption again, so the onCopy
				// count must not change.
				int copies = host.Calls("onCopy").Count;
				host.Send("SetTextWithFilename", Typed("mask show"));
				Assert.Equal(copies, host.Calls("onCopy").Count);
				host.AssertNoExceptions();
			}
			finally
			{
				ErrorHandle.isShowTextRange = showTextRange;
				System.IO.File.Delete(info);
				if (made != null)
					Directory.Delete(made, true);
			}
		}
	}

	[Fact]
	public void VideoBackgroundFollowsTheEditorAndImageOrMaskTakeTurns()
	{
		// mDefaultMaxFrame is static and the max frame is set below, so the value is saved here
		// and restored in finally.
		int maxFrame = ErrorHandle.mDefaultMaxFrame;
		using (HostFixture host = Start())
		{
			try
			{
				host.OpenNew();
				SceneManager scene = FrameworkManager.Instance.mSceneManager;
				// An image background is reported to the host with onSetScene as "0" and the path,
				// and its texture, 4 pixels wide, goes onto mCustomSceneRender.
				host.Send("SetBackGraound", new { bgpath = File(host, "bg.png") });
				Assert.Equal(new[] { "0", File(host, "bg.png") }, host.Last("onSetScene"));
				Assert.Equal(4, scene.mCustomSceneRender.material.mainTexture.width);

				// The range is cut to the longest record: 10 + 30.
				host.Send("SetMaxRecordFrame", "{\"maxframe\":\"30\"}");
				// The video asks for frames 10 to 400, but with a max record frame of 30 the range
				// is cut to 10 + 30 = 40. OnPlayVideo therefore gets the file, 10, 40 and 10 again
				// as its fourth argument.
				host.Send("setBackgroundInfo", new { file = File(host, "bg.mp4"), top = "0", left = "0", width = "640", height = "640", videowidth = "640", videoheight = "640", begin = "10", end = "400" });
				Assert.True(host.StepUntil("OnStartPlayVideo"));
				Assert.Equal(new[] { File(host, "bg.mp4"), "10", "40", "10" }, host.Last("OnPlayVideo")[..4]);
				// Three steps after playback starts, the texture updates have gone from 10 to 13,
				// and the control's frame count agrees.
				host.Step(3);
				Assert.Equal("13", host.Last("OnUpdateVideoTexture")[0]);
				Assert.Equal(13, scene.mVbgControl.getFrameCount());

				// While paused no texture updates arrive; one step after resume the frame moves on
				// from 13 to 14.
				host.Send("FramePause", "{}");
				int updates = host.Calls("OnUpdateVideoTexture").Count;
				host.Step(3);
				Assert.Equal(updates, host.Calls("OnUpdateVideoTexture").Count);
				host.Send("FrameResume", "{}");
				host.Step();
				Assert.Equal("14", host.Last("OnUpdateVideoTexture")[0]);

				// The seek to 20 reaches the host as OnSeekVideo with the current end of 40, and
				// two steps later the texture is at frame 21.
				host.Send("SetVideoBackGroundPos", "{\"vbgpos\":\"20\"}");
				host.Step(2);
				Assert.Equal(new[] { "20", "40" }, host.Last("OnSeekVideo"));
				Assert.Equal("21", host.Last("OnUpdateVideoTexture")[0]);

				// After the range's last frame it goes back to its begin.
				host.Send("UpdateVideoFrameRange", "{\"begin\":\"5\",\"end\":\"8\",\"resetpos\":\"1\"}");
				// After the new 5 to 8 range with resetpos, the last four updates read 6, 7, 6, 7,
				// so no frame past 7 is shown. The host is told to seek back to 5 with end 8.
				host.Step(7);
				List<string> frames = host.Calls("OnUpdateVideoTexture").ConvertAll(c => c.Args[0]);
				Assert.Equal(new[] { "6", "7", "6", "7" }, frames.GetRange(frames.Count - 4, 4));
				Assert.Equal(new[] { "5", "8" }, host.Last("OnSeekVideo"));

				// A mask is handed to the host through onCopy and turns mSceneMaskObject on; an
				// empty file turns it off again.
				host.Send("SetBackgroundMask", new { file = File(host, "mask.png") });
				Assert.Equal(File(host, "mask.png"), host.Last("onCopy")[0]);
				Assert.True(scene.mSceneMaskObject.activeSelf);
				host.Send("SetBackgroundMask", "{\"file\":\"\"}");
				Assert.False(scene.mSceneMaskObject.activeSelf);

				// Going back to an image background ends the video: isVbg turns false and no
				// texture updates arrive over the next steps.
				host.Send("SetBackGraound", new { bgpath = File(host, "bg.png") });
				updates = host.Calls("OnUpdateVideoTexture").Count;
				host.Step(3);
				Assert.False(scene.isVbg);
				Assert.Equal(updates, host.Calls("OnUpdateVideoTexture").Count);
				host.AssertNoExceptions();
			}
			finally
			{
				ErrorHandle.mDefaultMaxFrame = maxFrame;
			}
		}
	}

	[Fact]
	public void VrEditorBackgroundTakesTheShapeOfItsType()
	{
		using (HostFixture host = Start())
		{
			// "1" opens the project in the VR editor, where backgrounds go onto mVrSceneObject.
			host.OpenNew("1");
			VideoFramework video = FrameworkManager.Instance.mVideoFramework;
			string bg = File(host, "bg.png");
			// vrbgtype 2 builds a VRCylinder and leaves no VRSphere in the scene.
			host.Send("SetBackGraound", new { bgpath = bg, vrbgtype = "2", width = "2048", height = "1024" });
			host.Step();
			Assert.Equal("VRCylinder", video.mVrSceneObject.name);
			Assert.Null(GameObject.Find("VRSphere"));
			Assert.Equal(4, video.mVrSceneObject.GetComponent<Renderer>().material.mainTexture.width);

			// A background field in the same command is kept as vrSceneBackgroundPath, apart from
			// bgpath.
			host.Send("SetBackGraound", new { bgpath = bg, vrbgtype = "2", width = "2048", height = "1024", background = File(host, "mask.png") });
			Assert.Equal(File(host, "mask.png"), video.vrSceneBackgroundPath);

			// A plane, like any type that is not a cylinder, is shown on the sphere.
			foreach (string type in new[] { "1", "0" })
			{
				host.Send("SetBackGraound", new { bgpath = bg, vrbgtype = type, width = "2048", height = "1024" });
				host.Step();
				Assert.Equal("VRSphere", video.mVrSceneObject.name);
				Assert.Null(GameObject.Find("VRCylinder"));
				Assert.Equal(VR_BGMODEL.VR_SPHERE, video.mModel);
			}
			// As in the merge editor, the host is still told "0" and the image path through
			// onSetScene.
			Assert.Equal(new[] { "0", bg }, host.Last("onSetScene"));
			host.AssertNoExceptions();
		}
	}
}
