/*
 * Holds a test-button flag both as a Unity component field and as a static copy, and ConfigLoader
 * calls the empty static Load during framework Init.
 */
using UnityEngine;

[AddComponentMenu("UTW/Config")]
public class Config : MonoBehaviour
{
    public bool showTestButton = false;
    public static bool ShowTestButton = false;

    public static void Load() { }
}

public class ConfigLoader : Framework
{
    public override void Init()
    {
        Config.Load();
    }

    public override void Destroy() { }
}
