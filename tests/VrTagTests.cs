using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using com.bravenix.moment.framework.unity;

// Jobs 14, 15 and 16: the VR player, the VR editor and tags.
public class VrTagTests
{
	static StateMachine.StateName Current { get { return FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME; } }

	static StateOfVrPlayMode Player { get { return (StateOfVrPlayMode)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VRPLAY_MODE); } }

	// The sample folder, with a thumbnail for each video id and what the app knows of v1 (a
	// panorama) and v3 (a 120-degree strip).
	static HostFixture Start()
	{
		HostFixture host = new HostFixture(true);
		Directory.CreateDirectory(Path.Combine(host.Folder, "thumbs"));
		foreach (string id in new[] { "v1", "v2", "v3", "v4", "v5" })
			File.Copy(Path.Combine(host.Folder, "custom_scene", "vr_default.jpg"), Path.Combine(host.Folder, "thumbs", id + ".jpg"));
		UnityToAndroid.VideoInfos["v1"] = "{\"isvr\":\"1\",\"scene_angle\":\"0\"}";
		UnityToAndroid.VideoInfos["v3"] = "{\"isvr\":\"1\",\"scene_angle\":\"120\"}";
		return host;
	}

	static void EnterPlayer(HostFixture host, string mode, string playid = "v1", string[] list = null)
	{
		host.Send("enterVRMode", new { thumbnailurl = "file://" + host.Folder + "/thumbs", videourl = "http://videos.invalid/vr",
			videolist = list ?? new[] { "v1", "v2", "v3", "v4", "v5" }, playid = playid, vrmode = mode });
		Assert.True(host.StepUntil("OnState"));
		host.Step(3);
	}

	// The head turned to look at the object (the rig sits at the origin).
	static void LookAt(HostFixture host, string path)
	{
		Input.SetGyroAttitude(Quaternion.LookRotation(GameObject.Find(path).transform.position));
		host.Step(2);
	}

	static void Tap(HostFixture host, float x = 360, float y = 640)
	{
		host.Touch("began", x, y);
		host.Step(1);
		host.Touch("ended", x, y);
		host.Step(3);
	}

	static void Drag(HostFixture host, float x, float y, float toX, float toY)
	{
		host.Touch("began", x, y);
		host.Step(12);
		host.Touch("moved", toX, toY);
		host.Step(1);
		host.Touch("ended", toX, toY);
		host.Step(3);
	}

	static List<string> Played(HostFixture host)
	{
		return host.Calls("onPlayVRVideo").ConvertAll(c => c.Args[0]);
	}

	const string Menu = "UIManager/Menu(Clone)/Canvas/";

	[Fact]
	public void VrPlayerPlaysTheThumbnailChosenWithGazeAndTap()
	{
		using (HostFixture host = Start())
		{
			EnterPlayer(host, "0");
			Assert.Equal("15", host.Last("OnState")[0]);
			Assert.Equal(new[] { "v1" }, host.Last("onGetVideoInfo"));
			Assert.Equal(new[] { "http://videos.invalid/vr/v1.mp4" }, Played(host));

			// A tap with the gaze on nothing opens the menu of thumbnails.
			Tap(host);
			Assert.True(Player.mIsMenuOn);
			host.Step(3);
			LookAt(host, Menu + "RawImage_2");
			Tap(host);
			Assert.False(Player.mIsMenuOn);
			Assert.Equal("http://videos.invalid/vr/v2.mp4", Played(host)[1]);
			Assert.Equal(1, Player.mCurrentVideoIdIndex);
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void VideoMenuAndPagesFollowTheList()
	{
		using (HostFixture host = Start())
		{
			EnterPlayer(host, "0");
			// The video menu lies below the view: looking down and at NEXT plays the next video.
			Input.SetGyroAttitude(Quaternion.Euler(67, 0, 0));
			host.Step(2);
			Assert.False(GameObject.Find("UIManager/VideoMenu(Clone)/Canvas/PREVIOUS").activeSelf);
			LookAt(host, "UIManager/VideoMenu(Clone)/Canvas/NEXT");
			Tap(host);
			Assert.Equal("http://videos.invalid/vr/v2.mp4", Played(host)[1]);

			// Five videos make two pages; going to the last one asks for more, once.
			Input.SetGyroAttitude(Quaternion.identity);
			host.Step(2);
			Tap(host);
			host.Step(3);
			Assert.Empty(host.Calls("onGetVRList"));
			LookAt(host, Menu + "down");
			Tap(host);
			Assert.Single(host.Calls("onGetVRList"));
			Assert.Equal("v5", GameObject.Find(Menu + "RawImage_1").GetComponent<VideoButton>().videoid);
			Assert.False(GameObject.Find(Menu + "RawImage_2").activeSelf);
			// More ids are added to the list; shown again, the menu has a next page, which asks again.
			host.Send("setVRList", new { vrlist = new[] { "v6", "v7", "v8", "v9" } });
			Assert.Equal(9, Player.mVrIdList.Count);
			Tap(host);
			Assert.False(Player.mIsMenuOn);
			Tap(host);
			Tap(host);
			Assert.Equal(2, host.Calls("onGetVRList").Count);
			Assert.Equal("v9", GameObject.Find(Menu + "RawImage_1").GetComponent<VideoButton>().videoid);
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void MenuOpensOnThePageOfThePlayedVideo()
	{
		using (HostFixture host = Start())
		{
			EnterPlayer(host, "0", "v6", new[] { "v1", "v2", "v3", "v4", "v5", "v6" });
			Tap(host);
			Assert.True(Player.mIsMenuOn);
			Assert.Equal("v5", GameObject.Find(Menu + "RawImage_1").GetComponent<VideoButton>().videoid);
			// Entered again for the first id (the list kept), the menu goes back to the first page.
			host.OpenNew();
			EnterPlayer(host, "0", "v1", new string[0]);
			Tap(host);
			Assert.True(Player.mIsMenuOn);
			Assert.Equal("v1", GameObject.Find(Menu + "RawImage_1").GetComponent<VideoButton>().videoid);
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void PlayerLeftBeforeItsSetupEntersTheNextState()
	{
		using (HostFixture host = Start())
		{
			// The shop is asked for in the same frame as the player.
			host.Send("enterVRMode", new { thumbnailurl = "file://" + host.Folder + "/thumbs", videourl = "http://videos.invalid/vr",
				videolist = new[] { "v1", "v2" }, playid = "v1", vrmode = "0" });
			host.Send("EnterShop", "{}");
			Assert.Equal(StateMachine.StateName.STORE, Current);
			Assert.True(host.StepUntil("OnState"));
			Assert.Equal("3", host.Last("OnState")[0]);
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void ScreenModesMoveThePictureAndTheInput()
	{
		using (HostFixture host = Start())
		{
			EnterPlayer(host, "1");
			Camera vr = Player.mVrMainCamera;
			Assert.Same(FrameworkManager.Instance.mVideoFramework.getVRRenderTarget, vr.targetTexture);
			Assert.False(Cardboard.SDK.VRModeEnabled);
			// Full screen has no menu: a tap does nothing.
			Tap(host);
			Assert.False(Player.mIsMenuOn);

			host.Send("setVRScreenMode", new { mode = "0" });
			Assert.Null(vr.targetTexture);
			Assert.Same(vr, Camera.main);
			Assert.True(Cardboard.SDK.VRModeEnabled);
			Assert.True(GameObject.Find("EventSystem").GetComponent<GazeInputModule>().enabled);
			// The back button is passed on to the app in the headset and full-screen views only.
			Input.SetKeyDown(KeyCode.Escape);
			host.Step(1);
			Assert.Single(host.Calls("onVrBack"));

			host.Send("leaveVRMode", "{}");
			Assert.Equal(VR_SCREEN_MODE.VR_SCREEN_MODE_HOME, Player.mVrScreenMode);
			Assert.Same(FrameworkManager.Instance.mSceneManager.mSecondCamera.targetTexture, vr.targetTexture);
			Assert.False(GameObject.Find("EventSystem").GetComponent<GazeInputModule>().enabled);
			Assert.Equal(StateMachine.StateName.VRPLAY_MODE, Current);
			Input.SetKeyDown(KeyCode.Escape);
			host.Step(1);
			Assert.Single(host.Calls("onVrBack"));

			host.Send("setVrOrientation", new { orientation = "3" });
			Assert.Equal(ScreenOrientation.LandscapeRight, FrameworkManager.Instance.mVideoFramework.mUIOrientation);
			host.Step(3);
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void SceneAngleChoosesTheBackgroundOncePerPost()
	{
		using (HostFixture host = Start())
		{
			EnterPlayer(host, "2", "v3");
			Assert.Equal("v3", Player.mKeepPostId);
			Assert.Equal(VR_BGMODEL.VR_CYLINDER, Player.mBackgroundModel);
			Assert.Equal(120f, FrameworkManager.Instance.mVideoFramework.vrSceneAngle);
			Assert.NotNull(GameObject.Find("vrScene/Cylinder_180(Clone)"));

			// The same post again changes nothing; another post at 0 degrees is a panorama.
			host.Send("setVrSceneAngle", new { angle = "0", postid = "v3" });
			host.Step(2);
			Assert.Equal(VR_BGMODEL.VR_CYLINDER, Player.mBackgroundModel);
			host.Send("setVrSceneAngle", new { angle = "0", postid = "v4" });
			host.Step(2);
			Assert.Equal(VR_BGMODEL.VR_SPHERE, Player.mBackgroundModel);
			Assert.NotNull(GameObject.Find("vrScene/VRSphere(Clone)"));
			Assert.Null(GameObject.Find("vrScene/Cylinder_180(Clone)"));
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void PlayerTagsOfTheShownPostAreClickedByGazeOrTouch()
	{
		using (HostFixture host = Start())
		{
			EnterPlayer(host, "0", "v3");
			// Tags of another post are not shown.
			host.Send("setTags", new { postid = "v9", tags = new Dictionary<string, object> { { "t0", new { pos = "0,0,0", rot = "0,0,0" } } } });
			host.Step(2);
			Assert.Null(GameObject.Find("vrScene/t0"));
			host.Send("setTags", new { postid = "v3", tags = new Dictionary<string, object> { { "t1", new { pos = "0,0,0", rot = "0,0,0" } } } });
			host.Step(2);
			LookAt(host, "vrScene/t1/tag(Clone)");
			Tap(host);
			Assert.Equal(new[] { "v3", "t1" }, host.Last("onTagClick"));
			Assert.False(Player.mIsMenuOn);

			host.Send("setVRScreenMode", new { mode = "1" });
			host.Step(2);
			Tap(host);
			Assert.Equal(2, host.Calls("onTagClick").Count);
			// A drag is no click.
			Drag(host, 360, 640, 380, 640);
			Assert.Equal(2, host.Calls("onTagClick").Count);

			// An empty post id clears them.
			host.Send("setTags", new { postid = "" });
			host.Step(2);
			Assert.Empty(GameObject.FindGameObjectsWithTag("tag"));
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void VrEditorPlacesStickersInTheVrSceneAndReenters()
	{
		using (HostFixture host = Start())
		{
			host.OpenNew("1");
			Assert.Equal("17", host.Last("OnState")[0]);
			host.Send("PlayAnimation", new { characterId = "", model = "", pkgid = "default", id = "idle01", type = "anim_single" });
			host.Step(10);
			Assert.Equal("1", System.Text.Json.JsonDocument.Parse(host.Last("onChangeSticker")[0]).RootElement.GetProperty("stickercount").GetString());
			Character c = FrameworkManager.Instance.mStickerFramework.GetFocusSticker().focusCharacter;
			Assert.Equal("vrScene", c.GameObject.transform.root.name);

			// Entered again from within, the editor restores the sticker.
			int states = host.Calls("OnState").Count;
			host.Send("enterVREditor", "{}");
			Assert.True(host.StepUntil("OnState"));
			Assert.Equal(states + 1, host.Calls("OnState").Count);
			Assert.Equal("17", host.Last("OnState")[0]);
			Assert.Equal("1", System.Text.Json.JsonDocument.Parse(host.Last("onChangeSticker")[0]).RootElement.GetProperty("stickercount").GetString());
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void VrQualityPicksTheLowModelsAndEnterVrEditorElsewhereOpensTheEditor()
	{
		using (HostFixture host = Start())
		{
			host.Send("setVRQuality", new { texture_quality = "4", model_quality = "1" });
			Assert.Equal(VR_TEXTURE_EXPORT_QUALITY.VR_TEXTURE_1024_512, FrameworkManager.Instance.mVideoFramework.mVRExportTextureQuality);
			EnterPlayer(host, "0");
			host.Send("setVrSceneAngle", new { angle = "0", postid = "v1" });
			host.Step(2);
			Assert.NotNull(GameObject.Find("vrScene/VRLowSphere(Clone)"));
			host.Send("setVrSceneAngle", new { angle = "100", postid = "v2" });
			host.Step(2);
			Assert.NotNull(GameObject.Find("vrScene/VRLowCylinder(Clone)"));
			host.Send("enterVREditor", "{}");
			Assert.True(host.StepUntil("OnState"));
			Assert.Equal("17", host.Last("OnState")[0]);
			host.AssertNoExceptions();
		}
	}

	// The VR editor's preview of a blank clip, then the tag mode on it.
	static void EnterTagMode(HostFixture host)
	{
		host.OpenNew("1");
		host.Send("PlayRecordData", new { loop = "1" });
		host.Step(5);
		host.Send("enterAddTagMode", "{}");
		host.Step(5);
	}

	// A tap on the object as the edit camera shows it.
	static void TapOn(HostFixture host, string path)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(GameObject.Find(path).transform.position);
		Tap(host, p.x, p.y);
	}

	static string Json(string[] args, string key)
	{
		return System.Text.Json.JsonDocument.Parse(args[0]).RootElement.GetProperty(key).GetString();
	}

	[Fact]
	public void TagModeMakesTagsFromThePreTagAndDeletesThemInTheTrash()
	{
		using (HostFixture host = Start())
		{
			EnterTagMode(host);
			Assert.Equal("18", host.Last("OnState")[0]);
			// A tap on empty space shows the pre-tag there, its buttons on the other side.
			Tap(host, 300, 640);
			GameObject post = GameObject.Find("vrScene/pre_tag/pre_tag(Clone)/post_right");
			Assert.Equal(LayerMask.NameToLayer("Default"), post.layer);
			Assert.Equal(LayerMask.NameToLayer("Hide"), GameObject.Find("vrScene/pre_tag/pre_tag(Clone)/post_left").layer);
			TapOn(host, "vrScene/pre_tag/pre_tag(Clone)/post_right");
			string id = host.Last("onClickPostFromTag")[0];
			Assert.Equal(id, Json(host.Last("onUpdateTagPosition"), "tagId"));
			Assert.Equal(LayerMask.NameToLayer("Hide"), post.layer);

			// A tap on the tag clicks it; a drag onto the trash deletes it.
			TapOn(host, "vrScene/" + id + "/touch_tag(Clone)");
			Assert.Equal(new[] { id }, host.Last("onTagClick"));
			Vector3 tag = Camera.main.WorldToScreenPoint(GameObject.Find("vrScene/" + id + "/touch_tag(Clone)").transform.position);
			host.Touch("began", tag.x, tag.y);
			host.Step(12);
			Vector3 trash = Camera.main.WorldToScreenPoint(GameObject.Find("CardboardMain(Clone)/Head/EditCamera/trash_button").transform.position);
			host.Touch("moved", trash.x, trash.y);
			host.Step(1);
			host.Touch("ended", trash.x, trash.y);
			host.Step(3);
			Assert.Equal(new[] { id }, host.Last("onRemoveTag"));
			Assert.Null(GameObject.Find("vrScene/" + id));

			host.Send("leaveAddTagMode", "{}");
			Assert.Equal(StateMachine.StateName.PLAY_VIDEO, Current);
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void HostTagsAreAddedFacingTheViewMovedAndRemoved()
	{
		using (HostFixture host = Start())
		{
			EnterTagMode(host);
			// Added where the head looks, turned back to face it (the scene itself is turned 90).
			Input.SetGyroAttitude(Quaternion.Euler(0, 30, 0));
			host.Step(2);
			host.Send("addTag", new { tagId = "tag1" });
			host.Step(2);
			string[] added = host.Last("onUpdateTagPosition");
			Assert.Equal("tag1", Json(added, "tagId"));
			Assert.Equal("0,120,0", Json(added, "rot"));
			// A drag turns it and reports where it went, as no click.
			Drag(host, 360, 640, 360, 700);
			Assert.Equal(2, host.Calls("onUpdateTagPosition").Count);
			Assert.NotEqual("0,120,0", Json(host.Last("onUpdateTagPosition"), "rot"));
			Assert.Empty(host.Calls("onTagClick"));

			// The web button of the pre-tag asks for a web link.
			Input.SetGyroAttitude(Quaternion.identity);
			host.Step(2);
			Tap(host, 420, 640);
			TapOn(host, "vrScene/pre_tag/pre_tag(Clone)/web_left");
			string web = host.Last("onClickWebFromTag")[0];
			Assert.NotNull(GameObject.Find("vrScene/" + web));

			// Removed by the host, a tag goes without a notice; set tags replace them all; clear empties.
			host.Send("removeTag", new { tagId = "tag1" });
			host.Step(2);
			Assert.Null(GameObject.Find("vrScene/tag1"));
			Assert.Empty(host.Calls("onRemoveTag"));
			host.Send("setTags", new { postid = "p1", tags = new Dictionary<string, object> { { "a", new { pos = "0,0,0", rot = "0,30,0" } }, { "b", new { pos = "0,0,0", rot = "0,60,0" } } } });
			host.Step(2);
			Assert.Null(GameObject.Find("vrScene/" + web));
			Assert.Equal(new Vector3(0, 60, 0), GameObject.Find("vrScene/b").transform.localEulerAngles);
			// Set tags take the tag prefab even after touch tags were made.
			Assert.NotNull(GameObject.Find("vrScene/b/tag(Clone)"));
			host.Send("clearTags", "{}");
			host.Step(2);
			Assert.Empty(GameObject.FindGameObjectsWithTag("tag"));
			host.AssertNoExceptions();
		}
	}
}
