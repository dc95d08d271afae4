/*
 * A placeholder state registered as NONE: its OnEnter, OnExit, AddCharacter and EquipAccessorySet
 * overrides all have empty bodies, so calls routed to it do nothing. StateOfPlayVideo.OnExit also
 * keeps a single blank clip when the next state is NONE.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ç©ºç™½ç‹
/// </summary>
public class StateOfNone : State
{
    public StateOfNone() : base(StateMachine.StateName.NONE)
    {
    }

    /// <summary>
    /// éėēbį狥ąĢŠã¨ã©ã°ã¢ä½ã§ćā³
    /// </summary>
    public override void OnEnter(State previousState)
    {
    }

    /// <summary>
    /// Stateč„±åŗ
    /// </summary>
    public override void OnExit(State nextState)
    {
    }

    public override void AddCharacter(bool isLocalUser, string userId, int characterId, Character.CharacterCreatedCallback onCreatedCallback, Character.CharacterCreatedCallback animationCallback, bool quickEnter)
    {
    }

    public override void EquipAccessorySet(string userId, string ids, string pkgids)
    {
    }

}
