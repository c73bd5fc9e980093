using UnityEngine;

namespace PRIRORA.SocialPlatforms
{
	/// <summary>
	/// Holder for the social platform services. It has no calls of its own; it reports ready once
	/// created.
	/// </summary>
	public class SocialPlatformsManager : Manager
	{
		public static SocialPlatformsManager Instance {set; get;}

		protected override void _Initialize(params object[] param)
		{
			Instance = this;
		}

		protected override bool _HasInitialized()
		{
			return Instance != null;
		}

		protected override void _Dispose()
		{
			if (Instance == this) Instance = null;
		}
	}
}
