/// <summary>
/// The sizes of the save database's tables.
/// </summary>
public static class GameConst
{
	/// <summary>Items in the shop (DataManager.ITEM_NUMBER).</summary>
	public const int kItemMaxNum = 169;

	/// <summary>Coffees (DataManager.COFFEE_NUMBER).</summary>
	public const int kItemTypeNum = 7;

	/// <summary>Café themes (DataManager.THEME_NUMBER).</summary>
	public const int kThemeMaxNum = 29;

	/// <summary>
	/// Seats of the first two rooms; the areas table holds one and a half times as many rows, the
	/// last 7 being the third room's.
	/// </summary>
	public const int kMaxCharacters = 14;

	/// <summary>Photo slots of each character (DataManager.MAX_PHOTOS_PER_MAN).</summary>
	public const int kPhotoMaxCount = 20;

	/// <summary>
	/// Costumes in the costume table (GameDatabase.CostumeMasterList); WhiteDayData takes 1271 as
	/// its end. At most DataManager.COSTUME_NUMBER.
	/// </summary>
	public const int kCosMaxNum = 1271;
}
