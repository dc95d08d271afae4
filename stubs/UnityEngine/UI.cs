// Stand-in for Unity's UI (Graphic, RawImage, Canvas) and EventSystems (EventSystem, input modules, EventTrigger): state only, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
	}

	public abstract class BaseInputModule : UIBehaviour
	{
		// Handles this frame's input: called by the EventSystem on its active module.
		public virtual void Process()
		{
		}
	}

	public class TouchInputModule : BaseInputModule
	{
	}

	// The calls wired in the editor for a UI object's pointer events: each names a method of the
	// object's scripts, which the event is sent to (as the editor-set listeners are called).
	public class EventTrigger : MonoBehaviour
	{
		public string pointerEnter;
		public string pointerExit;
		public string pointerClick;

		public void OnPointerEnter() { Call(pointerEnter); }
		public void OnPointerExit() { Call(pointerExit); }
		public void OnPointerClick() { Call(pointerClick); }

		void Call(string method)
		{
			if (!string.IsNullOrEmpty(method))
				gameObject.SendMessage(method, null, SendMessageOptions.DontRequireReceiver);
		}
	}

	public class StandaloneInputModule : BaseInputModule
	{
	}

	// Each frame, the first enabled module of the object processes the input.
	public class EventSystem : UIBehaviour
	{
		List<BaseInputModule> mModules = new List<BaseInputModule>();

		public static EventSystem current { get; set; }

		// Collects the object's input modules again (after they were added or removed).
		public void UpdateModules()
		{
			mModules = new List<BaseInputModule>(GetComponents<BaseInputModule>());
		}

		void Awake()
		{
			UpdateModules();
		}

		void OnEnable()
		{
			if (current == null)
				current = this;
		}

		void OnDisable()
		{
			if (current == this)
				current = null;
		}

		void Update()
		{
			if (current != this)
				return;
			foreach (BaseInputModule m in mModules)
			{
				if (m != null && m.enabled && m.gameObject.activeInHierarchy)
				{
					m.Process();
					return;
				}
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UnityEngine.EventSystems.UIBehaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class RawImage : Graphic
	{
		public Texture texture { get; set; }
	}
}
