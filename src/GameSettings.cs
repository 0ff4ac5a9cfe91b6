/// <summary>
/// Tuning of the totems: how many of each can be bought and what each adds.
/// </summary>
public static class GameSettings
{
	public static int totem1Max = 5;
	public static int totem2Max = 5;
	public static int totem3Max = 5;
	public static int totem4Max = 5;
	public static int totem5Max = 3;
	public static float totem1Bonus = 2f;
	public static float totem2Bonus = 3f;
	public static float totem3Bonus = 2f;
	public static float totem4Bonus = 3f;
}
