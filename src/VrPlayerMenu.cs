/*
 * Shows the video list of a StateOfVrPlayMode as pages of four thumbnail buttons on a world-space
 * canvas, and OnInit must run before Show. The arrows and SetPageId move currentPageId.
 * updateImage binds that page's list entries to the buttons and starts thumbnail downloads, and
 * the refreshTexure callback reveals each button once its texture arrives. Paging into the later
 * half of the list asks the state for more entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class VrPlayerMenu : UI
{
	public struct ImageData
	{
		public string url;

		public VideoButton button;
	}

	private int currentPageId;

	private GameObject mMenu;

	private PreviousPageButton mPrevPageButton;

	private NextPageButton mNextPageButton;

	private List<VideoButton> mButtons = new List<VideoButton>();

	private bool isReady;

	private StateOfVrPlayMode mVrPlayState;

	public int MaxPage
	{
		get
		{
			// Ceiling of count / 4, where count & 3 is count mod 4: 9 ids give 2 + 1 = 3 pages and
			// 8 give 2.
			var partialPage = ((mVrPlayState.mVrIdList.Count & 3) > 0) ? 1 : 0;
			return mVrPlayState.mVrIdList.Count / 4 + partialPage;
		}
	}

	public VrPlayerMenu(StateOfVrPlayMode state)
		: base("VRPLAY_MENU")
	{
		mVrPlayState = state;
	}

	public override void OnInit(GameObject rootGameObject)
	{
		var original = Resources.Load("Prefabs/Menu");
		mMenu = (GameObject)Object.Instantiate(original);
		var transform = mMenu.transform.GetChild(0);
		var canvas = transform.GetComponent<Canvas>();
		canvas.worldCamera = mVrPlayState.mVrMainCamera;
		// Buttons are added in slot order, so mButtons[i] shows list entry currentPageId * 4 + i.
		var videoButton = transform.FindChild("RawImage_1").GetComponent<VideoButton>();
		mButtons.Add(videoButton);
		videoButton.mClickDelegate = OnVideoButtonClick;
		videoButton = transform.FindChild("RawImage_2").GetComponent<VideoButton>();
		mButtons.Add(videoButton);
		videoButton.mClickDelegate = OnVideoButtonClick;
		videoButton = transform.FindChild("RawImage_3").GetComponent<VideoButton>();
		mButtons.Add(videoButton);
		videoButton.mClickDelegate = OnVideoButtonClick;
		videoButton = transform.FindChild("RawImage_4").GetComponent<VideoButton>();
		mButtons.Add(videoButton);
		videoButton.mClickDelegate = OnVideoButtonClick;
		isReady = true;
		mPrevPageButton = transform.FindChild("up").GetComponent<PreviousPageButton>();
		// Both arrow handlers change currentPageId before passing it to SetPageId, whose arrow
		// checks rely on that.
		mPrevPageButton.mClickDelegate = delegate(ButtonControl control)
		{
			if (currentPageId > 0)
			{
				currentPageId--;
				SetPageId(currentPageId);
			}
		};
		mNextPageButton = transform.FindChild("down").GetComponent<NextPageButton>();
		mNextPageButton.mClickDelegate = delegate(ButtonControl control)
		{
			if (currentPageId < MaxPage)
			{
				currentPageId++;
				SetPageId(currentPageId);
			}
		};
		mPrevPageButton.gameObject.SetActive(currentPageId != 0);
		mNextPageButton.gameObject.SetActive(currentPageId != MaxPage);
		// With no ids yet, the list is requested and the background stays transparent; otherwise
		// it is dimmed to 0.7 alpha.
		if (mVrPlayState.mVrIdList.Count == 0)
		{
			mVrPlayState.getVrList();
			mVrPlayState.setUIBGColor(new Color(1f, 1f, 1f, 0f));
		}
		else
		{
			mVrPlayState.setUIBGColor(new Color(1f, 1f, 1f, 0.7f));
		}
		mMenu.transform.parent = rootGameObject.transform;
		// The cylinder background gets a 0.5 canvas scale here, while Show uses 0.3.
		if (mVrPlayState.mBackgroundModel == VR_BGMODEL.VR_CYLINDER)
		{
			canvas.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		}
		else
		{
			canvas.transform.localScale = Vector3.one;
		}
	}

	public override void Hide()
	{
		Debug.LogError("Hide :" + base.UIName);
		if (mMenu != null)
		{
			mMenu.SetActive(false);
			mVrPlayState.setUIBGColor(new Color(1f, 1f, 1f, 0f));
		}
	}

	public override void Show()
	{
		Debug.LogError("Show :" + base.UIName);
		mMenu.SetActive(true);
		mVrPlayState.setUIBGColor(new Color(1f, 1f, 1f, 0.7f));
		mPrevPageButton.gameObject.SetActive(currentPageId != 0);
		mNextPageButton.gameObject.SetActive(currentPageId != MaxPage - 1);
		// Faces the menu along the camera's forward direction, then keeps only the yaw so it stays
		// upright whatever the head pitch or roll.
		mMenu.transform.LookAt(mMenu.transform.position + mVrPlayState.mVrMainCamera.transform.rotation * Vector3.forward, mVrPlayState.mVrMainCamera.transform.rotation * Vector3.up);
		var localEulerAngles = mMenu.transform.localEulerAngles;
		mMenu.transform.localEulerAngles = new Vector3(0f, localEulerAngles.y, 0f);
		updateImage();
		var transform = mMenu.transform.GetChild(0);
		var canvas = transform.GetComponent<Canvas>();
		if (mVrPlayState.mBackgroundModel == VR_BGMODEL.VR_CYLINDER)
		{
			canvas.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
			Debug.LogError("canvas scale = " + canvas.transform.localScale);
		}
		else
		{
			canvas.transform.localScale = Vector3.one;
			Debug.LogError("canvas scale = " + canvas.transform.localScale);
		}
	}

	public override bool Ready()
	{
		return isReady;
	}

	public void SetCurrentPageByPageId(string pageid)
	{
		if (mVrPlayState.mVrIdList.Count != 0)
		{
			var idIndex = mVrPlayState.mVrIdList.IndexOf(pageid);
			if (idIndex >= 0)
			{
				// Shifting by 2 divides by 4, so index 9 selects page 2; an unknown id keeps the
				// current page but still refreshes images.
				currentPageId = idIndex >> 2;
			}
			updateImage();
		}
	}

	public void refreshTexure(bool isSuccess, Texture texture2D, object userData)
	{
		Log.E("refreshTexure = " + isSuccess + ":" + mMenu.activeSelf);
		if (isSuccess)
		{
			var imageData = (ImageData)userData;
			// The texture is applied only if the button's mThumb still equals the URL captured
			// when the download started, so a late result for a reassigned button is dropped;
			// failed loads leave the button hidden.
			if (imageData.button.mThumb.Equals(imageData.url))
			{
				// A slot that is no longer on the current page gets the texture but stays hidden.
				if (imageData.button.mVideoIdIndex / 4 == currentPageId)
				{
					imageData.button.gameObject.SetActive(true);
				}
				imageData.button.upateImage(texture2D);
			}
		}
	}

	public void updateImage()
	{
		var startIndex = currentPageId * 4;
		if (mButtons.Count != 0)
		{
			for (var i = 0; i < mButtons.Count; i++)
			{
				Log.E("Index = " + i + " startIndex = " + startIndex + ":" + mVrPlayState.mVrIdList.Count);
				// Every slot is hidden first, and slots past the end of the list stay hidden; e.g.
				// page 2 of 9 ids uses only slot 0, holding index 8.
				mButtons[i].gameObject.SetActive(false);
				if (startIndex + i < mVrPlayState.mVrIdList.Count)
				{
					var thumburl = mVrPlayState.getThumburl(mVrPlayState.mVrIdList[startIndex + i]);
					// A changed thumbnail re-binds the slot and stays hidden until refreshTexure
					// shows it; an unchanged one is shown at once.
					if (mButtons[i] == null || !mButtons[i].thumb.Equals(thumburl))
					{
						mButtons[i].thumb = thumburl;
						mButtons[i].videoid = mVrPlayState.mVrIdList[startIndex + i];
						mButtons[i].mVideoIdIndex = startIndex + i;
						ImageData imageData;
						imageData.url = mButtons[i].thumb;
						imageData.button = mButtons[i];
						mButtons[i].gameObject.SetActive(false);
						FrameworkManager.Instance.mResourceManager.LoadWWWTexture(mButtons[i].thumb, refreshTexure, imageData);
					}
					else
					{
						mButtons[i].gameObject.SetActive(true);
					}
				}
			}
		}
	}

	public void SetPageId(int page)
	{
		Log.E("page = " + page + " max page = " + MaxPage + " count = " + mVrPlayState.mVrIdList.Count);
		// These checks read currentPageId before the assignment below; the arrow handlers have
		// already updated it, so they see the new page.
		mPrevPageButton.gameObject.SetActive(currentPageId != 0);
		mNextPageButton.gameObject.SetActive(currentPageId != MaxPage - 1);
		// MaxPage >> 1 is half the page count: with 5 pages, reaching page 2 or later requests
		// more ids.
		if (currentPageId >= (MaxPage >> 1))
		{
			mVrPlayState.getVrList();
		}
		currentPageId = page;
		updateImage();
	}

	public void OnVideoButtonClick(ButtonControl control)
	{
		var videoButton = (VideoButton)control;
		Log.E("OnVideoButtonClick:" + videoButton.mThumb);
		if (videoButton.gameObject.layer != LayerMask.NameToLayer("Hide"))
		{
			// A click closes the menu, clears the current texture, starts the chosen video and
			// records its list index for next and previous navigation.
			mVrPlayState.toggleMenu();
			mVrPlayState.clearTexture();
			mVrPlayState.playVR(videoButton.videoid);
			mVrPlayState.mCurrentVideoIdIndex = videoButton.mVideoIdIndex;
		}
	}

	public void OnPlayNext(ButtonControl control)
	{
		Log.E("OnPlayNext");
		mVrPlayState.playNext();
	}

	public void OnPlayPrev(ButtonControl control)
	{
		Log.E("OnPlayPrevPage");
		mVrPlayState.playPrev();
	}
}
