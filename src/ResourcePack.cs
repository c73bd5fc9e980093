/// <summary>
/// Lists thirteen resource pack identifiers numbered from 0, so the trailing Size member equals 13.
/// </summary>
public enum ResourcePack
{
	Main,
	Title,
	Options,
	Game,
	Character,
	Item,
	Egg,
	Interaction,
	Tanabata,
	Minigames,
	SportsDay,
	Christmas,
	PillowFight,
	Size
}
