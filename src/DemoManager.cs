/// <summary>
/// Trial build switch. While DemoMode is on the game keeps a separate demo save, locks the
/// content beyond the demo and ends on the demo ending. Nothing in the game turns it off.
/// </summary>
public static class DemoManager
{
    public static bool DemoMode = true;
}
