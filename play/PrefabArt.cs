// The host's stand-in for the parts of the shipped prefabs that the code counts, or keeps hidden until
// it shows them. They are given to the blank placeholder templates before the game instantiates them;
// everything else stays a blank placeholder.
using SVGImporter;
using UnityEngine;

public static class PrefabArt
{
	public static void Shape()
	{
		_InteractionRoot();
		_ConfessionRoot();
		_PillowFightRoot();
		_TicketRoots();
		_TanabataRoot();
		_ValentinesRoot();
		_WinterChristmasHUD();
		_PumpkinGameRoot();
		_EndGridRow();
	}

	/// <summary>
	/// The lookups above took slots of the stand-in's placeholder grid (20 columns, 60 apart: stubs/UnityEngine/Transform.cs);
	/// the rest of their row is taken too, so the game's own placeholders keep the columns they have without this art.
	/// </summary>
	private static void _EndGridRow()
	{
		Transform filler = _Template("PrefabArt grid row");
		for (int i = 0; filler.FindChild(i.ToString()).position.x < 570f; i++)
		{
		}
	}

	private static Transform _Template(string path)
	{
		return Resources.Load<GameObject>(path).transform;
	}

	private static void _Hide(Transform template, string path)
	{
		template.FindChild(path).gameObject.SetActive(false);
	}

	/// <summary>
	/// Twelve hearts and twelve rays, hidden (InteractionsScene.cs:869/1042 pick among 12 hearts and show
	/// one); the star festival costume popup (:1134), the line of text (:3264) and the love-mode
	/// explanation (:3245) are hidden until the code shows them.
	/// </summary>
	private static void _InteractionRoot()
	{
		Transform template = _Template("Prefabs/Interaction Root");
		for (int i = 0; i < 12; i++)
		{
			template.FindChild("MIDDLE_CENTER/hearts_root").GetChild(i).gameObject.SetActive(false);
			template.FindChild("MIDDLE_CENTER/heartray_root").GetChild(i).gameObject.SetActive(false);
		}
		_Hide(template, "MIDDLE_CENTER/costumePopUp");
		_Hide(template, "LOWER_CENTER/text_space");
		_Hide(template, "MIDDLE_CENTER/text_root/SuperLoveModeTMP");
	}

	/// <summary>The line of text (ConfessionScene.cs:1257) and the ring (:925/1031) are hidden until the code shows them.</summary>
	private static void _ConfessionRoot()
	{
		Transform template = _Template("Prefabs/Confession Root");
		_Hide(template, "LOWER_CENTER/text_space");
		_Hide(template, "LOWER_RIGHT/ring");
	}

	/// <summary>
	/// Each spot holds its pillow and warning first, so a spawned senpai is child 2 (PillowFightScene.cs:409/1422),
	/// and the 12 thrown pillows are parked at y -900, where a free one is taken from (:1592).
	/// </summary>
	private static void _PillowFightRoot()
	{
		Transform template = _Template("Prefabs/Pillow Fight Root");
		string[] spots = { "bed/0", "bed/1", "bed/2", "bed/3", "desk/4", "duck/5", "animals/6", "animals/7", "animals/8" };
		foreach (string spot in spots)
		{
			template.FindChild("classroom/cafe/" + spot + "/pillow");
			template.FindChild("classroom/cafe/" + spot + "/warning");
		}
		for (int i = 0; i < 12; i++)
		{
			template.FindChild("MIDDLE_CENTER/itemRoot").GetChild(i).localPosition = new Vector3(0f, -900f, 0f);
		}
	}

	/// <summary>The result panel is hidden until a round ends (FrappeMinigameScene.cs:664, TargetMinigameScene.cs:408).</summary>
	private static void _TicketRoots()
	{
		_Hide(_Template("Prefabs/Frappe Minigame Root"), "MIDDLE_CENTER/ticketRoot");
		_Hide(_Template("Prefabs/Stage Minigame Root"), "MIDDLE_CENTER/ticketRoot");
		_Hide(_Template("Prefabs/Target Minigame Root"), "MIDDLE_CENTER/ticketRoot");
	}

	/// <summary>Next waits hidden until the note is read (TanabataScene.cs:625/707), OK until the wish is hung (:881).</summary>
	private static void _TanabataRoot()
	{
		Transform template = _Template("Prefabs/Tanabata Root");
		_Hide(template, "MIDDLE_CENTER/buttons/next");
		_Hide(template, "MIDDLE_CENTER/buttons/ok");
	}

	/// <summary>
	/// The gift note is hidden until the hand-over (ValentinesChocolate.cs:865/1239); each bowl's mixture
	/// holds seven frames, one a stirring step (:1834/1864).
	/// </summary>
	private static void _ValentinesRoot()
	{
		Transform template = _Template("Prefabs/Feb Major/ValentinesRoot");
		_Hide(template, "MIDDLE_CENTER/specialText");
		foreach (string choco in new string[] { "milk/", "white/", "dark/" })
		{
			template.FindChild("MIDDLE_CENTER/coreGame/bowl_outer/" + choco + "coreMixture").gameObject.AddComponent<SVGFrameAnimator>().frames = new SVGAsset[7];
			template.FindChild("MIDDLE_CENTER/coreGame/bowl_outer/" + choco + "coreMixtureSub").gameObject.AddComponent<SVGFrameAnimator>().frames = new SVGAsset[7];
		}
	}

	/// <summary>
	/// The quick-unlock popup is hidden until its button opens it (WinterChristmasHUD.cs:357/688), and one star
	/// under baseStars (:72-75), whose fade starts the scene change (:727).
	/// </summary>
	private static void _WinterChristmasHUD()
	{
		Transform template = _Template("Prefabs/WinterChristmasHUD");
		_Hide(template, "MIDDLE_CENTER/popup");
		template.FindChild("baseStars/star").gameObject.AddComponent<SpriteRenderer>();
	}

	/// <summary>
	/// The prize panel is hidden until the prize is claimed (PreHalloweenMinigameScene.cs:449/1609), and the
	/// four border markers stand round the table, where a filling can be dropped (:874).
	/// </summary>
	private static void _PumpkinGameRoot()
	{
		Transform template = _Template("Prefabs/PumpkinGameRoot");
		_Hide(template, "MIDDLE_CENTER/results/prize");
		Transform table = template.FindChild("LOWER_CENTER/table");
		table.FindChild("borderLeft").localPosition = new Vector3(-300f, 0f, 0f);
		table.FindChild("borderRight").localPosition = new Vector3(300f, 0f, 0f);
		table.FindChild("borderTop").localPosition = new Vector3(0f, 150f, 0f);
		table.FindChild("borderBot").localPosition = new Vector3(0f, -150f, 0f);
	}
}
