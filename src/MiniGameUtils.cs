/// <summary>
/// Values shared by the mini games.
/// </summary>
public static class MiniGameUtils
{
	/// <summary>
	/// The number of mini game prizes; the prize index runs from 0 to kNumPowerUps - 1
	/// (PrizeScene lists 10 prize requirements).
	/// </summary>
	public const int kNumPowerUps = 10;
}
