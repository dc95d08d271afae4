/*
 * Base for debug pages drawn with Unity's immediate-mode GUI: subclasses implement OnGui and place
 * buttons through addButton. Button size scales from a 640x960 reference screen, so on a screen
 * 1280 wide the width becomes 200.
 */
using UnityEngine;

public abstract class DebugMenu
{
    private const float DEFAULT_SCREEN_WIDTH = 640.0f;
    private const float DEFAULT_SCREEN_HEIGHT = 960.0f;

    private const int DEFAULT_BUTTON_WIDTH = 100;

    private const int DEFAULT_BUTTON_HEIGHT = 40;

    public static int ButtonWidth = (int)(DEFAULT_BUTTON_WIDTH * (Screen.width / DEFAULT_SCREEN_WIDTH));

    public static int ButtonHeight = (int)(DEFAULT_BUTTON_HEIGHT * (Screen.height / DEFAULT_SCREEN_HEIGHT));

    public string Title
    {
        get;
        private set;
    }

    public int x;
    /// <summary>
    /// Rows start at 1, leaving row 0 free for the manager's top bar.
    /// </summary>
    public int y = 1;

    public int nextx;

    private DebugMenu() { }
    public DebugMenu(string title)
    {
        Title = title;
    }

    public abstract void OnGui();

    public void SetPosition(int x, int y)
    {
        this.x = x;
        this.nextx = x;
        this.y = y;
    }

    public bool addButton(string text) 
    {
        // Each button takes the pending column. Once ButtonWidth*x exceeds the screen width, it
        // wraps to column 0 of the next row.
        x = nextx;
        if ( ButtonWidth*x > Screen.width )
        {
            x = 0;
            nextx = 0;
            y++;
        }
        else  
        {
            nextx++;
        }
        return GUI.Button(new Rect(ButtonWidth*x,ButtonHeight*y,ButtonWidth,ButtonHeight), text);
   }
}
