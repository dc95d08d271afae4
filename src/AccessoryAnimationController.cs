/*
 * Keeps a list of accessory animation events, writes it to JSON and reads it back with JsonFx, and
 * plays an event's clips on the Animation component of the same GameObject. Play switches between
 * an event's two clips using one flag that every event shares. Stop parks every listed clip on its
 * first frame. The two playback helpers differ only in speed and skip names that have no state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

[AddComponentMenu("MELNOVIA/AccessoryAnimationController")]
public class AccessoryAnimationController : MonoBehaviour
{
	/// <summary>
	/// CharacterAnimation is carried through export and import, but Play does not read it.
	/// </summary>
	public List<AccessoryEvent> Events = new List<AccessoryEvent>();
	
	/// <summary>
	/// Flipped on every Play call, including calls for events without an alternation clip, so it
	/// follows the parity of all calls rather than of one event.
	/// </summary>
	bool mPlaybackFlag = false;
	
	public string ExportSettings()
	{
		IDictionary dicRoot = new Dictionary<string, object>();
		
		int count = 0;
		
		IDictionary dicEvent;
		foreach ( AccessoryEvent accessoryEvent in Events )
		{
			count++;
			dicEvent = new Dictionary<string, object>();
			dicEvent["CharacterAnimation"] = accessoryEvent.CharacterAnimation;
			dicEvent["AccessoryAnimation"] = accessoryEvent.AccessoryAnimation;
			dicEvent["AlternationAnimation"] = accessoryEvent.AlternationAnimation;
			// Keys are one-based positions, so two events give the keys 1 and 2, each mapping to
			// an object with the three names.
			dicRoot[count.ToString()] = dicEvent;
		}
		 
		return JsonWriter.Serialize(dicRoot);
	}
	
	public void ImportSettings(string importString)
	{
		IDictionary dicRoot = (IDictionary)JsonReader.Deserialize(importString);
		AccessoryEvent accessoryEvent;
		
		// Appends to the existing Events instead of replacing them; each value must be an object
		// holding all three keys, since ToString is called on each.
		foreach (object obj in dicRoot.Values)
		{
			IDictionary dicEvent = (IDictionary)obj;
			accessoryEvent = new AccessoryEvent();
			accessoryEvent.CharacterAnimation = dicEvent["CharacterAnimation"].ToString();
			accessoryEvent.AccessoryAnimation = dicEvent["AccessoryAnimation"].ToString();
            accessoryEvent.AlternationAnimation = dicEvent["AlternationAnimation"].ToString();
			Events.Add(accessoryEvent);
		}
	}
	
	public void Play(AccessoryEvent accessoryEvent)
	{
		mPlaybackFlag = !mPlaybackFlag;
		
		if ( accessoryEvent.AlternationAnimation.Equals(string.Empty) )
		{
			StopAnimation(accessoryEvent.AccessoryAnimation);
			PlayAnimation(accessoryEvent.AccessoryAnimation);
		}
		else
		{
			// Starting from false, the first call plays AccessoryAnimation, the second
			// AlternationAnimation, and the third AccessoryAnimation again.
			if ( mPlaybackFlag )
			{
				StopAnimation(accessoryEvent.AccessoryAnimation);
				PlayAnimation(accessoryEvent.AccessoryAnimation);
			}
			else
			{
				StopAnimation(accessoryEvent.AlternationAnimation);
				PlayAnimation(accessoryEvent.AlternationAnimation);
			}
		}
	}
	
	public void Stop()
	{
		foreach ( AccessoryEvent accessoryEvent in Events )
		{
			StopAnimation(accessoryEvent.AccessoryAnimation);
			StopAnimation(accessoryEvent.AlternationAnimation);
		}
	}
	
	void PlayAnimation(string name)
	{
		AnimationState animationState = GetComponent<Animation>()[name];
		if ( animationState != null )
		{
			animationState.normalizedTime = 0;
			animationState.weight = 1;
			animationState.enabled = true;
			animationState.speed = 1;
		}
	}
	
	void StopAnimation(string name)
	{
		AnimationState animationState = GetComponent<Animation>()[name];
		if ( animationState != null )
		{
			animationState.normalizedTime = 0;
			animationState.weight = 1;
			animationState.enabled = true;
			// Speed 0 with the state still enabled keeps it parked on its first frame instead of
			// advancing.
			animationState.speed = 0;
		}
	}
}

/// <summary>
/// Serializable so Unity can store the Events list of these on the component.
/// </summary>
[Serializable]
public class AccessoryEvent
{
	public string CharacterAnimation = string.Empty;
	public string AccessoryAnimation = string.Empty;
	public string AlternationAnimation = string.Empty;
}
