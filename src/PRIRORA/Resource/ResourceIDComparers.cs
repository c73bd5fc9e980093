using System.Collections.Generic;

/// <summary>
/// No material is named yet; the id type exists for the material tables of the resource managers.
/// </summary>
public enum MaterialID
{
	Size
}

namespace PRIRORA.Resource
{
	// Equality comparers for the id enums, so the path tables compare ids as ints.

	public class PrefabIDComparer : IEqualityComparer<PrefabID>
	{
		public bool Equals(PrefabID x, PrefabID y) { return x == y; }
		public int GetHashCode(PrefabID id) { return (int)id; }
	}

	public class SpriteIDComparer : IEqualityComparer<SpriteID>
	{
		public bool Equals(SpriteID x, SpriteID y) { return x == y; }
		public int GetHashCode(SpriteID id) { return (int)id; }
	}

	public class SpritesheetIDComparer : IEqualityComparer<SpritesheetID>
	{
		public bool Equals(SpritesheetID x, SpritesheetID y) { return x == y; }
		public int GetHashCode(SpritesheetID id) { return (int)id; }
	}

	public class MaterialIDComparer : IEqualityComparer<MaterialID>
	{
		public bool Equals(MaterialID x, MaterialID y) { return x == y; }
		public int GetHashCode(MaterialID id) { return (int)id; }
	}

	public class SVGAssetIDComparer : IEqualityComparer<SVGAssetID>
	{
		public bool Equals(SVGAssetID x, SVGAssetID y) { return x == y; }
		public int GetHashCode(SVGAssetID id) { return (int)id; }
	}
}
