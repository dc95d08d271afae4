using UnityEngine;

/// <summary>
/// One screen of the VR menus, known to the UIManager by UIName. OnInit builds it under the
/// manager's object the first time it is shown; Ready tells whether that has happened.
/// </summary>
public class UI
{
	public UI(string name)
	{
		UIName = name;
	}

	public string UIName
	{
		get;
		private set;
	}

	public virtual void OnInit(GameObject rootGameObject)
	{
	}

	public virtual void Show()
	{
	}

	public virtual void Hide()
	{
	}

	public virtual bool Ready()
	{
		return false;
	}

	public virtual void onEnable()
	{
	}

	public virtual void onDisable()
	{
	}
}
