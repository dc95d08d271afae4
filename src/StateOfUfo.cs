using UnityEngine;

/// <summary>
/// Placeholder state that does nothing on enter, exit or play.
/// </summary>
public class StateOfUfo : State
{
	public StateOfUfo ()
		: base (StateMachine.StateName.UFO)
	{
	}

	public override void OnEnter ()
	{
	}

	public override void OnExit ()
	{
	}

	public override void PlayAnimation (string userId, int animationId, int characterId)
	{
	}

}
