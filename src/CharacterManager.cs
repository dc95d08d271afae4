/*
 * Owns the two users on screen: the local user under key "2", placed on the right, and the friend
 * under "1", placed on the left. Each is a User holding one or more Character instances keyed by
 * character id. AddCharacter requests are queued with at most one entry per user id. OnUpdate is
 * registered as a per-frame handler and starts at most one creation at a time, because
 * mIsAddingCharacter blocks the next dequeue until the created callback clears it. Global switches
 * for character display and animation sound act on every user, and completion and focus changes
 * are reported through XcodeToUnity.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CharacterManager : Framework
{
    /// <summary>
    /// A queued creation request; its setters let a newer request for the same user overwrite the
    /// pending one in place. The five-argument constructor defaults QuickEnter to true.
    /// </summary>
    private class AddCharacterInfo
    {
        public bool IsLocalUser { get; private set; }
        public string UserId { get; private set; }
        public int CharacterId { get; set; }
        public Character.CharacterCreatedCallback OnCreatedCallback { get; set; }
        public Character.CharacterCreatedCallback AnimationCallback { get; set; }
        public bool QuickEnter { get; set; }

        public AddCharacterInfo(bool isLocalUser, string userId, int characterId, Character.CharacterCreatedCallback onCreatedCallback, Character.CharacterCreatedCallback animationCallback)
        {
            this.IsLocalUser = isLocalUser;
            this.UserId = userId;
            this.CharacterId = characterId;
            this.OnCreatedCallback = onCreatedCallback;
            this.AnimationCallback = animationCallback;
            this.QuickEnter = true;
        }

        public AddCharacterInfo(bool isLocalUser, string userId, int characterId, Character.CharacterCreatedCallback onCreatedCallback, Character.CharacterCreatedCallback animationCallback, bool quickEnter)
        {
            this.IsLocalUser = isLocalUser;
            this.UserId = userId;
            this.CharacterId = characterId;
            this.OnCreatedCallback = onCreatedCallback;
            this.AnimationCallback = animationCallback;
            this.QuickEnter = quickEnter;
        }
    }

    public const string DUMMY_USER_ID = "-1";

    public const int UFO_CHARACTER_ID = 1;

    public int mSeed { get; set; }

    public string CurrentChatRoomId { get; set; }

    public string LocalUserId { get; set; }

    public int LocalCharacterId { get; set; }

    public Dictionary<string, User> mUsers = new Dictionary<string, User>();

    /// <summary>
    /// SetFocusObject keeps these two opposite: one is "1" and the other "2".
    /// </summary>
    public string mFocusUserId = "2";

    public string mTargetUserId = "1";

    /// <summary>
    /// FIFO queue; both AddCharacter overloads update an existing entry for the same user id
    /// instead of adding another.
    /// </summary>
    private Queue<CharacterManager.AddCharacterInfo> mAddCharacterQueue;

    /// <summary>
    /// True while a character is being created. It is cleared by the created callback, or at once
    /// when the character was already loading.
    /// </summary>
    private bool mIsAddingCharacter;

    /// <summary>
    /// checkFinish reports only while this is true and clears it after reporting, so each setting
    /// yields at most one report.
    /// </summary>
    public bool mIsCheck;

    private bool mIsCharacterOn = true;

    private bool mIsAnimationSoundOn = true;

    /// <summary>
    /// Turning characters off hides every user's focus character, while turning them on shows
    /// nothing by itself; the native side is notified in both cases.
    /// </summary>
    public bool IsCharacterOn
    {
        get
        {
            return this.mIsCharacterOn;
        }
        set
        {
            this.mIsCharacterOn = value;
            if (!this.mIsCharacterOn)
            {
                foreach (User user in this.mUsers.Values)
                {
                    user.mFocusCharacter.Show(false);
                }
            }
            XcodeToUnity.SwitchCharacterDone();
        }
    }

    /// <summary>
    /// Turning sound off stops the audio of every character of every user.
    /// </summary>
    public bool IsAnimationSoundOn
    {
        get
        {
            return this.mIsAnimationSoundOn;
        }
        set
        {
            this.mIsAnimationSoundOn = value;
            if (!this.mIsAnimationSoundOn)
            {
                foreach (User user in this.mUsers.Values)
                {
                    user.StopSound();
                }
            }
        }
    }

    /// <summary>
    /// The local user lives under key "2"; null until that user's first character has been created.
    /// </summary>
    public Character CharacterOfLocalUser
    {
        get
        {
            Character result = null;
            if (this.mUsers.ContainsKey("2"))
            {
                result = this.mUsers["2"].mFocusCharacter;
            }
            return result;
        }
    }

    public Character CharacterOfFriend
    {
        get
        {
            Character result = null;
            if (this.mUsers.ContainsKey("1"))
            {
                result = this.mUsers["1"].mFocusCharacter;
            }
            return result;
        }
    }

    public Character CharacterOfUfo { get; set; }

    /// <summary>
    /// Resets the users and the queue and focuses user "2"; mTargetUserId keeps its value.
    /// </summary>
    public override void Init()
    {
        this.mUsers = new Dictionary<string, User>();
        this.mAddCharacterQueue = new Queue<CharacterManager.AddCharacterInfo>();
        this.mFocusUserId = "2";
    }

    public override void Destroy()
    {
        foreach (User user in this.mUsers.Values)
        {
            user.Destory();
        }
        this.mUsers.Clear();
    }

    /// <summary>
    /// Does nothing while characters are switched off. A pending request for the same user is
    /// overwritten with QuickEnter forced on; then OnUpdate is unregistered and registered again so
    /// the queue is drained on later frames.
    /// </summary>
    public void AddCharacter(bool isLocalUser, string userId, int characterId, Character.CharacterCreatedCallback onCreatedCallback, Character.CharacterCreatedCallback animationCallback)
    {
        if (!this.IsCharacterOn)
        {
            return;
        }
        bool isQueued = false;
        foreach (CharacterManager.AddCharacterInfo queuedInfo in this.mAddCharacterQueue)
        {
            if (queuedInfo.UserId == userId)
            {
                isQueued = true;
                queuedInfo.CharacterId = characterId;
                queuedInfo.OnCreatedCallback = onCreatedCallback;
                queuedInfo.AnimationCallback = animationCallback;
                queuedInfo.QuickEnter = true;
                break;
            }
        }
        if (!isQueued)
        {
            this.mAddCharacterQueue.Enqueue(new CharacterManager.AddCharacterInfo(isLocalUser, userId, characterId, onCreatedCallback, animationCallback, true));
        }
        FrameworkManager.Instance.UnRegisterUpdate(new FrameworkManager.UnityUpdateEventHandler(this.OnUpdate));
        FrameworkManager.Instance.RegisterUpdate(new FrameworkManager.UnityUpdateEventHandler(this.OnUpdate));
    }

    /// <summary>
    /// Unlike the first overload, this ignores IsCharacterOn and keeps the caller's quickEnter. The
    /// user is chosen by side ("2" for local, "1" otherwise), not by userId.
    /// </summary>
    public void AddCharacter(bool isLocalUser, string userId, int characterId, Character.CharacterCreatedCallback onCreatedCallback, Character.CharacterCreatedCallback animationCallback, bool quickEnter)
    {
        ResourceManager resourceManager = FrameworkManager.Instance.mResourceManager;
        User user;
        if (this.mUsers.TryGetValue((!isLocalUser) ? "1" : "2", out user))
        {
            // The requested id is recorded even when the character does not exist yet.
            user.mFocusCharacterId = characterId;
            // Already loaded: only refocus and call onCreatedCallback synchronously, without
            // queueing.
            if (user.IsExists(characterId))
            {
                user.SetFocus(characterId);
                if (onCreatedCallback != null)
                {
                    onCreatedCallback();
                }
                return;
            }
        }
        string customPhotoTexture = resourceManager.getCustomPhotoTexture(userId, characterId);
        // A custom photo texture for this user and character is loaded ahead of creation when its
        // file exists.
        if (File.Exists(customPhotoTexture))
        {
            resourceManager.LoadTexture(customPhotoTexture);
        }
        bool isQueued = false;
        foreach (CharacterManager.AddCharacterInfo queuedInfo in this.mAddCharacterQueue)
        {
            if (queuedInfo.UserId == userId)
            {
                isQueued = true;
                queuedInfo.CharacterId = characterId;
                queuedInfo.OnCreatedCallback = onCreatedCallback;
                queuedInfo.AnimationCallback = animationCallback;
                queuedInfo.QuickEnter = quickEnter;
                break;
            }
        }
        if (!isQueued)
        {
            this.mAddCharacterQueue.Enqueue(new CharacterManager.AddCharacterInfo(isLocalUser, userId, characterId, onCreatedCallback, animationCallback, quickEnter));
        }
        if (this.mAddCharacterQueue.Count > 0)
        {
            FrameworkManager.Instance.UnRegisterUpdate(new FrameworkManager.UnityUpdateEventHandler(this.OnUpdate));
            FrameworkManager.Instance.RegisterUpdate(new FrameworkManager.UnityUpdateEventHandler(this.OnUpdate));
        }
    }

    private void OnUpdate()
    {
        // An empty queue removes the handler, so OnUpdate stops running until the next
        // AddCharacter.
        if (this.mAddCharacterQueue.Count <= 0)
        {
            FrameworkManager.Instance.UnRegisterUpdate(new FrameworkManager.UnityUpdateEventHandler(this.OnUpdate));
        }
        else if (!this.mIsAddingCharacter)
        {
            CharacterManager.AddCharacterInfo info = this.mAddCharacterQueue.Dequeue();
            Character character = this.FindCharacter(info.UserId);
            // If the user's focus character already has this id, nothing is created and the native
            // side is told the add is done.
            if (character != null && character.CharacterId == info.CharacterId)
            {
                XcodeToUnity.AddCharacterDone(info.UserId, info.CharacterId);
            }
            else
            {
                this.mIsAddingCharacter = true;
                Character.Position position = (info.IsLocalUser) ? Character.Position.RightPosition : Character.Position.LeftPosition;
                // The handler is appended to the created callback, so it runs after the caller's.
                // It frees the queue for the next request and hides the friend at once if it
                // arrives during the dress or photo change states.
                info.OnCreatedCallback += new Character.CharacterCreatedCallback(delegate
                {
                    this.mIsAddingCharacter = false;
                    State currentState = FrameworkManager.Instance.mStateMachine.CurrentState;
                    if (this.CharacterOfLocalUser != null && info.UserId.Equals("1"))
                    {
                        if (currentState.STATE_NAME.Equals(StateMachine.StateName.CHANGE_DRESS) || currentState.STATE_NAME.Equals(StateMachine.StateName.CHANGE_PHOTO))
                        {
                            Character friendCharacter = this.FindCharacter(info.UserId);
                            friendCharacter.Show(false);
                        }
                    }
                });
                // The same character is still loading for this user: refocus instead of creating a
                // duplicate, and free the queue now because no new Character is created here to
                // fire the callback.
                if (this.mUsers.ContainsKey(info.UserId) && this.mUsers[info.UserId].isCharacterProcessing(info.CharacterId))
                {
                    this.mUsers[info.UserId].SetFocus(info.CharacterId);
                    this.mIsAddingCharacter = false;
                }
                else
                {
                    // The new character is stored under "2" or "1" according to IsLocalUser, not
                    // info.UserId, and becomes the focus before Init runs.
                    Character newCharacter = new Character(info.UserId, info.CharacterId, position, info.OnCreatedCallback, info.AnimationCallback, info.QuickEnter);
                    if (info.IsLocalUser)
                    {
                        if (!this.mUsers.ContainsKey("2"))
                        {
                            this.mUsers.Add("2", new User("2"));
                        }
                        this.mUsers["2"].AddCharacter(info.CharacterId, newCharacter);
                        this.mUsers["2"].mFocusCharacter = newCharacter;
                    }
                    else
                    {
                        if (!this.mUsers.ContainsKey("1"))
                        {
                            this.mUsers.Add("1", new User("1"));
                        }
                        this.mUsers["1"].AddCharacter(info.CharacterId, newCharacter);
                        this.mUsers["1"].mFocusCharacter = newCharacter;
                    }
                    newCharacter.Init();
                }
            }
        }
    }

    /// <summary>
    /// Only hides the focus character; it stays in the user's collection.
    /// </summary>
    public void RemoveCharacter(string userId)
    {
        if (this.mUsers.ContainsKey(userId))
        {
            this.mUsers[userId].mFocusCharacter.Show(false);
        }
    }

    /// <summary>
    /// Returns the user's focus character, or null for an unknown id.
    /// </summary>
    public Character FindCharacter(string userId)
    {
        User user;
        if (this.mUsers.TryGetValue(userId, out user))
        {
            return user.mFocusCharacter;
        }
        return null;
    }

    /// <summary>
    /// Both characters must exist and both players must report finished before the native side is
    /// told.
    /// </summary>
    public void checkFinish(GameObject gamobject)
    {
        if (this.mIsCheck && this.CharacterOfFriend != null && this.CharacterOfLocalUser != null && this.CharacterOfLocalUser.mAnimatinPlayer.CheckFinish() && this.CharacterOfFriend.mAnimatinPlayer.CheckFinish())
        {
            XcodeToUnity.AnimationExecuteFinish();
            this.mIsCheck = false;
        }
    }

    /// <summary>
    /// E.g. SetFocusObject("1") makes "2" the target; any other id makes "1" the target. The choice
    /// is also saved as the default focus in the state data.
    /// </summary>
    public void SetFocusObject(string userId)
    {
        this.mFocusUserId = userId;
        this.mTargetUserId = (!this.mFocusUserId.Equals("1")) ? "1" : "2";
        FrameworkManager.Instance.mResourceManager.mStateData.mDefaultFocusUserId = userId;
        XcodeToUnity.OnFocusUser(userId);
    }
}
