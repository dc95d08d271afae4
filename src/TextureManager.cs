using UnityEngine;

/// <summary>
/// Has no state or behaviour beyond its empty constructor.
/// </summary>
public class TextureManager
{
    public TextureManager()
    {

    }
}
