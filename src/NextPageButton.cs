/*
 * Page-forward button for VR play mode. Selecting it tweens it to 1.1 scale and registers its
 * GameObject in the VRPLAY_MODE state's focus list, and unselecting removes it again. Clicks go
 * straight to ButtonControl.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NextPageButton : ButtonControl {

	private StateOfVrPlayMode state;

	// Use this for initialization
	void Start () {
	
	}

	void Awak(){

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	//鼠标滑倒的时候
	public override void OnSelect()
	{
		base.OnSelect();

		Hashtable ht = new Hashtable();
		ht.Add("scale", new Vector3(1.1f, 1.1f, 1.1f));
		ht.Add("time", 0.3f);
		ht.Add("easetype", iTween.EaseType.easeOutQuad);
		ht.Add("oncomplete", gameObject.name);
		ht.Add("oncompletetarget", gameObject);
		gameObject.transform.localScale = new Vector3(1f,1f,1f);
		iTween.ScaleTo(gameObject, ht);

		//把按钮加入聚焦中
		if(state == null){
			// The state is fetched and cached on first use; the cast assumes the VRPLAY_MODE state
			// is a StateOfVrPlayMode.
			state = (StateOfVrPlayMode)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VRPLAY_MODE);
		}
		//针对面板贴纸移动的时候，会扫到其他的button，模糊修改
				if (!state.mFocusObjects.Contains(gameObject))
				{

					// Adding only when absent keeps one entry per button, so a single removal in
					// OnUnSelect clears it.
					state.mFocusObjects.Add(gameObject);
		}
	}
	
	//鼠标现在从上面離開
	public override void OnUnSelect()
	{
		base.OnUnSelect();
		
		Hashtable ht = new Hashtable();
		ht.Add("scale", new Vector3(1.1f, 1.1f, 1.1f));
		ht.Add("time", 0.3f);
		ht.Add("easetype", iTween.EaseType.easeOutQuad);
		ht.Add("oncomplete", gameObject.name);
		ht.Add("oncompletetarget", gameObject);
		gameObject.transform.localScale = new Vector3(1f,1f,1f);
		iTween.ScaleTo(gameObject, ht);
		//移除按钮从聚焦
		if(state == null){
			state = (StateOfVrPlayMode)FrameworkManager.Instance.mStateMachine.getState(StateMachine.StateName.VRPLAY_MODE);
		}
		state.mFocusObjects.Remove(gameObject);
	}

	//按任意鈕拉動時觸發
	public override void OnClick(){
		base.OnClick();
	}
}
