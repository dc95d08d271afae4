/*
 * Checks dressing, posing and face changes on the photo page, and the shop's previews, against the
 * dress data. Each test reads both the live character objects and the calls the framework makes to
 * the host, such as refreshAccessoryStatus and OnState. OpenPhotoPage enters the photo page
 * straight from a new fixture and waits for its OnState; Refreshed reads the last equip list sent
 * for a character id. Equip commands are sent for "editor" and reported for "right_RIGHT", while
 * UnEquipAccessory is reported under "editor". Worn items are found by their transform names under
 * the character's bones.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using com.bravenix.moment.framework.unity;

// Jobs 9 (dress and face on the photo page) and 13 (the shop), on tests/data/dress: a model body01 with
// a face, default items hair01, top01 (skinned), pants01; hair02 and dress01 to put on; material.sql
// holds their accessory_info rows and the accessory_rule exclusions (a dress excludes tops and pants).
public class DressShopTests
{
	static Character PhotoCharacter()
	{
		// The photo page's character is the sticker framework's right character.
		return FrameworkManager.Instance.mStickerFramework.GetRightCharacter();
	}

	static HostFixture OpenPhotoPage()
	{
		// There is no OpenNew here: enterPhotoPage is sent directly, and the fixture waits up to
		// 30 steps for its OnState.
		HostFixture host = new HostFixture(HostFixture.Data("dress"));
		host.Send("enterPhotoPage", "{}");
		Assert.True(host.StepUntil("OnState", 30));
		return host;
	}

	// The last equip list told to the host for that character: "ids|pkgids".
	static string Refreshed(HostFixture host, string characterId)
	{
		// In refreshAccessoryStatus calls the character id is argument 3, the item ids argument 2
		// and the package ids argument 1, so a default outfit reads
		// "hair01,top01,pants01|acc,acc,acc". Last throws if no call was made for that id.
		string[] a = host.Calls("refreshAccessoryStatus").Last(c => c.Args[3] == characterId).Args;
		return a[2] + "|" + a[1];
	}

	static Transform Bone(Character c, string name)
	{
		// Looks the bone up by name in mBones.
		return c.mBones[name];
	}

	static Color32 FacePixel(Character c)
	{
		// First throws if the face renderer m_facial_1_geo is missing. The pixel read is the first
		// one of its main texture, which changes when a new face is applied.
		SkinnedMeshRenderer face = c.mGameObject.GetComponentsInChildren<SkinnedMeshRenderer>().First(r => r.gameObject.name == "m_facial_1_geo");
		return ((Texture2D)face.material.GetTexture("_MainTex")).GetPixels32()[0];
	}

	[Fact]
	public void PhotoPageDressesPosesAndChangesTheFace()
	{
		using (HostFixture host = OpenPhotoPage())
		{
			// The photo page reports OnState "6" and sends OnUnity3dReady twice.
			Assert.Equal("6", host.Calls("OnState").Last().Args[0]);
			Assert.Equal(2, host.Calls("OnUnity3dReady").Count);
			Assert.Equal("hair01,top01,pants01|acc,acc,acc", Refreshed(host, "right_RIGHT"));
			Character c = PhotoCharacter();
			// The photo character is drawn on the photo layer, and the default hair hangs from
			// head_jnt.
			Assert.Equal(LayerMask.NameToLayer("photo"), c.mGameObject.layer);
			Assert.NotNull(Bone(c, "head_jnt").Find("hair01"));

			// The dress replaces top01 and pants01, which leaves "hair01,dress01" and attaches
			// dress01 under m_spineA_jnt.
			host.Send("EquipAccessory", new { characterId = "editor", id = "dress01", pkgid = "acc" });
			host.Step();
			Assert.Equal("hair01,dress01|acc,acc", Refreshed(host, "right_RIGHT"));
			Assert.NotNull(Bone(c, "m_spineA_jnt").Find("dress01"));
			Assert.Null(Bone(c, "m_spineA_jnt").Find("pants01"));

			// UnEquipAccessory is keyed character_id, not characterId, and its refresh is reported
			// under "editor"; the excluded defaults come back.
			host.Send("UnEquipAccessory", new { character_id = "editor", id = "dress01", pkgid = "acc" });
			host.Step();
			Assert.Equal("hair01,top01,pants01|acc,acc,acc", Refreshed(host, "editor"));
			Assert.Null(Bone(c, "m_spineA_jnt").Find("dress01"));

			// EquipAccessorySet replaces the whole outfit with the listed ids, which GetEquipItems
			// then returns in that order.
			host.Send("EquipAccessorySet", new { characterId = "right_RIGHT", ids = "hair02,dress01", pkgids = "acc,acc" });
			host.Step();
			c.Avatar.GetEquipItems(out string ids, out string pkgids);
			Assert.Equal("hair02,dress01", ids);
			Assert.NotNull(Bone(c, "head_jnt").Find("hair02"));

			// Photo id "2" plays pose01 on the character within three steps.
			host.Send("PlayPhotoAnimation", new { photo_ids = "2" });
			host.Step(3);
			Assert.True(c.mAnimatinPlayer.mAnimation.IsPlaying("pose01"));

			// The face is applied without a Step. OnChangeFaceSuccess is sent once for the
			// character, the face texture takes the pixel of faces/0/smile.png, and mFaceMd5 is
			// that file's MD5.
			host.Send("ChangeCharacterFace", new { characterId = "right_RIGHT", facedata = "smile" });
			Assert.Single(host.Calls("OnChangeFaceSuccess"), call => call.Args[0] == "right_RIGHT");
			Assert.Equal(new Color32(250, 200, 60, 255), FacePixel(c));
			Assert.Equal(Utility.Md5Sum(File.ReadAllBytes(Path.Combine(host.PackageFolder, "faces", "0", "smile.png"))), c.mFaceMd5);

			// Leaving returns to UIMERGE_MODE and moves the character to the Hide layer.
			host.Send("leavePhotoPage", "{}");
			host.Step(5);
			Assert.Equal(StateMachine.StateName.UIMERGE_MODE, FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME);
			Assert.Equal(LayerMask.NameToLayer("Hide"), c.mGameObject.layer);
			// leavePhotoPage itself logs its isVr line as an error.
			Assert.All(host.Errors, e => Assert.StartsWith("LeavePhotoPage isVr:", e));
		}
	}

	[Fact]
	public void AnItemReplacesTheItemsItsRuleExcludesAndDefaultsFillTheGaps()
	{
		using (HostFixture host = OpenPhotoPage())
		{
			Character c = PhotoCharacter();
			// Same type: hair02 replaces hair01; the others stay, the new item last.
			host.Send("EquipAccessory", new { characterId = "editor", id = "hair02", pkgid = "acc" });
			host.Step();
			Assert.Equal("top01,pants01,hair02|acc,acc,acc", Refreshed(host, "right_RIGHT"));
			Assert.Null(Bone(c, "head_jnt").Find("hair01"));

			// A dress excludes tops and pants; the top01 skin is taken off the character too.
			host.Send("EquipAccessory", new { characterId = "editor", id = "dress01", pkgid = "acc" });
			host.Step();
			Assert.Equal("hair02,dress01|acc,acc", Refreshed(host, "right_RIGHT"));
			Assert.Null(c.mGameObject.transform.Find("top01"));

			// Equipping a worn item takes it off: the defaults it excluded come back, hair02 stays.
			host.Send("EquipAccessory", new { characterId = "editor", id = "dress01", pkgid = "acc" });
			host.Step();
			Assert.Equal("hair02,top01,pants01|acc,acc,acc", Refreshed(host, "right_RIGHT"));
			// The restored skinned top is bound to this character's own bones, checked by identity
			// on its first bone.
			SkinnedMeshRenderer top = c.mGameObject.transform.Find("top01").GetComponent<SkinnedMeshRenderer>();
			Assert.Same(Bone(c, "m_spineA_jnt"), top.bones[0]);

			// An id without an accessory_info row changes nothing.
			host.Send("EquipAccessory", new { characterId = "editor", id = "nothing", pkgid = "acc" });
			Assert.Equal("hair02,top01,pants01|acc,acc,acc", Refreshed(host, "right_RIGHT"));
			host.AssertNoErrors();
		}
	}

	[Fact]
	public void AnItemWithoutBundleFailsAndLeavesTheDefaults()
	{
		using (HostFixture host = OpenPhotoPage())
		{
			// Deleting the dress bundle from the package folder makes loading fail. The host gets
			// onLoadAssetbundleFailed with the path relative to the package folder, and the
			// defaults stay on without an error being logged.
			File.Delete(Path.Combine(host.PackageFolder, "acc", "dress01.assetbundle"));
			host.Send("EquipAccessory", new { characterId = "editor", id = "dress01", pkgid = "acc" });
			host.Step();
			Assert.Contains(host.Calls("onLoadAssetbundleFailed"), call => call.Args[0] == "acc/dress01.assetbundle");
			Assert.Equal("hair01,top01,pants01|acc,acc,acc", Refreshed(host, "right_RIGHT"));
			host.AssertNoErrors();
		}
	}

	[Fact]
	public void PhotoPageTakesTheItemsAndFaceTheHostHolds()
	{
		using (HostFixture host = new HostFixture(HostFixture.Data("dress")))
		{
			// What the app last got from refreshAccessoryStatus and the face it keeps for the character.
			UnityToAndroid.refreshAccessoryStatus(true, "acc,acc", "dress01,hair02", "right_RIGHT");
			// Faces maps a character id to the face the host keeps for it. Both this and the
			// outfit are set before enterPhotoPage, so the page must take them rather than the
			// defaults.
			UnityToAndroid.Faces["right_RIGHT"] = "smile";
			host.Send("enterPhotoPage", "{}");
			Assert.True(host.StepUntil("OnState", 30));
			Character c = PhotoCharacter();
			// The item order from the host is kept, with dress01 before hair02.
			Assert.Equal("dress01,hair02|acc,acc", Refreshed(host, "right_RIGHT"));
			Assert.NotNull(Bone(c, "m_spineA_jnt").Find("dress01"));
			Assert.Equal("smile", c.mCharacterFaceData);
			Assert.Equal(new Color32(250, 200, 60, 255), FacePixel(c));
			host.AssertNoErrors();
		}
	}

	[Fact]
	public void ShopPreviewsAnimationsAndBackgroundsAndLeavesToTheEditor()
	{
		using (HostFixture host = new HostFixture(HostFixture.Data("dress")))
		{
			// The shop reports OnState "3", loads resources once, and sends OnUnity3dReady twice
			// and a focus call.
			host.Send("EnterShop", "{}");
			Assert.True(host.StepUntil("OnState", 30));
			Assert.Equal("3", host.Calls("OnState").Last().Args[0]);
			Assert.Single(host.Calls("onLoadResourceReady"));
			Assert.Equal(2, host.Calls("OnUnity3dReady").Count);
			Assert.NotEmpty(host.Calls("onFocusCharacter"));
			StickerManager stickers = FrameworkManager.Instance.mStickerFramework;

			// anim_env on storeEnv_RIGHT plays on the shop's environment character, which moves it
			// to the photo layer and names the id in onAnimationChoiceState.
			host.Send("PlayAnimation", new { characterId = "storeEnv_RIGHT", model = "", pkgid = "base", id = "rain01", type = "anim_env" });
			host.Step(2);
			Character env = stickers.GetStoreEnvCharacter();
			Assert.Equal(LayerMask.NameToLayer("photo"), env.mGameObject.layer);
			Assert.True(env.mAnimatinPlayer.mAnimation.IsPlaying("rain01"));
			Assert.Contains("rain01", host.Calls("onAnimationChoiceState").Last().Args[0]);

			// anim_single on an x_RIGHT id creates a preview sticker recorded in
			// currentStoreStickerId. Its focus character plays the pose, and the environment is
			// hidden.
			host.Send("PlayAnimation", new { characterId = "x_RIGHT", model = "", pkgid = "base", id = "pose01", type = "anim_single" });
			host.Step(2);
			string preview = stickers.currentStoreStickerId;
			Character model = stickers.GetSicker(preview).focusCharacter;
			Assert.Equal(LayerMask.NameToLayer("photo"), model.mGameObject.layer);
			Assert.True(model.mAnimatinPlayer.mAnimation.IsPlaying("pose01"));
			Assert.Equal(LayerMask.NameToLayer("Hide"), env.mGameObject.layer);

			string background = Path.Combine(host.Folder, "custom_scene", "default_scene.jpg");
			// Setting a background in the shop removes the preview sticker and stores the path as
			// BackGroundPath.
			host.Send("SetBackGraound", new { bgpath = background });
			host.Step(2);
			Assert.Null(stickers.GetSicker(preview));
			Assert.Equal(background, FrameworkManager.Instance.mVideoFramework.BackGroundPath);

			// Leaving the shop returns to UIMERGE_MODE with the preview gone.
			host.Send("LeaveShop", "{}");
			host.Step(5);
			Assert.Equal(StateMachine.StateName.UIMERGE_MODE, FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME);
			Assert.Null(stickers.GetSicker(preview));
			host.AssertNoErrors();
		}
	}

	[Fact]
	public void ShopLeftAtOnceStaysClosed()
	{
		using (HostFixture host = new HostFixture(HostFixture.Data("dress")))
		{
			host.OpenNew();
			int ready = host.Calls("onLoadResourceReady").Count;
			// EnterShop and LeaveShop are sent without a Step between them and must cancel the
			// shop. After 30 steps there is no OnState "3", no further onLoadResourceReady and no
			// environment character.
			host.Send("EnterShop", "{}");
			host.Send("LeaveShop", "{}");
			host.Step(30);
			Assert.Equal(StateMachine.StateName.UIMERGE_MODE, FrameworkManager.Instance.mStateMachine.CurrentState.STATE_NAME);
			host.AssertNoExceptions();
			Assert.DoesNotContain(host.Calls("OnState"), c => c.Args[0] == "3");
			Assert.Equal(ready, host.Calls("onLoadResourceReady").Count);
			Assert.Null(FrameworkManager.Instance.mStickerFramework.GetStoreEnvCharacter());
		}
	}

	[Fact]
	public void AnEffectPreviewPickedAgainTurnsOffAndAFilterClearsIt()
	{
		using (HostFixture host = new HostFixture(HostFixture.Data("dress")))
		{
			host.Send("EnterShop", "{}");
			Assert.True(host.StepUntil("OnState", 30));
			StickerManager stickers = FrameworkManager.Instance.mStickerFramework;
			Character env = stickers.GetStoreEnvCharacter();
			Character filter = stickers.GetStoreFilterCharacter();
			// The layer numbers are looked up once and compared as ints against the objects'
			// layers.
			int photo = LayerMask.NameToLayer("photo"), hide = LayerMask.NameToLayer("Hide");

			host.Send("PlayAnimation", new { characterId = "storeEnv_RIGHT", model = "", pkgid = "base", id = "rain01", type = "anim_env" });
			host.Step();
			Assert.Equal(photo, env.mGameObject.layer);
			// Picking the same environment preview again turns it off: it goes back to Hide and
			// its mAnimationId is emptied.
			host.Send("PlayAnimation", new { characterId = "storeEnv_RIGHT", model = "", pkgid = "base", id = "rain01", type = "anim_env" });
			host.Step();
			Assert.Equal(hide, env.mGameObject.layer);
			Assert.Equal(string.Empty, env.mAnimationId);

			// Both previews are sent in one frame: the anim_trans filter shows on the photo layer
			// and hides the environment picked just before.
			host.Send("PlayAnimation", new { characterId = "storeEnv_RIGHT", model = "", pkgid = "base", id = "rain01", type = "anim_env" });
			host.Send("PlayAnimation", new { characterId = "storeFilter_RIGHT", model = "", pkgid = "base", id = "rain01", type = "anim_trans" });
			host.Step();
			Assert.Equal(photo, filter.mGameObject.layer);
			Assert.Equal(hide, env.mGameObject.layer);
			host.AssertNoErrors();
		}
	}
}
