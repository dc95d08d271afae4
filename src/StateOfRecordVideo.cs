/*
 * RECORD_VIDEO state: only OnExit has a body, hiding the caption object; OnEnter, AddCharacter and
 * AddBubble are empty, so those calls do nothing in this state.
 */
using UnityEngine;
using JsonFx.Json;
public class StateOfRecordVideo : State
{
    public StateOfRecordVideo() : base(StateMachine.StateName.RECORD_VIDEO)
    {
    }

    public override void OnEnter(State previousState)
    {
    }

    public override void OnExit(State nextState)
    {
        FrameworkManager.Instance.mVideoFramework.mTextProperty.mCaption.SetActive(false);
    }

    public override void AddCharacter(bool isLocalUser, string userId, int characterId, Character.CharacterCreatedCallback onCreatedCallback, Character.CharacterCreatedCallback animationCallback, bool quickEnter)
    {
    }

	public override void AddBubble(string userId, int bubbleId, string textPath, string helfPath) 
	{
	}
}
