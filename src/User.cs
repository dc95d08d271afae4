/*
 * Holds every character loaded for one user id; one of them is the focus, which is shown and
 * placed at the shared position mPos. AddCharacter marks a character as loading in
 * mOnLoadCharacter until AddCharacterDone clears it, and SetFocus swaps the visible character
 * while carrying the position over. Position and rotation changes go to all characters and are
 * mirrored into the resource manager's state data: the left slots for user "1" and the right slots
 * for any other id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class User
{
    /// <summary>
    /// Read without null checks by AddCharacterDone, SetFocus, Show, SetOldPos and
    /// ResetCharacterTexture, so it must be set before they run.
    /// </summary>
    public Character mFocusCharacter;

    public Texture mTexture;

    public string userId = string.Empty;

    /// <summary>
    /// Position shared by all of this user's characters and handed to whichever one gains focus.
    /// </summary>
    public Vector3 mPos = Vector3.zero;

    public int mFocusCharacterId;

    private Dictionary<int, Character> mCharacters = new Dictionary<int, Character>();

    /// <summary>
    /// Characters still loading, keyed by character id; CharacterManager checks it through
    /// isCharacterProcessing.
    /// </summary>
    private Dictionary<int, Character> mOnLoadCharacter = new Dictionary<int, Character>();

    public User(string userId)
    {
        this.userId = userId;
    }

    /// <summary>
    /// If a character with this id is still loading, the argument is discarded and the loading
    /// instance returned. Otherwise the character goes into both maps, replacing any finished one
    /// with that id.
    /// </summary>
    public Character AddCharacter(int characterId, Character character)
    {
        if (this.mOnLoadCharacter.ContainsKey(characterId))
        {
            return this.mOnLoadCharacter[characterId];
        }
        this.mOnLoadCharacter[characterId] = character;
        this.mCharacters[characterId] = character;
        return character;
    }

    /// <summary>
    /// Clears the loading mark and moves the focus character to mPos; with more than one character,
    /// Show(true) hides all but the focus.
    /// </summary>
    public void AddCharacterDone(int characterId)
    {
        this.mOnLoadCharacter.Remove(characterId);
        this.mFocusCharacter.GameObject.transform.position = this.mPos;
        if (this.mCharacters.Count > 1)
        {
            this.Show(true);
        }
    }

    public Character GetCharacter(int characterId)
    {
        if (this.mCharacters.ContainsKey(characterId))
        {
            return this.mCharacters[characterId];
        }
        return null;
    }

    public void StopSound()
    {
        foreach (Character current in this.mCharacters.Values)
        {
            current.StopAudio();
        }
    }

    public void Destory()
    {
        foreach (Character current in this.mCharacters.Values)
        {
            current.Destory();
        }
    }

    public bool IsExists(int characterId)
    {
        return this.mCharacters.ContainsKey(characterId);
    }

    /// <summary>
    /// Only records the id when it is already focused or not loaded. Otherwise the old focus is
    /// hidden and reset to idle, and its position becomes mPos for the new focus. The new focus
    /// starts with no current data and last animation 0, which snapshots treat as the first idle.
    /// </summary>
    public void SetFocus(int characterId)
    {
        this.mFocusCharacterId = characterId;
        if (this.mFocusCharacter.CharacterId != characterId && this.mCharacters.ContainsKey(characterId))
        {
            this.mFocusCharacter.Show(false);
            this.mFocusCharacter.mAnimatinPlayer.mCurrentData = null;
            this.mFocusCharacter.PlayIdleAnimations();
            this.mPos = this.mFocusCharacter.GameObject.transform.position;
            this.mFocusCharacter = this.mCharacters[characterId];
            this.mFocusCharacter.Show(true);
            this.mFocusCharacter.GameObject.transform.position = this.mPos;
            this.mFocusCharacter.mAnimatinPlayer.mCurrentData = null;
            this.mFocusCharacter.mLastAnimationId = 0;
            this.mFocusCharacter.PlayIdleAnimations();
        }
    }

    /// <summary>
    /// The texture is applied only on success; on failure the face and mTexture stay unchanged.
    /// </summary>
    public void ResetCharacterTexture(string filename)
    {
        ResourceManager resourceManager = FrameworkManager.Instance.mResourceManager;
        resourceManager.LoadTexture(filename, delegate(bool isSuccess, Texture texture, object userData)
        {
            if (isSuccess)
            {
                this.mFocusCharacter.changeFace(texture);
                this.mTexture = texture;
            }
        }, null);
    }

    public void SetOldPostCurrent()
    {
        foreach (Character current in this.mCharacters.Values)
        {
            current.SetOldPosToCurrent();
        }
    }

    /// <summary>
    /// Moves every character, not just the focus, and refreshes each one's stored position.
    /// </summary>
    public void SetPos(Vector3 pos)
    {
        this.mPos = pos;
        foreach (Character current in this.mCharacters.Values)
        {
            current.GameObject.transform.position = pos;
            current.SetOldPos();
        }
        if (this.userId.Equals("1"))
        {
            FrameworkManager.Instance.mResourceManager.mStateData.mLeftCharacterPos = pos;
        }
        else
        {
            FrameworkManager.Instance.mResourceManager.mStateData.mRightCharacterPos = pos;
        }
    }

    public void SetRotation(Vector3 rot)
    {
        foreach (Character current in this.mCharacters.Values)
        {
            current.GameObject.transform.localEulerAngles = rot;
        }
        if (this.userId.Equals("1"))
        {
            FrameworkManager.Instance.mResourceManager.mStateData.mLeftCharacterRot = rot;
        }
        else
        {
            FrameworkManager.Instance.mResourceManager.mStateData.mRightCharacterRot = rot;
        }
    }

    /// <summary>
    /// Takes the focus character's current position as mPos and moves all the others to it.
    /// </summary>
    public void SetOldPos()
    {
        this.mPos = this.mFocusCharacter.GameObject.transform.position;
        foreach (Character current in this.mCharacters.Values)
        {
            current.GameObject.transform.position = this.mPos;
            current.SetOldPos();
        }
    }

    public void PlayLastAnimation()
    {
        foreach (Character current in this.mCharacters.Values)
        {
            current.PlayLastAnimation();
        }
    }

    /// <summary>
    /// Zeroes mPos and resets each character's stored position, without moving their transforms
    /// here.
    /// </summary>
    public void ResetPos()
    {
        this.mPos = Vector3.zero;
        foreach (Character current in this.mCharacters.Values)
        {
            current.ResetOldPos();
        }
    }

    /// <summary>
    /// Showing makes only the focus visible and hides every other character; hiding hides all of
    /// them.
    /// </summary>
    public void Show(bool isVIsible)
    {
        if (isVIsible)
        {
            this.mFocusCharacter.Show(true);
            foreach (Character current in this.mCharacters.Values)
            {
                if (current != this.mFocusCharacter)
                {
                    current.Show(false);
                }
            }
        }
        else
        {
            foreach (Character current in this.mCharacters.Values)
            {
                current.Show(false);
            }
        }
    }

    public bool isCharacterProcessing(int characterId)
    {
        return this.mOnLoadCharacter.ContainsKey(characterId);
    }
}
