// Stand-in for Unity coroutines: Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;

		public WaitForSeconds(float seconds)
		{
			mSeconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal object mWait;
		internal int mYieldFrame;
		internal float mResumeTime;
		internal bool mDone;

		internal Coroutine()
		{
		}
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> sRunning = new List<Coroutine>();

		// Runs the routine at once up to its first yield, as Unity does.
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.mOwner = owner;
			c.mStack.Push(routine);
			sRunning.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			while (!c.mDone)
			{
				IEnumerator top = c.mStack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Lifecycle.LogException(e);
					Finish(c);
					ResumeWaiting(c);
					return;
				}
				if (c.mDone)
					return;
				if (!more)
				{
					c.mStack.Pop();
					if (c.mStack.Count == 0)
					{
						Finish(c);
						ResumeWaiting(c);
					}
					continue;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null)
				{
					c.mStack.Push(nested);
					continue;
				}
				c.mWait = y;
				c.mYieldFrame = Time.frameCount;
				WaitForSeconds w = y as WaitForSeconds;
				if (w != null)
					c.mResumeTime = Time.time + w.mSeconds;
				return;
			}
		}

		static void Finish(Coroutine c)
		{
			c.mDone = true;
			c.mStack.Clear();
			sRunning.Remove(c);
		}

		// A coroutine waiting on one that just ended goes on at once, as in Unity.
		static void ResumeWaiting(Coroutine done)
		{
			foreach (Coroutine w in sRunning.ToArray())
			{
				if (!w.mDone && ReferenceEquals(w.mWait, done))
					Advance(w);
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.mWait;
			if (w is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame)
				return false;
			if (w is WaitForSeconds)
				return Time.time + 1e-4f >= c.mResumeTime;
			Coroutine other = w as Coroutine;
			if (other != null)
				return other.mDone;
			WWW www = w as WWW;
			if (www != null)
				return www.isDone;
			AsyncOperation op = w as AsyncOperation;
			if (op != null)
				return op.isDone;
			return c.mYieldFrame < Time.frameCount;
		}

		// Resumes the coroutines whose wait is over (endOfFrame: those waiting for the end of the frame).
		internal static void Resume(bool endOfFrame)
		{
			foreach (Coroutine c in sRunning.ToArray())
			{
				if (c.mDone)
					continue;
				if (c.mOwner.mDestroyed)
				{
					Finish(c);
					continue;
				}
				if (Ready(c, endOfFrame))
					Advance(c);
			}
		}

		internal static void StopAll(Behaviour owner)
		{
			foreach (Coroutine c in sRunning.ToArray())
			{
				if (ReferenceEquals(c.mOwner, owner))
					Finish(c);
			}
		}

		internal static void Clear()
		{
			sRunning.Clear();
		}
	}
}
