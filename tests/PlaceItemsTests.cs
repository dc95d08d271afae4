using System.IO;
using UnityEngine;
using Xunit;

// Job 4 (place items and touch them) on tests/data/items: the default model ch01 (with an eyelash
// part driven by Eyelashes), its idle01 and dance01 animations (material.sql gives dance01 a mirrored
// effect "spark" on head_jnt, whose prefab carries AlphaAnimation, AnimatedTextureUV, MeshRenderOrder
// and more), duo01 for two with the partner animation duo01_b, env rain01, filter flash01 (1 s, once),
// the sticker star01, the movie mov01.ogv and the image default/video_root/video_root.png.
public class PlaceItemsTests
{
	static StickerManager Stickers { get { return FrameworkManager.Instance.mStickerFramework; } }

	static HostFixture OpenProject()
	{
		HostFixture host = new HostFixture(HostFixture.Data("items"));
		host.Send("SetWorkFolder", new { folder = "", draft = "0", isvr = "0" });
		Assert.True(host.StepUntil("OnState", 120));
		return host;
	}

	static void Play(HostFixture host, string characterId, string id, string type, string pkgid = "p")
	{
		host.Send("PlayAnimation", new { characterId = characterId, model = "ch01", pkgid = pkgid, id = id, type = type });
		host.Step(3);
	}

	// Where a point of the scene shows on the device screen (the second camera's picture fills it).
	static Vector3 OnScreen(Vector3 world)
	{
		return Camera.main.ViewportToScreenPoint(FrameworkManager.Instance.mSceneManager.mSecondCamera.WorldToViewportPoint(world));
	}

	static Vector3 OnScreen(Character c)
	{
		return OnScreen(c.GameObject.transform.TransformPoint(new Vector3(0, 1, 0)));
	}

	// One finger down at from, held, moved to to in steps, held, lifted there.
	static void Drag(HostFixture host, Vector3 from, Vector3 to, int hold = 1)
	{
		host.Touch("began", from.x, from.y);
		host.Step(hold);
		for (int i = 1; i <= 4; i++)
		{
			Vector3 p = from + (to - from) * (i / 4f);
			host.Touch("moved", p.x, p.y);
			host.Step();
		}
		host.Step(hold);
		host.Touch("ended", to.x, to.y);
		host.Step();
	}

	// Finger 0 down at at and finger 1 100 px below, moved 20 px apart each a frame, lifted.
	static void Pinch(HostFixture host, Vector3 at, int moves)
	{
		host.Touch("began", at.x, at.y, 0);
		host.Step();
		host.Touch("began", at.x, at.y - 100, 1);
		host.Step();
		for (int i = 1; i <= moves; i++)
		{
			host.Touch("moved", at.x, at.y + 20 * i, 0);
			host.Touch("moved", at.x, at.y - 100 - 20 * i, 1);
			host.Step();
		}
		host.Touch("ended", at.x, at.y + 20 * moves, 0);
		host.Touch("ended", at.x, at.y - 100 - 20 * moves, 1);
		host.Step();
	}

	[Fact]
	public void PlacedCharacterPlaysWithItsEffectIsTouchedFlippedAndRemoved()
	{
		using (HostFixture host = OpenProject())
		{
			Play(host, "s1", "dance01", "anim_single");
			Assert.Equal("s1_RIGHT", host.Last("onFocusCharacter")[0]);
			Assert.Contains("\"stickercount\":\"1\"", host.Last("onChangeSticker")[0]);
			Assert.Contains("{\"id\":\"dance01\",\"pkgid\":\"p\",\"characterId\":\"s1_RIGHT\"}", host.Last("onAnimationChoiceState")[0]);
			Character c = Stickers.GetSicker("s1").focusCharacter;
			Assert.Same(c.mGameObject, GameObject.Find("character_s1_RIGHT"));
			Assert.True(c.IsVisible);
			Assert.True(c.mGameObject.GetComponent<Animation>().IsPlaying("dance01"));
			Assert.NotNull(c.mBones["head_jnt"].Find("spark"));
			Assert.True(c.mGameObject.transform.localScale.x < 0);

			Drag(host, OnScreen(c), OnScreen(c));
			Assert.Equal("character_s1_RIGHT", host.Last("onTouchDown")[0]);
			Assert.Equal("s1_RIGHT", host.Last("onSingleClick")[0]);

			host.Send("Flip", new { characterId = "s1_RIGHT" });
			Assert.True(Stickers.GetSicker("s1").mFlip);
			Assert.True(c.mGameObject.transform.localScale.x > 0);

			host.Send("RemoveSticker", new { strickid = "s1", delete = "1" });
			host.Step();
			Assert.Null(Stickers.GetSicker("s1"));
			Assert.Null(GameObject.Find("character_s1_RIGHT"));
			Assert.Contains("\"stickercount\":\"0\"", host.Last("onChangeSticker")[0]);
			host.AssertNoErrors();
		}
	}

