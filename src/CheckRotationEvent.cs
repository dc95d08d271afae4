/*
 * Stretches a four-corner mesh across the camera's view and turns each frame's touches into events
 * for the state machine's current state. Start records the screen size, registers OnUpdate with
 * the framework's update loop and fills portrait UVs. OnUpdate then looks up the render object,
 * rebuilds its mesh through updateScreen and calls checkTouch. setUVS and updateScreen share the
 * uvs array and the isUpdateUV flag: setUVS raises the flag and updateScreen clears it. A separate
 * path, checkTouch1, sends touches to TouchBehaviour components through two dictionaries that it
 * keeps in step.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheckRotationEvent : MonoBehaviour {
	public DeviceOrientation mDeviceOrientation = DeviceOrientation.LandscapeLeft;

	public float heightAsp = 1;
	public float widthAsp = 1;

	/// <summary>
	/// The four quad corners, reused by every updateScreen call, in the order bottom-left,
	/// top-right, bottom-right, top-left.
	/// </summary>
	private Vector3[] varray;
	private GameObject mText;

	private float widthasp;
	private int offsety;

	/// <summary>
	/// Set by setUVS and cleared by updateScreen; while it is true, OnUpdate rebuilds the mesh even
	/// when the screen size is unchanged.
	/// </summary>
	public bool isUpdateUV = true;

	public Vector3 beginPos,movPos,currentPos;
	public EventDispatcher mEventDispatcher;
	public ScreenOrientation mFirstTimeOrientation;

	public int mScreenMode;
	public GameObject mSreenRender; // 場景寬 以下三大項會隨螢幕轉動
	public Vector2[] uvs;
	public int ScreenWidth;
	public int ScreenHeight;
	public int ShowScreenWidth;
	public int ShowScreenHeight;
	public int scale;
	public bool isPad;

	// Multi touch declare
	#region

    public int mTouchDownId;
    public bool isTouchDown;
	public int touchCount;
	// 一指動作判斷
	public bool isHit;
	// 兩指一起按
	public bool isMultiTouch;
	public float multiTouchDistance;
	public float oldTouchDistance;
	public bool isSetTouchDown;
	enum TouchEventState { NO_TOUCH, ONE_TOUCH, TWO_TOUCH}


	public bool isMouseDown;

	/// <summary>
	/// Maps a finger to the behaviour it first touched; mTouchBehaviourMap below is the reverse
	/// index, and checkTouch1 updates both together.
	/// </summary>
	public Dictionary<int, TouchBehaviour> mTouchMap = new Dictionary<int, TouchBehaviour>();
	public Dictionary< TouchBehaviour,List<int>> mTouchBehaviourMap = new Dictionary<TouchBehaviour, List<int>>();

	#endregion


	/// <summary>
	/// uvs and varray get four entries to match the four mesh corners, and the component stores
	/// itself on the framework's video framework.
	/// </summary>
	void Awake() 
	{
		uvs = new Vector2[4];
		varray = new Vector3[4];
		FrameworkManager.Instance.mVideoFramework.mCheckRotationEvent = this;
		
	}

	// 更新螢幕 對整張面下去撈射線
	public void updateScreen(Vector3 screen)
	{
		// Both rays are sampled 0.1 units from the camera, so TR and BL are the world corners of a
		// plane at that depth: one ray runs through the top-right pixel (screen) and one through
		// pixel (0,0).
		Ray rayTR;
		MeshFilter mfilter = mSreenRender.GetComponent<MeshFilter>() ;

		// 找到螢幕最左下角與最右上角直線
		rayTR = GetComponent<Camera>().ScreenPointToRay(new Vector3(screen.x, screen.y)) ;

		Ray rayBL = GetComponent<Camera>().ScreenPointToRay(new Vector3(0, 0, 0)) ;
			
		// 用上面直線取原本螢幕兩端與相機的距離 得到角點
		Vector3 TR = rayTR.GetPoint(0.1f);
		Vector3 BL = rayBL.GetPoint(0.1f);

		// 減掉Render與相機距離算出偏差值
		BL.Set(BL.x - mSreenRender.transform.position.x, BL.y - mSreenRender.transform.position.y, BL.z - mSreenRender.transform.position.z);
		TR.Set(TR.x - mSreenRender.transform.position.x, TR.y - mSreenRender.transform.position.y, TR.z - mSreenRender.transform.position.z);

		// 設置頂點，本物件與相機距離都是0.1，只要一個偏差值扣的到角點在哪
		varray[0] = BL;
		varray[1] = TR;
		// Set works in place because these are array slots. The order matches setUVS; in portrait
		// the corners get BL(0,0), TR(1,1), BR(1,0), TL(0,1).
		varray[3].Set(BL.x, TR.y ,TR.z);
		varray[2].Set(TR.x, BL.y ,TR.z);


		// 設置bound
		mfilter.mesh.vertices = varray;
		mfilter.mesh.uv = uvs;
		
		// With the flag cleared, later frames rebuild only for a new screen size, or every frame
		// while keepScreen is still zero.
		isUpdateUV = false;
		// Normals and bounds are recomputed from the new corners; stale bounds would make the mesh
		// culled against its old size.
		mfilter.mesh.RecalculateNormals();
		mfilter.mesh.RecalculateBounds();
	}

	/// <summary>
	/// Runs from the framework's update loop, not as a Unity message. Until an object named
	/// "ScreenRender" exists, neither the mesh nor touches are handled.
	/// </summary>
	void OnUpdate()
	{
		if( null == mSreenRender )
			mSreenRender = GameObject.Find("ScreenRender");
		
		if( null != mSreenRender )
		{
			// Viewport (1,1) converts to the top-right pixel, e.g. (1920,1080,0) for a camera
			// covering a 1920x1080 screen.
			Vector3 screen = GetComponent<Camera>().ViewportToScreenPoint(new Vector3(1,1,0));

			if( !keepScreen.Equals(Vector3.zero))
			{
				if( !keepScreen.Equals(screen) || isUpdateUV )
				{
					updateScreen(screen);
				}
			}
			else
				updateScreen(screen);

			// checkTouch calls CurrentState without its own null check, so touches are handled
			// only once a state exists.
			if( null != FrameworkManager.Instance.mStateMachine.CurrentState )
				checkTouch();
		}
	}

	/// <summary>
	/// Last screen size kept for comparison; the zero value makes OnUpdate rebuild on every frame.
	/// </summary>
	public Vector3 keepScreen = Vector3.zero;

	void Start()
	{
		ScreenWidth = Screen.width;
		ScreenHeight = Screen.height;

		FrameworkManager.Instance.RegisterUpdate ( new FrameworkManager.UnityUpdateEventHandler (OnUpdate) );

		// A side that is a multiple of 1024 counts as a pad: 2048x1536 sets isPad, 1920x1080 does
		// not. Both branches copy the same sizes, so only isPad differs.
		if(  ( Screen.width % 1024 == 0 ) || ( Screen.height % 1024 == 0 ) ) // pad
		 {
            isPad = true;
            ShowScreenWidth = Screen.width;
            ShowScreenHeight = Screen.height;
        } else {
            ShowScreenHeight = Screen.height;
            ShowScreenWidth = Screen.width;
        }

        // The starting orientation is fixed to portrait whatever Screen.orientation reports; the
        // real value is only logged.
        mFirstTimeOrientation = ScreenOrientation.Portrait;
		Log.E("Orientation = " + Screen.orientation.ToString());
		setUVS(mFirstTimeOrientation);

	}

	/// <summary>
	/// Each finger that begins is raycast once from its viewport position. The first hit whose root
	/// object is on the Default layer binds the finger to that root's TouchBehaviour until the
	/// finger ends.
	/// </summary>
	public void checkTouch1()
	{
		Vector3 pos ;
        for ( int i = 0; i < Input.touches.Length; ++i )
        {
            pos = Camera.main.ScreenToViewportPoint(Input.touches[i].position);
            
            switch(Input.touches[i].phase)
            {
                case TouchPhase.Began:
				{
					bool isHit = false;
					RaycastHit[] hits = Utility.getHitObjectsFromViewPos(Camera.main, pos);
					for ( int j = 0 ; j < hits.Length ; ++j )
					{
						if( LayerMask.NameToLayer("Default") == hits[j].collider.transform.root.gameObject.layer)
						{
							TouchBehaviour hit = hits[j].collider.transform.root.GetComponent<TouchBehaviour>();
							
							// Add expects the finger not to be mapped yet; a finger that ends
							// removes its entry, so ids can be reused.
							mTouchMap.Add( Input.touches[i].fingerId, hit);
							
							if ( mTouchBehaviourMap.ContainsKey(hit))
							{
								if( !mTouchBehaviourMap[hit].Contains(Input.touches[i].fingerId) )
									mTouchBehaviourMap[hit].Add(Input.touches[i].fingerId);
							}
							else
							{
								List<int> keys = new List<int>();
								keys.Add(Input.touches[i].fingerId);
								mTouchBehaviourMap.Add( hit, keys);
							}

							isHit = true;
                    		hit.OnTouchDown( Input.touches[i].fingerId, pos, hits[j].collider.gameObject);

							break;
						}
					}

					// A lone touch that hits no Default-layer object is passed on through
					// XcodeToUnity with an empty string.
					if( !isHit && Input.touches.Length ==1 )
					{
						XcodeToUnity.OnTouchDown(string.Empty);
                    	break;
                    }
				}
                    break;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
				{
					// Ending or cancelling removes the finger from both maps and drops a behaviour
					// whose list becomes empty. This keeps the reverse index free of idle
					// behaviours before OnTouchUp.
					if( mTouchMap.ContainsKey(Input.touches[i].fingerId))
					{
						TouchBehaviour hit = mTouchMap[Input.touches[i].fingerId];
						mTouchMap.Remove(Input.touches[i].fingerId);
						mTouchBehaviourMap[hit].Remove(Input.touches[i].fingerId);

						if ( mTouchBehaviourMap[hit].Count ==0 )
							mTouchBehaviourMap.Remove(hit);

						hit.OnTouchUp( Input.touches[i].fingerId);
					}
				}
                    break;
                case TouchPhase.Stationary:
                    break;
                case TouchPhase.Moved:
				{
					if( mTouchMap.ContainsKey(Input.touches[i].fingerId))
					{
						TouchBehaviour hit = mTouchMap[Input.touches[i].fingerId];
						hit.OnTouchMove( Input.touches[i].fingerId, pos);
					}
	                break;
				}
            }
        }

		// After every finger is handled, each behaviour holding two or more fingers gets one
		// OnMultiTouch with the first two fingers in its list.
		foreach( KeyValuePair<TouchBehaviour,List<int>> keyvalue in mTouchBehaviourMap)
		{
			if( keyvalue.Value.Count < 2 )
				continue;

			Touch touch;
			getTouchById(keyvalue.Value[0],out touch);
			Touch touch1;
			getTouchById(keyvalue.Value[1],out touch1);

			keyvalue.Key.OnMultiTouch(touch.fingerId,Camera.main.ScreenToViewportPoint(touch.position),touch1.fingerId,Camera.main.ScreenToViewportPoint(touch1.position));
		}
	}

	/// <summary>
	/// Linear search of this frame's touches; when the finger is absent it returns false and a
	/// default Touch.
	/// </summary>
	public bool getTouchById(int fingerId,out Touch touch)
	{
		for( int i = 0 ; i < Input.touches.Length ; ++i)
		{
			if( fingerId == Input.touches[i].fingerId )
			{
				touch = Input.touches[i];
				return true;
			}
		}

		touch = new Touch();
		return false;
	}

	/// <summary>
	/// Single-finger path in screen pixels. A finger whose touch the state accepted (isHit) owns
	/// the input until all fingers lift.
	/// </summary>
	public void checkTouch()
	{
		if( FrameworkManager.Instance.mVideoFramework == null )
		{
			Log.E("videoframework not found!!");
			return;
		}
		
		if( null == mEventDispatcher )
			mEventDispatcher = GetComponent<EventDispatcher>();

		if( FrameworkManager.Instance.mVideoFramework.mIsMakeVideo ) 	// 做影片時不能有touch
			return;

		// 雙指動作
		isTouchDown = false;

       	for ( int i = 0; i < Input.touchCount; ++i )
        {
			Touch touch = Input.GetTouch(i);
			// Once a hit is owned, the first touch from another finger stops the loop, so later
			// touches in this frame are skipped too.
			if( isHit && ( touch.fingerId != mTouchDownId) )
				break;

			beginPos = touch.position;
			beginPos.y += offsety; 

			switch(touch.phase)
            {
                case TouchPhase.Began:
					{
						// isHit takes the state's answer for this touch-down, which decides
						// whether the finger owns later frames.
						mTouchDownId = touch.fingerId;
						isTouchDown = true;
						isHit = FrameworkManager.Instance.mStateMachine.CurrentState.OnEventTouchDown(beginPos);
						// 有沒有 up 過然後再按 down 不知道... 
						// 物件比較多時不一定會設置成功
						isSetTouchDown = true;
					}
                    break;
                case TouchPhase.Moved:
					{
						isTouchDown = true;
						// A move from a finger not yet seen is first sent as a touch-down; its
						// return value is ignored, so isHit stays as it was.
						if(mTouchDownId != touch.fingerId )
						{
							mTouchDownId = touch.fingerId;
							FrameworkManager.Instance.mStateMachine.CurrentState.OnEventTouchDown(beginPos);
						}

						// Single-finger moves are sent only while exactly one finger is down, so a
						// pinch does not also drag.
						if( Input.touchCount == 1 )
						{
							multiTouchDistance =0;
							FrameworkManager.Instance.mStateMachine.CurrentState.OnEventTouchMov(beginPos);
						}
					}
	               break;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
					{
						FrameworkManager.Instance.mStateMachine.CurrentState.OnEventTouchUp(beginPos);
					}
	               break;
            }
		}
		
		// 兩指拉伸
		// 用兩點距離判斷
		if (Input.touchCount == 2)
		{
			// Called after the loop, so isTouchDown already tells whether either finger began or
			// moved this frame.
			onMultiTouch();
		}
		else
		{
			// Leaving the two-finger state clears isMultiTouch, so the next pinch measures a fresh
			// baseline.
			isMultiTouch = false;
		}
		
		if( Input.touchCount==0)
		{
			isHit = false;
		}
	}

	public void onMultiTouch()
	{
		// Reports the change in distance between the two fingers since the last call, in pixels.
		touchCount = Input.touchCount;
        Touch touch1 = Input.GetTouch(0);
        Touch touch2 = Input.GetTouch(1);
		
		if (isTouchDown)
		{
			// On the first frame of a pinch the baseline equals the current distance, so the first
			// delta sent is 0.
			if (!isMultiTouch)
			{
				isMultiTouch = true;
				mPreDiff = Vector2.Distance(touch1.position, touch2.position);
			}

			float fingerDistance = Vector2.Distance(touch1.position, touch2.position);

			// Delta is the current distance minus the previous one: 200 then 230 pixels sends +30
			// (spreading); the next frame then compares with 230.
			FrameworkManager.Instance.mStateMachine.CurrentState.OnEventMultiTouchMov(fingerDistance-mPreDiff, touch1.position, touch2.position);
			mPreDiff = fingerDistance;
		}
		
		// 兩指各按一下
		if (touch1.phase == TouchPhase.Ended && touch2.phase == TouchPhase.Ended)
		{
			FrameworkManager.Instance.mStateMachine.CurrentState.OnEventTouchUp(touch1.position);
		}
	}

	public float mPreDiff;

    /// <summary>
    /// Angle of the pos1-to-pos2 direction, counter-clockwise from +x, in 0 to 360 degrees.
    /// Vector2.Angle is unsigned, and cross.z equals minus from.y, so a downward vector such as
    /// (0,-1) gives 360-90 = 270.
    /// </summary>
    private float Angle(Vector2 pos1, Vector2 pos2) 
    {
		Vector2 from = pos2 - pos1;
        Vector2 to = new Vector2(1, 0);
		float result = Vector2.Angle( from, to );
        Vector3 cross = Vector3.Cross(from, to);
        
        if (cross.z > 0) {
                result = 360f - result;
        }
        
        return result;
    }

	ScreenOrientation mKeepOrientation;
    /// <summary>
    /// Each orientation maps the same corner order to UVs turned by quarter turns: portrait is
    /// unrotated and upside-down is turned by half.
    /// </summary>
    public void setUVS( ScreenOrientation orientation )
	{
		// Repeating the kept orientation does nothing. An orientation with no case below leaves
		// uvs unchanged but still raises isUpdateUV.
		if( mKeepOrientation != orientation )
		{
			mKeepOrientation = orientation;
		
			switch( orientation )
			{
	        	case ScreenOrientation.LandscapeRight:
					uvs[0].Set(1,0);	
	        		uvs[1].Set(0,1);	
	        		uvs[2].Set(1,1);	
	        		uvs[3].Set(0,0);	
	        		break;
	        	case ScreenOrientation.LandscapeLeft:
					uvs[0].Set(0,1);	
	        		uvs[1].Set(1,0);	
	        		uvs[2].Set(0,0);	
	        		uvs[3].Set(1,1);	
	        		break;
	        	case ScreenOrientation.Portrait:
					uvs[0].Set(0,0);	
	        		uvs[1].Set(1,1);	
	        		uvs[2].Set(1,0);	
	        		uvs[3].Set(0,1);	
	        		break;
	        	case ScreenOrientation.PortraitUpsideDown:
					uvs[0].Set(1,1);	
	        		uvs[1].Set(0,0);	
	        		uvs[2].Set(0,1);	
	        		uvs[3].Set(1,0);	
	        		break;
			}
			
			isUpdateUV = true;
		}
	}
}
