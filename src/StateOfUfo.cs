/*
 * Registers the UFO state; its enter, exit and animation overrides all do nothing.
 */
using UnityEngine;

public class StateOfUfo : State
{
	public StateOfUfo ()
		: base (StateMachine.StateName.UFO)
	{
	}

	public override void OnEnter (State previousState)
	{
	}

	public override void OnExit (State nextState)
	{
	}

	public override void PlayAnimation (string characterId, string animationid, string animationpkgid, int type)
	{
	}

}
