/// <summary>
/// Three UI modes, none, single and multi, valued zero to two.
/// </summary>
public enum UI_MODE
{
    NONE_MODE = 0,
    SINGLE_MODE = 1,
    MULTI_MODE = 2
}