	[Fact]
	public void ThePrefabsScriptsRunOnTheirObjects()
	{
		using (HostFixture host = OpenProject())
		{
			Play(host, "s1", "dance01", "anim_single");
			host.Step(4);
			Character c = Stickers.GetSicker("s1").focusCharacter;
			GameObject spark = c.mBones["head_jnt"].Find("spark").gameObject;
			Material m = spark.GetComponent<MeshRenderer>().material;
			// Mirrored effect: the transparent shader is swapped for the alpha blending one.
			Assert.Same(Utility.alphaBlendingShader, m.shader);
			Assert.Equal(0.5f, m.color.a);
			Assert.Equal(new Vector2(0.25f, 1f), m.GetTextureScale("_MainTex"));
			Assert.Equal(((int)(Time.time * 8) % 4) * 0.25f, m.GetTextureOffset("_MainTex").x);
			Assert.Equal(5, spark.GetComponent<MeshRenderer>().sortingOrder);
			// Eyelashes holds the lash clip at the place the eyelid bone's angle gives (z 0: 73.66 / 84.63).
			AnimationState lash = c.mBones["lash"].GetComponent<Animation>()["Take 001"];
			Assert.Equal(73.66f / 84.63f, lash.normalizedTime, 3);
			Assert.Equal(0f, lash.speed);
			// AutoRotation turns the effect once Space is pressed.
			float y = spark.transform.localEulerAngles.y;
			Input.SetKeyDown(KeyCode.Space);
			host.Step(3);
			Assert.NotEqual(y, spark.transform.localEulerAngles.y);
			host.AssertNoErrors();
		}
	}

	[Fact]
	public void EnvAndFilterToggleAndTheFilterEndsByItself()
	{
		using (HostFixture host = OpenProject())
		{
			Play(host, "", "rain01", "anim_env");
			Character env = Stickers.GetEnvCharacter();
			Assert.True(env.IsVisible);
			Assert.True(env.mGameObject.GetComponent<Animation>().IsPlaying("rain01"));
			Assert.True(FrameworkManager.Instance.mResourceManager.mStateData.mEnvVisible);
			Assert.Contains("{\"id\":\"rain01\",\"pkgid\":\"p\",\"characterId\":\"env_RIGHT\"}", host.Last("onAnimationChoiceState")[0]);
			// The same env again hides it and forgets it.
			Play(host, "", "rain01", "anim_env");
			Assert.False(env.IsVisible);
			Assert.Equal("", env.mAnimationId);
			Assert.False(FrameworkManager.Instance.mResourceManager.mStateData.mEnvVisible);

			Play(host, "", "flash01", "anim_trans");
			Character filter = Stickers.GetFilterCharacter();
			Assert.True(filter.IsVisible);
			Assert.Equal("flash01", filter.mAnimationId);
			Assert.True(FrameworkManager.Instance.mResourceManager.mStateData.mFilterVisible);
			host.Step(30);
			Assert.False(filter.IsVisible);
			Assert.Equal("", filter.mAnimationId);
			host.AssertNoErrors();
		}
	}

	[Fact]
	public void TwoCharactersPlayTogetherThePartnerPassively()
	{
		using (HostFixture host = OpenProject())
		{
			Play(host, "d1", "duo01", "anim_multi");
			Sticker s = Stickers.GetSicker("d1");
			Assert.True(s.isMultiCharacter);
			Character right = s.characters[Character.Position.RIGHT], left = s.characters[Character.Position.LEFT];
			Assert.Same(s.multiPlayerPivot.transform, right.mGameObject.transform.parent);
			Assert.Equal("MultiPlayerPivot_d1", s.multiPlayerPivot.name);
			Assert.True(right.mGameObject.GetComponent<Animation>().IsPlaying("duo01"));
			Assert.True(left.isPassive);
			Assert.True(left.mGameObject.GetComponent<Animation>().IsPlaying("duo01_b"));

			// Played again from the left one, the roles swap on the same sticker.
			Play(host, "d1_LEFT", "duo01", "anim_multi");
			Assert.Same(s, Stickers.GetSicker("d1"));
			Assert.False(left.isPassive);
			Assert.True(right.isPassive);
			Assert.True(right.mGameObject.GetComponent<Animation>().IsPlaying("duo01_b"));

			host.Send("Flip", new { characterId = "d1_RIGHT" });
			Assert.True(s.multiPlayerPivot.transform.localScale.x < 0);
			host.AssertNoErrors();
		}
	}

