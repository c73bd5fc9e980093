/// <summary>
/// Positions in a character's outfit list (Character.CharacterOutfitList): its first four
/// outfits in the costume table, the first being its default.
/// </summary>
public enum CharacterOutfitIndex
{
	RightStorm,
	Diko,
	TrainingJacket,
	LewderWear
}

/// <summary>
/// Positions in a character's headgear list (Character.CharacterHeadGearList): its first
/// headgears in the costume table, the first being its default.
/// </summary>
public enum CharacterHeadIndex
{
	Default,
	TrainingJacket,
	LewderWear
}

/// <summary>
/// Sorting offsets of a character's body parts, back to front; each is added to a base order.
/// </summary>
public enum LAYER
{
	LFoot,
	LThigh,
	RFoot,
	RThigh,
	LHand,
	LArm,
	LShoulder,
	Torso,
	Head,
	RShoulder,
	RArm,
	RHand
}

/// <summary>
/// Slots of a character's special outfit states (DataManager.GetSpecialOutfitState) that have a
/// name; the eye mask takes the free slot 8.
/// </summary>
public enum CostumeSpecial
{
	EYE_MASK = 8
}

/// <summary>
/// The sports festival outfit's slot among the special outfit states. Its callers pass it as an
/// int, so it is a constant rather than an enum.
/// </summary>
public static class SpecialOutfitType
{
	public const int SportsFest = 3;
}

/// <summary>
/// Costume table indexes of the pajama party event.
/// </summary>
public static class CostumeData
{
	public enum Costumes
	{
		/// <summary>
		/// The first eye mask headgear (character 0); character i's is this plus i.
		/// </summary>
		CHARACTER_COSTUME_1 = 1169
	}
}

namespace DatabaseLib
{
	/// <summary>
	/// First costume table index of an event's block; character i's costume is this plus i.
	/// </summary>
	public enum CostumeID
	{
		Valentines_Kirino = 1203,
		WhiteDay_Kirino = 1237
	}
}

/// <summary>
/// The characters by their type, as character indexes. The chocolate each likes follows from it:
/// the first fifteen milk, the next eight white, the last eleven dark.
/// </summary>
public enum SenpaiTypes
{
	XSTUDENT = 1,
	WILDGIRL = 4,
	TSUNDERE = 5,
	CHUUBYOU = 7,
	MADMAN = 8,
	TEACHER = 9,
	PRINCESS = 15,
	YANDERE = 16,
	MENTOR = 19,
	JEALOUS = 20,
	IDOL = 22,
	LORE = 25,
	SECRET = 27,
	NEIGHBOR = 29,
	NPC = 31,

	MODEL = 0,
	BODYGUARD = 3,
	FAKE = 10,
	BOSS = 11,
	LIFE = 13,
	MYSTERY = 23,
	FAIRY = 32,
	WIFU = 33,

	FANGIRL = 2,
	BRAT = 6,
	VETERAN = 12,
	NVR = 14,
	TRANSFER = 17,
	TSK = 18,
	KUUDERE = 21,
	HISOU = 24,
	GODNESS = 26,
	YOUKAI = 28,
	HBETA = 30
}

/// <summary>
/// The first 28 characters by their type, as character indexes.
/// </summary>
public enum HEROINE_TYPE
{
	YANDERE,
	YOUNG,
	LAZY,
	ARTIST,
	MAGICAL_MATSURI,
	SCIENTIST,
	GAMERGIRL,
	GOURMET,
	DELINQUENT,
	BASKETBALL,
	DRAMA,
	HORNY_GOAT,
	CALLIGRAPHY,
	BUTLER,
	COUNCIL,
	CRAMMER,
	IDOL,
	ROCKER,
	SENSEI,
	CHILDHOOD,
	DOCSENSEI,
	PLAYBOY,
	CUPID,
	TEA,
	ARCHERY,
	NINJA,
	PARTTIME,
	SWIMMER
}

/// <summary>
/// MAX is the number of characters.
/// </summary>
public enum SenpaiID
{
	MAX = 34
}

namespace PRIRORA.Game
{
	/// <summary>
	/// Characters named by their role, as character indexes.
	/// </summary>
	public enum CharacterID
	{
		ClubOfDramaPresident = 10,
		DisciplineCommitteeHead = 28
	}
}
