/// <summary>
/// Lists two product identifiers numbered from 0, so the trailing Size member equals their count,
/// 2.
/// </summary>
public enum ProductID
{
	FewGems,
	LotsOfGems,
	Size
}
