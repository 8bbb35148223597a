/// <summary>
/// Five achievement identifier strings held as compile-time constants, so their values are copied
/// into calling code when it compiles.
/// </summary>
public static class GameCenterConstants
{
	public const string achievement_testboh3 = "YOUR_ACHIEVEMENT_ID_3";
	public const string achievement_testboh4 = "YOUR_ACHIEVEMENT_ID_4";
	public const string achievement_testboh5 = "YOUR_ACHIEVEMENT_ID_5";
	public const string achievement_testboh1 = "YOUR_ACHIEVEMENT_ID_1";
	public const string achievement_testboh2 = "YOUR_ACHIEVEMENT_ID_2";
}
