// Stand-in for Unity's legacy Animation, AnimationState and AnimationClip: named states whose time advances each frame (no poses).
// Animation is a Behaviour: the Player calls its private Start and Update like any script's.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get; internal set; }
		public float frameRate { get; set; } = 60f;
		public WrapMode wrapMode { get; set; } = WrapMode.Default;
	}

	public class AnimationState
	{
		internal Animation mOwner;
		WrapMode mWrapMode;
		// Weight change per second while a CrossFade runs; 0 when none.
		internal float mFadeSpeed;
		internal float mFadeTarget;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			mOwner = owner;
			this.clip = clip;
			this.name = name;
			mWrapMode = clip.wrapMode;
			speed = 1f;
		}

		// Stopped and rewound.
		internal void Halt()
		{
			enabled = false;
			time = 0f;
			mFadeSpeed = 0f;
		}

		internal AnimationState CopyFor(Animation owner)
		{
			AnimationState s = (AnimationState)MemberwiseClone();
			s.mOwner = owner;
			return s;
		}

		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public bool enabled { get; set; }
		public float weight { get; set; }
		public float speed { get; set; }
		public float time { get; set; }

		public float length
		{
			get { return clip == null ? 0f : clip.length; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		public float normalizedSpeed
		{
			get { return length > 0f ? speed / length : 0f; }
			set { speed = value * length; }
		}

		public WrapMode wrapMode
		{
			get { return mWrapMode; }
			set { mWrapMode = value; }
		}

		// Default falls back to the Animation's wrap mode.
		WrapMode EffectiveWrapMode
		{
			get
			{
				if (mWrapMode != WrapMode.Default) return mWrapMode;
				return mOwner == null ? WrapMode.Once : mOwner.wrapMode;
			}
		}

		internal void Advance(float dt)
		{
			if (!enabled)
				return;
			if (mFadeSpeed != 0f)
			{
				weight = Mathf.MoveTowards(weight, mFadeTarget, Math.Abs(mFadeSpeed) * dt);
				if (weight == mFadeTarget)
				{
					mFadeSpeed = 0f;
					if (mFadeTarget == 0f)
					{
						enabled = false;
						time = 0f;
						return;
					}
				}
			}
			time += dt * speed;
			float len = length;
			switch (EffectiveWrapMode)
			{
				case WrapMode.Loop:
					if (len > 0f) time = Mathf.Repeat(time, len);
					else time = 0f;
					break;
				case WrapMode.PingPong:
					break;
				case WrapMode.ClampForever:
					time = Mathf.Clamp(time, 0f, len);
					break;
				default:
					// Once (= Clamp): at the end the state stops and rewinds.
					if (time >= len || time < 0f)
					{
						enabled = false;
						time = 0f;
					}
					break;
			}
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> mStates = new List<AnimationState>();
		WrapMode mWrapMode = WrapMode.Default;

		// The default clip (Play() with no name).
		public AnimationClip clip { get; set; }
		public AnimationCullingType cullingType { get; set; } = AnimationCullingType.BasedOnRenderers;

		// Setting it gives every state this wrap mode, as in Unity.
		public WrapMode wrapMode
		{
			get { return mWrapMode; }
			set
			{
				mWrapMode = value;
				foreach (AnimationState s in mStates)
					s.wrapMode = value;
			}
		}

		public AnimationState this[string name]
		{
			get { return Find(name); }
		}

		AnimationState Find(string name)
		{
			foreach (AnimationState s in mStates)
				if (s.name == name)
					return s;
			return null;
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in mStates)
					if (s.enabled)
						return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = Find(name);
			return s != null && s.enabled;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null)
				throw new NullReferenceException("Animation.AddClip: clip is null");
			AnimationState s = Find(newName);
			if (s != null)
			{
				s.clip = clip;
				return;
			}
			s = new AnimationState(this, clip, newName);
			if (mWrapMode != WrapMode.Default && clip.wrapMode == WrapMode.Default)
				s.wrapMode = mWrapMode;
			mStates.Add(s);
		}

		// Removes every state that plays this clip.
		public void RemoveClip(AnimationClip clip)
		{
			mStates.RemoveAll(s => s.clip == clip);
		}

		public void RemoveClip(string clipName)
		{
			mStates.RemoveAll(s => s.name == clipName);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = Find(name);
			return s == null ? null : s.clip;
		}

		public int GetClipCount()
		{
			return mStates.Count;
		}

		public bool Play()
		{
			if (clip == null)
				return false;
			AnimationState s = Find(clip.name);
			if (s == null)
			{
				AddClip(clip, clip.name);
				s = Find(clip.name);
			}
			return Play(s);
		}

		public bool Play(string animation)
		{
			AnimationState s = Find(animation);
			if (s == null)
			{
				Debug.LogWarning("The AnimationState " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			return Play(s);
		}

		// Plays the state from where it is, stopping the others.
		bool Play(AnimationState state)
		{
			foreach (AnimationState s in mStates)
			{
				if (s != state)
					s.Halt();
			}
			state.enabled = true;
			state.weight = 1f;
			state.mFadeSpeed = 0f;
			return true;
		}

		// Fades the named state in and the others out over fadeLength seconds.
		public void CrossFade(string animation)
		{
			CrossFade(animation, 0.3f);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			AnimationState target = Find(animation);
			if (target == null)
			{
				Debug.LogWarning("The AnimationState " + animation + " could not be played because it couldn't be found!");
				return;
			}
			if (fadeLength <= 0f)
			{
				Play(target);
				return;
			}
			foreach (AnimationState s in mStates)
			{
				if (s == target || !s.enabled)
					continue;
				s.mFadeTarget = 0f;
				s.mFadeSpeed = s.weight / fadeLength;
			}
			if (!target.enabled)
			{
				target.enabled = true;
				target.weight = 0f;
			}
			target.mFadeTarget = 1f;
			target.mFadeSpeed = 1f / fadeLength;
		}

		// Stops every state and rewinds it.
		public void Stop()
		{
			foreach (AnimationState s in mStates)
				s.Halt();
		}

		// Would apply the states' current times to the bones; there are no poses in the stand-in.
		public void Sample()
		{
		}

		// Enumerates by index, as Unity does, so states removed meanwhile are skipped, not an error.
		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < mStates.Count; i++)
				yield return mStates[i];
		}

		void Start()
		{
			// playAutomatically, which nothing turns off.
			if (clip != null)
				Play();
		}

		void Update()
		{
			float dt = Time.deltaTime;
			foreach (AnimationState s in mStates.ToArray())
				s.Advance(dt);
		}

		internal override void OnCloned(Component source)
		{
			Animation a = (Animation)source;
			mStates = new List<AnimationState>();
			foreach (AnimationState s in a.mStates)
				mStates.Add(s.CopyFor(this));
		}
	}
}
