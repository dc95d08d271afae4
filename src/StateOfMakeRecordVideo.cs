/*
 * Shows a logo while recording: the Resources prefab is instantiated on enter and destroyed on
 * exit. Character and bubble requests are ignored, and waitForRecord only waits one frame.
 */
using UnityEngine;
using System.Collections;
public class StateOfMakeRecordVideo : State {
	public StateOfMakeRecordVideo() :base(StateMachine.StateName.RECORD_VIDEO)
	{
	}
	public IEnumerator waitForRecord(){
		yield return new WaitForEndOfFrame ();

	}
	GameObject logo;
	public override void OnEnter (State previousState)
	{
		Object prefab = Resources.Load ("Prefabs/logo");
		// The cast yields null if the loaded asset is not a GameObject.
		logo = Object.Instantiate(prefab) as GameObject;
		logo.layer = LayerMask.NameToLayer ("Default");
	}
	
	public override void OnExit (State nextState)
	{
		Object.Destroy (logo);

	}
	public override void AddCharacter (bool isLocalUser, string userId, int characterId, Character.CharacterCreatedCallback onCreatedCallback, Character.CharacterCreatedCallback animationCallback, bool quickEnter)
	{
	}
	public override void AddBubble (string userId,int bubbleId,string textPath,string helfPath)
	{
	}
}
