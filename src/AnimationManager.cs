/*
 * Both public methods take their arguments and return without doing anything.
 */
using UnityEngine;

public class AnimationManager
{
	public void playAnimation(string userId, int animationId)
	{
	}

	public void setTargetCharacter(Character character, int animationType)
	{
	}
}
