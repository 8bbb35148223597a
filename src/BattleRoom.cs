/// <summary>
/// The arena room screen ("battle_room &lt;roomId&gt;"), opened only from ChoiceRoom. Nothing in the
/// game opens "choice_room" or connects Server.Instance to an arena server (no caller of
/// ConnectToActiveServer), and nothing sets BattleScreensManager.Arena, so this screen cannot be
/// reached and holds only what ScreenManager needs to create it.
/// </summary>
internal class BattleRoom : GuiScreen
{
}
