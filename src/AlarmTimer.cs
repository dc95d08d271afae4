/*
 * One-shot timer driven by the framework's per-frame update. Start registers OnUpdate, and once
 * the given seconds of Time.time have passed, OnUpdate unregisters and runs the callback. Calling
 * Start while running only resets the start time, duration and callback.
 */
using UnityEngine;
using System;

public class AlarmTimer
{
	public long number;
    public delegate void TimeUpCallback();

    private TimeUpCallback mTimeUpCallback;

    private float mStartTime;

    private float mAlarmTime;

    public bool IsEnabled { get; private set; }

    public AlarmTimer()
    {
        IsEnabled = false;

		number = DateTime.Now.Ticks;
    }

    public void Start(float time, TimeUpCallback callback)
    {
		if ( !IsEnabled )
		{
			FrameworkManager.Instance.UnRegisterUpdate(OnUpdate);
        	FrameworkManager.Instance.RegisterUpdate(OnUpdate);
		}

        IsEnabled = true;

        mStartTime = Time.time;

        mAlarmTime = time;

        mTimeUpCallback = callback;
    }

    public void Stop()
    {
        FrameworkManager.Instance.UnRegisterUpdate(OnUpdate);	
        IsEnabled = false;
    }

    void OnUpdate()
    {
		if ( (Time.time - mStartTime) >= mAlarmTime )
        {
			number = DateTime.Now.Ticks;

            // Stopping before the callback lets the callback call Start again to re-arm.
            Stop();

            mTimeUpCallback();
        }
    }
}
