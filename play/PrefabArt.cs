// The host's stand-in for the parts of the shipped prefabs that the code counts, or keeps hidden until
// it shows them, and for the art at the paths that the code loads without a type. They are given to the
// blank placeholder templates before the game instantiates them; everything else stays a blank placeholder.
using PRIRORA.Resource;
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
		_ServingRequests();
		_TanabataRoot();
		_ValentinesRoot();
		_GiftTrackerRoots();
		_WinterChristmasHUD();
		_WinterChristmasRoot();
		_ChristmasPrepRoot();
		_PumpkinGameRoot();
		_SalesRoot();
		_PrizesRoot();
		_PajamaGachaRoot();
		_AdRoot();
		_GenericRoot();
		_CGCollectionRoot();
		_PreHalloweenMenuRoot();
		_SportsDayRoot();
		_HalloweenRoot();
		_UntypedLoads();
		_EndGridRow();
	}

	/// <summary>
	/// The blank art that is no prefab at the paths the code loads without a type (Resources.Load(path)
	/// answers what lies at the path, else a prefab): SVG sources (ValentinesChocolate.cs:240-242,
	/// ValentinesTracker.cs:86-88, InteractionsScene.cs:933) and materials
	/// (GameScene.AreaButtonsAndEquipCoffee.cs:224-232).
	/// </summary>
	private static void _UntypedLoads()
	{
		foreach (string choco in new[] { "milk", "white", "dark" })
		{
			Resources.Load<SVGAsset>("Source/Valentines/ValentinesGame/choco_heart_" + choco);
			Resources.Load<SVGAsset>("Source/Valentines/ValentinesTracker/choco_mini_" + choco);
		}
		Resources.Load<SVGAsset>("Source/UI/General/btn_wooden_square_pressed");
		foreach (string material in new[] { "Snow", "RosePetal", "Petal" })
		{
			Resources.Load<Material>("Source/UI/General/" + material);
		}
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
	/// one); the star festival costume popup (:1134), the line of text (:3264), the love-mode
	/// explanation (:3245), the cake's buy popup with the gems and coins (:3939/3962), the cake (:3996/4115),
	/// the tutorial's end popup (:2558) and its OK (:2155/2204/3251, wired at :927) are hidden until the code shows them.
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
		_Hide(template, "MIDDLE_CENTER/Popup");
		_Hide(template, "MIDDLE_CENTER/Complete");
		_Hide(template, "MIDDLE_CENTER/cake");
		_Hide(template, "LOWER_LEFT/gem");
		_Hide(template, "LOWER_LEFT/coin");
		_Hide(template, "MIDDLE_CENTER/buttons/ok");
		_Hide(template, "MIDDLE_CENTER/buttons/ok_pressed");
	}

	/// <summary>
	/// The line of text (ConfessionScene.cs:1257) and the ring (:925/1031) are hidden until the code shows them; so are
	/// the confess and cancel buttons, the confess panel, the warning and the confession header, shown at 3/3 hearts
	/// (:846-875), as a confess tap confesses whenever they show (:1539-1566); the result set and its OK (:821/842),
	/// the popup (:997) and the replay, shown for the partner only (:272-275).
	/// </summary>
	private static void _ConfessionRoot()
	{
		Transform template = _Template("Prefabs/Confession Root");
		_Hide(template, "LOWER_CENTER/text_space");
		_Hide(template, "LOWER_RIGHT/ring");
		foreach (string part in new[] { "confess", "cancel", "ok", "replay" })
		{
			_Hide(template, "LOWER_CENTER/buttons/" + part);
		}
		_Hide(template, "UPPER_CENTER/text_space");
		_Hide(template, "UPPER_CENTER/confession");
		_Hide(template, "MIDDLE_CENTER/WarningSet");
		_Hide(template, "MIDDLE_CENTER/ResultSet");
		_Hide(template, "MIDDLE_CENTER/PopupSet");
	}

	/// <summary>
	/// Each spot holds its pillow and warning first, so a spawned senpai is child 2 (PillowFightScene.cs:409/1422),
	/// and the 12 thrown pillows are parked at y -900, where a free one is taken from (:1592). A tap is tested
	/// against the head bounds read once at set-up (:409-415, tested at :743/842), so each spot stands at its
	/// ending point (:153-170), where its senpai is hit, and every senpai's first outfit (:627; costume row 8c,
	/// GameDatabase.PlaceholderContent.cs:192) holds its head at the same place.
	/// </summary>
	private static void _PillowFightRoot()
	{
		Transform template = _Template("Prefabs/Pillow Fight Root");
		string[] spots = { "bed/0", "bed/1", "bed/2", "bed/3", "desk/4", "duck/5", "animals/6", "animals/7", "animals/8" };
		Vector3[] endings = { new Vector3(-250f, 260f, 0f), new Vector3(-115f, 260f, 0f), new Vector3(20f, 260f, 0f), new Vector3(-334f, 47f, 0f),
			new Vector3(33f, -85f, 0f), new Vector3(25f, 60f, 0f), new Vector3(-150f, -50f, 0f), new Vector3(20f, 200f, 0f), new Vector3(140f, -50f, 0f) };
		for (int i = 0; i < spots.Length; i++)
		{
			template.FindChild("classroom/cafe/" + spots[i] + "/pillow");
			template.FindChild("classroom/cafe/" + spots[i] + "/warning");
			template.FindChild("classroom/cafe/" + spots[i]).localPosition = endings[i];
		}
		for (int i = 0; i < 12; i++)
		{
			template.FindChild("MIDDLE_CENTER/itemRoot").GetChild(i).localPosition = new Vector3(0f, -900f, 0f);
		}
		for (int c = 0; c < DataManager.MAN_NUMBER; c++)
		{
			Transform head = _Template(CharacterResourceManager.s_prefabPathDictionary[GameDatabase.CostumeMasterList[c * 8].BodyPrefabID]).FindChild("torso/head");
			head.parent.localPosition = Vector3.zero;
			head.localPosition = Vector3.zero;
		}
	}

	/// <summary>The result panel is hidden until a round ends (FrappeMinigameScene.cs:664, TargetMinigameScene.cs:408).</summary>
	private static void _TicketRoots()
	{
		_Hide(_Template("Prefabs/Frappe Minigame Root"), "MIDDLE_CENTER/ticketRoot");
		_Hide(_Template("Prefabs/Stage Minigame Root"), "MIDDLE_CENTER/ticketRoot");
		_Hide(_Template("Prefabs/Target Minigame Root"), "MIDDLE_CENTER/ticketRoot");
	}

	/// <summary>
	/// The three customers' requests stand over the columns where a drink dropped counts for them: a drop counts
	/// between 43% and 65% of the height, the columns split at 34% and 66% of the width (FrappeMinigameScene.cs:1174-1200).
	/// </summary>
	private static void _ServingRequests()
	{
		foreach (string root in new[] { "Prefabs/Frappe Minigame Root", "Prefabs/Stage Minigame Root" })
		{
			_Template(root).FindChild("MIDDLE_CENTER/request_l").localPosition = new Vector3(-430f, 100f, 0f);
			_Template(root).FindChild("MIDDLE_CENTER/request_m").localPosition = new Vector3(0f, 100f, 0f);
			_Template(root).FindChild("MIDDLE_CENTER/request_r").localPosition = new Vector3(430f, 100f, 0f);
		}
	}

	/// <summary>Next waits hidden until the note is read (TanabataScene.cs:625/707), OK until the wish is hung (:881).</summary>
	private static void _TanabataRoot()
	{
		Transform template = _Template("Prefabs/Tanabata Root");
		_Hide(template, "MIDDLE_CENTER/buttons/next");
		_Hide(template, "MIDDLE_CENTER/buttons/ok");
	}

	/// <summary>
	/// The gift note is hidden until the hand-over (ValentinesChocolate.cs:865/1239), the photo with its OK until it is
	/// taken (:2078); the clear and finish buttons and the sticker board wait at scale 0 until decorating starts
	/// (:979-981); each bowl's mixture holds seven frames, one a stirring step (:1834/1864).
	/// </summary>
	private static void _ValentinesRoot()
	{
		Transform template = _Template("Prefabs/Feb Major/ValentinesRoot");
		_Hide(template, "MIDDLE_CENTER/specialText");
		_Hide(template, "MIDDLE_CENTER/delivery/small photo");
		foreach (string designPart in new[] { "UPPER_RIGHT/clearButton", "LOWER_RIGHT/finishButton", "LOWER_LEFT/designBoard" })
		{
			template.FindChild(designPart).localScale = Vector3.zero;
		}
		foreach (string choco in new string[] { "milk/", "white/", "dark/" })
		{
			template.FindChild("MIDDLE_CENTER/coreGame/bowl_outer/" + choco + "coreMixture").gameObject.AddComponent<SVGFrameAnimator>().frames = new SVGAsset[7];
			template.FindChild("MIDDLE_CENTER/coreGame/bowl_outer/" + choco + "coreMixtureSub").gameObject.AddComponent<SVGFrameAnimator>().frames = new SVGAsset[7];
		}
	}

	/// <summary>
	/// The popup with its buy button and the gem counter are hidden until a box is chosen (ValentinesTracker.cs:717-721,
	/// WhiteDayTracker.cs:580-583); the White Day prize until all 34 gifts are in (WhiteDayTracker.cs:120/356).
	/// </summary>
	private static void _GiftTrackerRoots()
	{
		foreach (string path in new[] { "Prefabs/Feb Major/ValentinesTracker", "Prefabs/March Major/WhiteDayTracker" })
		{
			Transform template = _Template(path);
			_Hide(template, "MIDDLE_CENTER/popup");
			_Hide(template, "LOWER_LEFT");
		}
		_Hide(_Template("Prefabs/March Major/WhiteDayTracker"), "UPPER_CENTER/barFrame/prize");
	}

	/// <summary>
	/// The gift is hidden until its cookies are given (WinterChristmasScene.cs:251/454; a touch while it shows opens
	/// it, :469), its open button until the meter is full (:721) and the prize result until it opens (:813), with its CG
	/// button until the last sweater (:848).
	/// </summary>
	private static void _WinterChristmasRoot()
	{
		Transform template = _Template("Prefabs/WinterChristmasRoot");
		_Hide(template, "MIDDLE_CENTER/giftToOpen");
		_Hide(template, "MIDDLE_CENTER/senpaiReceive/open button");
		_Hide(template, "MIDDLE_CENTER/showPrize");
		_Hide(template, "MIDDLE_CENTER/showPrize/cg button");
	}

	/// <summary>
	/// The 12 falling items are parked at y -900, where a free one is taken from (ChristmasPrepScene.cs:814; caught and
	/// missed ones are parked there, :513/689), and the stocking stands at its play spot, where a replay puts it (:1069).
	/// </summary>
	private static void _ChristmasPrepRoot()
	{
		Transform template = _Template("Prefabs/Christmas Prep Root");
		for (int i = 0; i < 12; i++)
		{
			template.FindChild("MIDDLE_CENTER/itemRoot").GetChild(i).localPosition = new Vector3(0f, -900f, 0f);
		}
		template.FindChild("MIDDLE_CENTER/stocking").localPosition = new Vector3(0f, -500f, 0f);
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

	/// <summary>
	/// The video offer's result popup is hidden until the video is back or missing (SalesScene.cs:135, shown at :907/923);
	/// the buy button is only labelled (:126), never wired or shown.
	/// </summary>
	private static void _SalesRoot()
	{
		Transform template = _Template("Prefabs/Sales Root");
		_Hide(template, "MIDDLE_CENTER/adPop");
		_Hide(template, "MIDDLE_CENTER/buy button");
	}

	/// <summary>The exchange popup is only labelled (PrizeScene.cs:169-213), never wired or shown.</summary>
	private static void _PrizesRoot()
	{
		_Hide(_Template("Prefabs/Prizes Root"), "MIDDLE_CENTER/prizespop");
	}

	/// <summary>The result's buttons and ribbon are hidden until a draw shows them (PajamaGachaScene.cs:435-436/649).</summary>
	private static void _PajamaGachaRoot()
	{
		Transform template = _Template("Prefabs/PajamaGachaRoot");
		_Hide(template, "MIDDLE_CENTER/resultPopup/hiddenLabels");
		_Hide(template, "MIDDLE_CENTER/resultPopup/ribbon");
	}

	/// <summary>The reward part is hidden until the video has been watched (AdPopUpScene.cs:239, shown at :355).</summary>
	private static void _AdRoot()
	{
		_Hide(_Template("Prefabs/AdRoot"), "MIDDLE_CENTER/Popup/frame/winPart");
	}

	/// <summary>The don't-show-again mark is off until a tap flips it (GenericScene.cs:1235/1282/1431).</summary>
	private static void _GenericRoot()
	{
		_Hide(_Template("Prefabs/Generic Root"), "MIDDLE_CENTER/checkBoxRoot/checkMark");
	}

	/// <summary>The unlock popup is hidden until a lock is tapped (CGScene.cs:461; a tap is ignored while it shows, :1167).</summary>
	private static void _CGCollectionRoot()
	{
		_Hide(_Template("Prefabs/CG Collection Root"), "MIDDLE_CENTER/buyPop");
	}

	/// <summary>The prize panel is hidden until a prize is won (PreHalloweenMenu.cs:476, shown at :1026).</summary>
	private static void _PreHalloweenMenuRoot()
	{
		_Hide(_Template("Prefabs/PreHalloweenMenuRoot"), "MIDDLE_CENTER/prize");
	}

	/// <summary>
	/// The old game buttons are wired (SportsDayScene.cs:975-982) and only ever hidden by the code (:3166/3265/3357);
	/// the three games with their own buttons and the instructions are hidden until a game starts (:3255-3256,
	/// :3348-3349, :3434-3435), the prize until it is won (:3750) and the photo's saved label until a save (:330).
	/// </summary>
	private static void _SportsDayRoot()
	{
		Transform template = _Template("Prefabs/Sports Day Root");
		_Hide(template, "MIDDLE_CENTER/buttons/tug");
		_Hide(template, "MIDDLE_CENTER/buttons/pyramid");
		_Hide(template, "MIDDLE_CENTER/buttons/running");
		_Hide(template, "TugOfWarGame");
		_Hide(template, "PyramidGame");
		_Hide(template, "RunningGame");
		_Hide(template, "instructions");
		_Hide(template, "prizeShow");
		_Hide(template, "Popup/MIDDLE_CENTER/saved");
	}

	/// <summary>
	/// The trick side's three ghosts, each a picture (HalloweenScene.cs:586 collects them, :1260-1277 fade 0-2). The stages
	/// after the first are hidden until the code shows them: the full-set notice (:1008/1026), the meter (:1038), the
	/// pumpkin with its gem button and the counters (:1377/1408/1412/1472; a touch while it shows without the button
	/// opens it, :794) and the result (:1567), whose gem and coin payouts for a costume had before show only when paid
	/// (:1940/1953) and its CG button only with the sixteenth costume (:1623/1662).
	/// </summary>
	private static void _HalloweenRoot()
	{
		Transform template = _Template("Prefabs/HalloweenRoot");
		Transform ghosts = template.FindChild("MIDDLE_CENTER/second/trickRoot/ghosts");
		for (int i = 0; i < 3; i++)
		{
			ghosts.GetChild(i).gameObject.AddComponent<SVGRenderer>();
		}
		foreach (string part in new[] { "noticePop", "second", "third/unlock button", "third", "fourth/gemSet", "fourth/coinSet", "fourth/cg button", "fourth" })
		{
			_Hide(template, "MIDDLE_CENTER/" + part);
		}
		_Hide(template, "LOWER_LEFT/gem");
		_Hide(template, "LOWER_LEFT/coin");
	}
}