	[Fact]
	public void StickerMovieAndImageItemsAppearAndPlay()
	{
		using (HostFixture host = OpenProject())
		{
			Play(host, "t1", "star01", "anim_other");
			Character star = Stickers.GetSicker("t1").focusCharacter;
			Assert.Equal("star01(Clone)", star.GameObject.name);
			Assert.Same(star.mGameObject.transform, star.GameObject.transform.parent);
			Assert.True(star.IsVisible);
			Assert.True(star.GameObject.GetComponent<Animation>().IsPlaying("twinkle"));
			// Its RotateWithMouse turns it with a finger moving anywhere (here on nothing).
			Quaternion turn = star.GameObject.transform.localRotation;
			Drag(host, new Vector3(20, 1260, 0), new Vector3(120, 1260, 0));
			Assert.NotEqual(turn, star.GameObject.transform.localRotation);

			Play(host, "m1", "mov01", "anim_asset_fmo");
			Character movie = Stickers.GetSicker("m1").focusCharacter;
			Assert.True(movie.movieTexture.IsPlaying);
			Assert.EndsWith("/packages/p/mov01/mov01.ogv", movie.movieTexture.Path);
			double at = movie.movieTexture.PlayPosition;
			host.Step(15);
			Assert.True(movie.movieTexture.PlayPosition > at);

			Play(host, "i1", "video_root", "anim_image", "default");
			Character image = Stickers.GetSicker("i1").focusCharacter;
			Assert.Same(Utility.unlitTextureShader, image.GameObject.GetComponent<MeshRenderer>().material.shader);
			Assert.Equal(2, image.GameObject.GetComponent<MeshRenderer>().material.mainTexture.width);
			Assert.Contains("\"stickercount\":\"3\"", host.Last("onChangeSticker")[0]);
			host.AssertNoErrors();
		}
	}

	[Fact]
	public void MissingBundlesAreReportedOrFallBackToIdle()
	{
		using (HostFixture host = OpenProject())
		{
			Play(host, "x1", "nope", "anim_other");
			Assert.Equal("p/nope/nope.assetbundle", host.Last("onLoadAssetbundleFailed")[0]);

			// A character's missing animation leaves it in its idle animation.
			Play(host, "s1", "ghost", "anim_single");
			Assert.True(Stickers.GetSicker("s1").focusCharacter.mGameObject.GetComponent<Animation>().IsPlaying("idle01"));
			Assert.Contains(host.Errors, e => e.Contains("Resource not found: ghost"));

			// An animation file that is not a bundle is reported too.
			Directory.CreateDirectory(Path.Combine(host.PackageFolder, "p", "junk"));
			File.WriteAllBytes(Path.Combine(host.PackageFolder, "p", "junk", "junk.assetbundle"), new byte[] { 1, 2, 3, 4 });
			Play(host, "s2", "junk", "anim_single");
			Assert.Equal("p/junk/junk.assetbundle", host.Last("onLoadAssetbundleFailed")[0]);
			host.AssertNoExceptions();
		}
	}

	[Fact]
	public void TouchesHoldDragPinchAndHitTheFlipAndTrashButtons()
	{
		using (HostFixture host = OpenProject())
		{
			Play(host, "s1", "idle01", "anim_single");
			Sticker s = Stickers.GetSicker("s1");
			Character c = s.focusCharacter;
			Vector3 at = OnScreen(c);

			Drag(host, at, at, 20);
			Assert.Equal("s1_RIGHT", host.Last("onLongClick")[0]);
			Assert.Empty(host.Calls("onSingleClick"));

			Drag(host, new Vector3(20, 1260, 0), new Vector3(20, 1260, 0));
			Assert.Equal("", host.Last("onTouchDown")[0]);
			Assert.Equal("", host.Last("onSingleClick")[0]);

			// A drag moves the sticker after the finger (no tap); two fingers going apart enlarge it.
			Vector3 to = at + new Vector3(-80, -60, 0);
			Drag(host, at, to);
			Assert.True(OnScreen(c).x < at.x - 20 && OnScreen(c).y < at.y - 20);
			Assert.Single(host.Calls("onSingleClick"));
			float ratio = c.mScaleRatio;
			Pinch(host, to, 3);
			Assert.Equal(ratio + 80 * 0.0025f, c.mScaleRatio, 3);

			// Dropped on the flip button the sticker flips; dropped on the trash the host is asked to
			// remove it, and removes it or (delete 0) keeps it.
			GameObject trash = GameObject.Find("trash_button");
			Drag(host, OnScreen(c), OnScreen(trash.transform.Find("filp_button").position), 10);
			Assert.True(s.mFlip);
			Drag(host, OnScreen(c), OnScreen(trash.transform.position), 10);
			Assert.Equal("s1", host.Last("onRemoveSticker")[0]);
			host.Send("RemoveSticker", new { strickid = "s1", delete = "0" });
			Assert.Same(s, Stickers.GetSicker("s1"));
			host.Send("RemoveSticker", new { strickid = "s1", delete = "1" });
			Assert.Null(Stickers.GetSicker("s1"));
			host.Step(10);
			Assert.Equal(Vector3.zero, trash.transform.localScale);

			// With no sticker left, a pinch that starts on the caption is taken without an error.
			host.Send("SetTextWithFilename", new { filename = Path.Combine(HostFixture.Data("caption"), "text.png"), text_attrib = "{}", caption = "hi", width = "200", height = "50" });
			host.Step();
			Pinch(host, OnScreen(FrameworkManager.Instance.mVideoFramework.mTextProperty.mTextObject.transform.position), 2);
			Assert.Equal("Text", host.Last("onTouchDown")[0]);
			host.AssertNoErrors();
		}
	}
}
