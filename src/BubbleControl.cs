/*
 * Manages speech-bubble objects for the two on-screen users, keyed by user id string, in two
 * modes. The single mode uses one text bubble plus a direction arrow parented to the speaker's
 * character. The multi mode uses one bubble per side: user "1" gets the left-hand target bubble
 * and any other id the right-hand self bubble. mPath holds each user's full and half image paths
 * and also records that a bubble was requested, so a repeat Add call for that id only swaps the
 * image. Prefabs load through asynchronous callbacks, so the bubble fields stay null until loading
 * finishes, and the close methods destroy the objects and drop the mPath entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BubbleControl : Framework
{
    /// <summary>
    /// Text bubble of the single mode; refreshBubble prefers it over the per-side bubbles whenever
    /// it is set.
    /// </summary>
    public GameObject mSingleBubble;
    private GameObject mselfBubble;
    public GameObject mTargetBubble;
    public GameObject mArrowBubble;

    /// <summary>
    /// Two images per user: the multi mode shows the half image, while the single mode and
    /// refreshBubble show the full one.
    /// </summary>
    public struct BubbleImagePath
    {
        public string helfImagePath;
        public string fullImagePath;
    }

    /// <summary>
    /// One entry per user id with a pending or live bubble; both Add methods test it to choose
    /// between creating and refreshing.
    /// </summary>
    public Dictionary<string, BubbleImagePath> mPath = new Dictionary<string, BubbleImagePath>();

    /// <summary>
    /// The setter logs a null assignment but still stores it; closeMultiBubble writes the backing
    /// field directly and skips the log.
    /// </summary>
    public GameObject mSelfBubble
    {
        get
        {
            return this.mselfBubble;
        }
        set
        {
            if (value == null)
            {
                Log.E("nulll");
            }
            this.mselfBubble = value;
        }
    }

    public void AddSingleBubble(string userId, int bubbleId, string textPath, string helfPath)
    {
        // The path is registered before the loads start, so a repeat call for this user that
        // arrives while loading goes to refreshBubble instead of loading a second prefab.
        if (!this.mPath.ContainsKey(userId))
        {
            BubbleImagePath bubbleImagePath = default(BubbleImagePath);
            bubbleImagePath.fullImagePath = textPath;
            bubbleImagePath.helfImagePath = helfPath;
            this.mPath[userId] = bubbleImagePath;
            ResourceManager resourceManager = FrameworkManager.Instance.mResourceManager;
            resourceManager.LoadPreab("Prefabs/Bubble/BubbleText_Single", delegate(bool isSuccess, GameObject prefab, object userData)
            {
                if (isSuccess)
                {
                    prefab.name = "bubbleText_" + userId;
                    TextBubble textBubble = prefab.GetComponent<TextBubble>();
                    textBubble.userId = userId;
                    textBubble.LoadTextImage(textPath);
                    this.mSingleBubble = prefab;
                }
            }, null);
            // User "1" gets the left arrow and every other id the right one, e.g. "2" loads
            // Prefabs/Bubble/BubbleArrow_Right; the text prefab above is the same for both sides.
            string directionName = (!userId.Equals("1")) ? "Right" : "Left";
            resourceManager.LoadPreab("Prefabs/Bubble/BubbleArrow_" + directionName, delegate(bool isSuccess, GameObject prefab, object userData)
            {
                if (isSuccess)
                {
                    prefab.name = "bubbleArrow_" + userId;
                    // The arrow becomes a child of the speaker's character object, so it moves
                    // with that character.
                    Character character = FrameworkManager.Instance.mCharacterManager.FindCharacter(userId);
                    prefab.transform.parent = character.GameObject.transform;
                    this.mArrowBubble = prefab;
                }
            }, null);
        }
        else
        {
            this.refreshBubble(userId, textPath, helfPath);
        }
    }

    public void AddMultiBubble(string userId, int bubbleId, string textPath, string helfPath)
    {
        if (!this.mPath.ContainsKey(userId))
        {
            BubbleImagePath bubbleImagePath = default(BubbleImagePath);
            bubbleImagePath.fullImagePath = textPath;
            bubbleImagePath.helfImagePath = helfPath;
            this.mPath[userId] = bubbleImagePath;
            // The side picks the text prefab here, e.g. user "1" loads
            // Prefabs/Bubble/BubbleText_Left.
            string directionName = (!userId.Equals("1")) ? "Right" : "Left";
            string prefabPath = "Prefabs/Bubble/BubbleText_" + directionName;
            ResourceManager resourceManager = FrameworkManager.Instance.mResourceManager;
            resourceManager.LoadPreab(prefabPath, delegate(bool isSuccess, GameObject prefab, object userData)
            {
                if (isSuccess)
                {
                    prefab.name = "bubbleText_" + userId;
                    TextBubble textBubble = prefab.GetComponent<TextBubble>();
                    // mPath is read when the callback runs, so a path update made during loading
                    // wins. The captured helfPath is used only when the entry is gone, e.g. after
                    // closeMultiBubble.
                    textBubble.LoadTextImage(this.mPath.ContainsKey(userId) ? this.mPath[userId].helfImagePath : helfPath);
                    textBubble.userId = userId;
                    // The object is stored by side, matching closeMultiBubble and the refresh
                    // branch below.
                    if (userId.Equals("1"))
                    {
                        this.mTargetBubble = prefab;
                    }
                    else
                    {
                        this.mSelfBubble = prefab;
                    }
                }
                else
                {
                    // Removing the entry after a failed load lets the next AddMultiBubble for this
                    // user try the load again.
                    this.mPath.Remove(userId);
                }
            }, null);
        }
        else
        {
            // The entry already exists: store the new paths and reload the half image on the
            // existing side object. If that object is still loading it is null here, and the load
            // callback then reads the new path from mPath.
            BubbleImagePath bubbleImagePath = default(BubbleImagePath);
            bubbleImagePath.fullImagePath = textPath;
            bubbleImagePath.helfImagePath = helfPath;
            this.mPath[userId] = bubbleImagePath;
            if (userId.Equals("1"))
            {
                if (this.mTargetBubble != null)
                {
                    this.mTargetBubble.GetComponent<TextBubble>().LoadTextImage(helfPath);
                }
            }
            else if (this.mSelfBubble != null)
            {
                this.mSelfBubble.GetComponent<TextBubble>().LoadTextImage(helfPath);
            }
        }
    }

    /// <summary>
    /// A single bubble takes precedence when present. Otherwise the target bubble is chosen when
    /// its name is "bubbleText_" + userId, the name AddMultiBubble gives it, and mSelfBubble
    /// otherwise.
    /// </summary>
    public void refreshBubble(string userId, string textPath, string helfPath)
    {
        GameObject bubble;
        if (this.mSingleBubble != null)
        {
            bubble = this.mSingleBubble;
        }
        else if (this.mTargetBubble != null && this.mTargetBubble.name.Equals("bubbleText_" + userId))
        {
            bubble = this.mTargetBubble;
        }
        else
        {
            bubble = this.mSelfBubble;
        }
        // The full image path is loaded, as in AddSingleBubble.
        bubble.GetComponent<TextBubble>().LoadTextImage(textPath);
    }

    public void closeSingleBubble()
    {
        if (this.mSingleBubble != null)
        {
            // The owning user id is read back from the TextBubble, because mSingleBubble carries
            // no key; removing it lets the next AddSingleBubble rebuild both bubble and arrow.
            mPath.Remove(this.mSingleBubble.GetComponent<TextBubble>().userId);
            UnityEngine.Object.Destroy(this.mSingleBubble);
            UnityEngine.Object.Destroy(this.mArrowBubble);
            this.mSingleBubble = null;
            this.mArrowBubble = null;
        }
    }

    public void closeMultiBubble(string userId)
    {
        // Id "1" owns the target bubble and "2" the self bubble; for any other registered id only
        // the path entry is removed.
        if (this.mPath.ContainsKey(userId))
        {
            if (userId.Equals("1"))
            {
                UnityEngine.Object.Destroy(this.mTargetBubble);
                this.mTargetBubble = null;
            }
            else if (userId.Equals("2"))
            {
                UnityEngine.Object.Destroy(this.mselfBubble);
                this.mselfBubble = null;
            }
            this.mPath.Remove(userId);
        }
    }

    /// <summary>
    /// Prefixes the id, e.g. "helf_2" for user "2"; getPathKey below returns the id unchanged.
    /// </summary>
    public string getHelfPathKey(string userId)
    {
        return "helf_" + userId;
    }

    public string getPathKey(string userId)
    {
        return userId;
    }

    public override void Init()
    {
    }

    public override void Destroy()
    {
    }
}
