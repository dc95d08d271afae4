/// <summary>
/// Receives per-tag timing checkpoint and log calls, but every method body is empty, so calls do
/// nothing.
/// </summary>
public class CheckTimeWait
{
    public CheckTimeWait() { }

    public void addCheckTime(string tag) { }

    public void outLog(string tag, string outLog) { }

    public void removeTag(string tag) { }

    public void reset(string tag) { }
}
