/// <summary>
/// A GuiScreen that adds no members of its own.
/// </summary>
internal class WaitingWindow : GuiScreen
{
}
