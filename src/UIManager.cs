using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene object "UIManager" holding the VR menus by name. A menu is built (OnInit) under this
/// object when it is first shown, because the VR cameras it faces exist only by then.
/// </summary>
public class UIManager : MonoBehaviour
{
	private Dictionary<string, UI> mUIs = new Dictionary<string, UI>();

	public UI registerUI(UI ui)
	{
		mUIs[ui.UIName] = ui;
		return ui;
	}

	public void Show(string name)
	{
		UI ui;
		if (!mUIs.TryGetValue(name, out ui))
			return;
		if (!ui.Ready())
			ui.OnInit(gameObject);
		ui.Show();
	}

	public void Hide(string name)
	{
		UI ui;
		if (mUIs.TryGetValue(name, out ui) && ui.Ready())
			ui.Hide();
	}

	/// <summary>
	/// Switches the menu's buttons off for a moment (onDisable), so the tap that opened it does not
	/// also click it.
	/// </summary>
	public void Disable(string name)
	{
		UI ui;
		if (mUIs.TryGetValue(name, out ui) && ui.Ready())
			ui.onDisable();
	}
}
