/// <summary>
/// Holds a GuiScreen together with a name-and-arguments string, both passed to its constructor.
/// </summary>
internal class BackGuiScreen {
	public GuiScreen Screen;
	public string NameAndArgs;

	public BackGuiScreen(GuiScreen screen, string nameAndArgs) {
		Screen = screen;
		NameAndArgs = nameAndArgs;
	}
}
