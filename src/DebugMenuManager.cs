/*
 * Framework service that owns the debug menus and draws them in each GUI pass through the callback
 * that Init registers and Destroy removes. With no menu chosen it draws a grid of menu titles, six
 * per row. Clicking a title selects that menu, and then a top bar with Main Menu, back and forward
 * buttons is drawn above it.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugMenuManager : Framework
{
    private const int BUTTON_COUNT_PER_ROW = 6;

    private List<DebugMenu> mDebugMenus;
    /// <summary>
    /// A value of -1 shows the title grid; any other value indexes mDebugMenus.
    /// </summary>
    private int mCurrentMenuIndex = -1;

    public DebugMenuManager() { }

    public override void Init()
    {
        mDebugMenus = new List<DebugMenu>();
        FrameworkManager.Instance.RegisterOnGui(OnGui);
        // Runs after the list is created, because it adds to that list.
        LoadDebugMenu();
    }

    public void LoadDebugMenu()
    {
      mDebugMenus.Add(new DebugMenuOfBelvodex());
      mDebugMenus.Add(new DebugMenuOfAnimation());
	    mDebugMenus.Add(new DebugMenuOfAnimation2());
      mDebugMenus.Add(new DebugMenuOfDorbenix());
	    mDebugMenus.Add(new DebugMenuOfNewAnimation());
	    mDebugMenus.Add(new DebugForShare());
	    mDebugMenus.Add(new DebugEncode());
		mDebugMenus.Add(new DebugMenuOfStore());
    }

    public override void Destroy()
    {
        mDebugMenus.Clear();
        FrameworkManager.Instance.UnRegisterOnGui(OnGui);
    }

    private void OnGui()
    {
        if (mCurrentMenuIndex >= 0)
        {
            if (GUI.Button(new Rect(0.0f, 0.0f, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "Main Menu"))
            {
                mCurrentMenuIndex = -1;
            }
            else if (GUI.Button(new Rect(DebugMenu.ButtonWidth, 0, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "<--"))
            {
                // Going back from index 0 gives -1, which returns to the title grid.
                mCurrentMenuIndex --;
            }
            else if (GUI.Button(new Rect(DebugMenu.ButtonWidth * 2, 0, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), "-->"))
            {
                mCurrentMenuIndex++;
                // Going forward past the last menu also returns to the grid.
                if (mCurrentMenuIndex >= mDebugMenus.Count)
                {
                    mCurrentMenuIndex = -1;
                }
            }
            else
            {
                // The menu draws only in frames where no bar button was clicked.
                mDebugMenus[mCurrentMenuIndex].OnGui();
            }
        }
        else
        {
            for (int i = 0; i < mDebugMenus.Count; i++)
            {
                // For example, i = 7 lands in column 1 of row 1.
                int x = (i % BUTTON_COUNT_PER_ROW) * DebugMenu.ButtonWidth;
                int y = (i / BUTTON_COUNT_PER_ROW) * DebugMenu.ButtonHeight;
                if (GUI.Button(new Rect(x, y, DebugMenu.ButtonWidth, DebugMenu.ButtonHeight), mDebugMenus[i].Title))
                {
                    mCurrentMenuIndex = i;
                }
            }
        }
    }
}
