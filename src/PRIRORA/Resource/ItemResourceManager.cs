/*
 * Supplies item resources to the ResourceManager base class through its protected Get*Dictionary
 * overrides. The class holds static tables that map item IDs to asset path strings. It also holds
 * per-instance dictionaries keyed by the same ID types, which start empty and are meant to hold
 * loaded objects. Apart from those tables, it only sets which ID bounds it covers and which
 * resource pack it reports. Only the sprite and SVG path tables have entries; the prefab,
 * spritesheet and material path tables are empty. _Destroy clears and drops the prefab, sprite and
 * spritesheet caches.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIRORA.Resource
{
    /// <summary>
    /// Every instance shares the same static path tables, so an ID always resolves to the same path
    /// string. Each instance gets its own cache dictionaries from the constructor, so two managers
    /// do not share caches.
    /// </summary>
    public class ItemResourceManager : ResourceManager
    {
        /// <summary>
        /// Empty, so GetPrefabPathDictionary hands out a table with no PrefabID entries. Any prefab
        /// paths added here must use unique keys, as in the sprite table below.
        /// </summary>
        private static readonly Dictionary<PrefabID, string> s_prefabPathDictionary = new Dictionary<PrefabID, string>();
        /// <summary>
        /// Per-instance prefab cache, created empty in the constructor. _Destroy clears it and sets
        /// it to null, after which GetPrefabDictionary returns null.
        /// </summary>
        private Dictionary<PrefabID, GameObject> m_prefabDictionary;

		/// <summary>
		/// Each SpriteID may appear only once. A duplicate key in this collection initializer
		/// throws ArgumentException while the static field is initialized, and that surfaces as a
		/// TypeInitializationException the first time the class is touched. Values are path strings
		/// with no file extension, grouped by subfolder, and spaces and mixed case are kept as
		/// written. Nothing here checks that an asset exists at a path, so a misspelled path only
		/// shows up where the string is used. The readonly modifier stops reassignment of the
		/// field, not changes to the dictionary's contents.
		/// </summary>
		private static readonly Dictionary<SpriteID, string> s_spritePathDictionary = new Dictionary<SpriteID, string>() {
			{ SpriteID.Stuffed_Bear, "Source/PNG/Items/stuffed_bear" },
			{ SpriteID.Reclining_Chair, "Source/PNG/Items/armchair_reclining" },
			{ SpriteID.Guitar, "Source/PNG/Items/guitar" },
			{ SpriteID.Grand_Piano, "Source/PNG/Items/piano" },
			{ SpriteID.PC_Station, "Source/PNG/Items/pc-station-back" },
			{ SpriteID.Fancy_Tea_Set, "Source/PNG/Items/teaset_fancy" },
			{ SpriteID.Cute_Tea_Set, "Source/PNG/Items/teaset_cute" },
			{ SpriteID.Traditional_Tea_Set, "Source/PNG/Items/teaset_traditional" },
			{ SpriteID.White_Tea_Set, "Source/PNG/Items/teaset_white" },
			{ SpriteID.Large_Bookshelf, "Source/PNG/Items/bookshelf_large" },
			{ SpriteID.Small_Bookshelf, "Source/PNG/Items/bookshelf_small" },
			{ SpriteID.Soft_Armchair, "Source/PNG/Items/armchair_soft" },
			{ SpriteID.Leather_Armchair, "Source/PNG/Items/armchair_leather-03" },
			{ SpriteID.Frilly_Armchair, "Source/PNG/Items/armchair_frilly" },
			{ SpriteID.L_Sofa_Set, "Source/PNG/Items/sofa_L_Shaped" },
			{ SpriteID.Pink_Sofa, "Source/PNG/Items/sofa_pink" },
			{ SpriteID.Brown_Sofa, "Source/PNG/Items/sofa_brown" },
			{ SpriteID.Flower_Painting, "Source/PNG/Items/painting_flowers" },
			{ SpriteID.Kanji_Painting, "Source/PNG/Items/painting_kanji" },
			{ SpriteID.Painting_of_a_Lady, "Source/PNG/Items/painting_lady" },
			{ SpriteID.Chocolate_Cookies, "Source/PNG/Items/chocochipcookies_plate" },
			{ SpriteID.Buttermilk_Cookies, "Source/PNG/Items/buttermilkcookies_plate" },
			{ SpriteID.Vanilla_Cupcakes, "Source/PNG/Items/cupcake_vanilla_plate" },
			{ SpriteID.Chocolate_Cupcakes, "Source/PNG/Items/cupcake_chocolate_plate" },
			{ SpriteID.Strawberry_Shortcake, "Source/PNG/Items/strawberry_shortcake_plate" },
			{ SpriteID.Flower_Vase, "Source/PNG/Items/vase_flowers" },
			{ SpriteID.Rose_Vase, "Source/PNG/Items/vase_rose_2" },
			{ SpriteID.Bonsai_Plant, "Source/PNG/Items/bonsai_pot" },
			{ SpriteID.Small_Orange_Tree, "Source/PNG/Items/orange_tree" },
			{ SpriteID.Taiko_Drum, "Source/PNG/Items/taiko_drum" },
			{ SpriteID.Pet_Cat, "Source/PNG/Items/pet_cat" },
			{ SpriteID.Pet_Dog, "Source/PNG/Items/pet_dog" },
			{ SpriteID.Pink_Frilly_Table_Cloth, "Source/PNG/Items/table_cloth_pink" },
			{ SpriteID.Plain_Blue_Table_Cloth, "Source/PNG/Items/table_cloth_blue" },
			{ SpriteID.Plain_White_Table_Cloth, "Source/PNG/Items/table_cloth_white" },
			{ SpriteID.Chess_Set, "Source/PNG/Items/chess_set" },
			{ SpriteID.Ice_Cream_Machine, "Source/PNG/Items/ice_cream_machine" },
			{ SpriteID.Jukebox, "Source/PNG/Items/jukebox" },
			{ SpriteID.Gumball_Machine, "Source/PNG/Items/gumball_machine" },
			{ SpriteID.Brown_Pillow, "Source/PNG/Items/pillow_brown" },
			{ SpriteID.Yellow_Pillow, "Source/PNG/Items/pillow_yellow" },
			{ SpriteID.Fluffy_Pink_Pillow, "Source/PNG/Items/pillow_fluffy_pink" },
			{ SpriteID.Mirror, "Source/PNG/Items/mirror" },
			{ SpriteID.Basketball, "Source/PNG/Items/basketball" },
			{ SpriteID.Pumpkin_Soup, "Source/PNG/Items/soup_pumpkin" },
			{ SpriteID.Miso_Soup, "Source/PNG/Items/soup_miso" },
			{ SpriteID.Chocolate_Cake, "Source/PNG/Items/chocolate_cake" },
			{ SpriteID.Heart_Balloons, "Source/PNG/Items/heart_balloons" },
			{ SpriteID.Heart_Couch_L, "Source/PNG/Items/heart_couch_L" },
			{ SpriteID.Heart_Shaped_Cookies, "Source/PNG/Items/heart-shaped_cookies" },
			{ SpriteID.Heart_Chocolates, "Source/PNG/Items/heart_chocolates" },
			{ SpriteID.Teaset_Afternoon, "Source/PNG/Items/afternoon_teaset" },
			{ SpriteID.White_Day_Chairs, "Source/PNG/Items/white_day_armchairs" },
			{ SpriteID.AlpaccaToy, "Source/PNG/Items/Alpaca-Stufftoy" },
			{ SpriteID.FondueSet, "Source/PNG/Items/FONDUE-03" },
			{ SpriteID.VaseOfRoses, "Source/PNG/Items/vase_of_roses" },
			{ SpriteID.Monkey, "Source/PNG/Items/banana-monkeystufftoy" },
			{ SpriteID.BananaSplit, "Source/PNG/Items/banana-split" },
			{ SpriteID.BananaSofa, "Source/PNG/Items/banana-sofa" },
			{ SpriteID.EggChair, "Source/PNG/Items/egg_chair" },
			{ SpriteID.BigChickChair, "Source/PNG/Items/big_chick_chair" },
			{ SpriteID.ChocoBunny, "Source/PNG/Items/choco_bunny_grass" },
			{ SpriteID.EggBasket, "Source/PNG/Items/egg_basket" },
			{ SpriteID.Dango, "Source/PNG/Items/dango" },
			{ SpriteID.SakuraMochi, "Source/PNG/Items/mochi" },
			{ SpriteID.LuxuryBento, "Source/PNG/Items/luxury-bento" },
			{ SpriteID.TeaCeremony, "Source/PNG/Items/tea-ceremony-set" },
			{ SpriteID.Bush, "Source/PNG/Items/bush" },
			{ SpriteID.StrawberryParfait, "Source/PNG/Items/strawberry-parfait" },
			{ SpriteID.MatWithFood, "Source/PNG/Items/big-mat" },

			{ SpriteID.Beachball, "Source/PNG/Items/Summer/Beach Volleyball" },
			{ SpriteID.ParasolMat, "Source/PNG/Items/Summer/Beach Parasol with Mat Picnic" },
			{ SpriteID.Sandcastle, "Source/PNG/Items/Summer/Sandcastle" },
			{ SpriteID.Minipool, "Source/PNG/Items/Summer/Inflatable mini pool" },
			{ SpriteID.Recliner, "Source/PNG/Items/Summer/Beach Recliner Chair" },
			{ SpriteID.Watermelon, "Source/PNG/Items/Summer/Watermelon" },
			{ SpriteID.InflatbleOrca, "Source/PNG/Items/Summer/Inflatable Orca" },
			{ SpriteID.Cooler, "Source/PNG/Items/Summer/Ice box with drinks" },

			//Tanabata Items
			{ SpriteID.GoldfishScooper, "Source/PNG/Items/Tanabata/GoldfishScooperBooth" },
			{ SpriteID.YakitoriStand, "Source/PNG/Items/Tanabata/YakitoriStall" },

			//School Play
			{ SpriteID.MaidCafeSet, "Source/PNG/Items/School Play/Maid_Cafe_set_complete" },
			{ SpriteID.DirectorsChair, "Source/PNG/Items/School Play/Director_chair" },
			{ SpriteID.VillainChair, "Source/PNG/Items/School Play/Villain_chair" },

			// Sport Fest Items
			{ SpriteID.FirstAidStation, "Source/PNG/Items/SportsFest/first_aid_station" },
			{ SpriteID.StretchingMat, "Source/PNG/Items/SportsFest/stretching-mat" },
			{ SpriteID.RacePracticeArea, "Source/PNG/Items/SportsFest/Race-Practice-Area-Back" },

			//Halloween Items
			{ SpriteID.BloodJuicePitcher, "Source/PNG/Items/Halloween/blood_juice_pitcher" },
			{ SpriteID.SpookyTree, "Source/PNG/Items/Halloween/halloween_tree" },
			{ SpriteID.SkeletonModel, "Source/PNG/Items/Halloween/skeleton" },
			{ SpriteID.GiantStuffedSpider, "Source/PNG/Items/Halloween/Halloween_spider" },
			{ SpriteID.BlackCat, "Source/PNG/Items/Halloween/black_cat" },
			{ SpriteID.Cauldron, "Source/PNG/Items/Halloween/halloween_cauldron" },
			{ SpriteID.JackoLantern, "Source/PNG/Items/Halloween/jack_o_lantern" },
			{ SpriteID.Broomstick, "Source/PNG/Items/Halloween/halloween_witchbroom" },
			{ SpriteID.PumpkinSpecialSet, "Source/PNG/Items/Halloween/pumpkin_special" },
			{ SpriteID.GothicTableSet, "Source/PNG/Items/Halloween/Gothic Table Set/gothic_set" },
			{ SpriteID.OperatingTable, "Source/PNG/Items/Halloween/halloween_operatingtable" },
			{ SpriteID.DarkCarriage, "Source/PNG/Items/Halloween/carriage" },

			//Onsen Items
			{ SpriteID.RubberDuck, "Source/PNG/Items/Nov Major/Onsen PNG/Rubber Duck" },
			{ SpriteID.SmallWoodBucket, "Source/PNG/Items/Nov Major/Onsen PNG/Small Bucket" },
			{ SpriteID.SmallRock, "Source/PNG/Items/Nov Major/Onsen PNG/Small Rocks" },
			{ SpriteID.JuiceCan, "Source/PNG/Items/Nov Major/Onsen PNG/Juice" },
			{ SpriteID.OnsenTeaSet, "Source/PNG/Items/Nov Major/Onsen PNG/Japanese Tea Set" },
			{ SpriteID.ShampooSet, "Source/PNG/Items/Nov Major/Onsen PNG/Shampoo Set" },
			{ SpriteID.StoneFrog, "Source/PNG/Items/Nov Major/Onsen PNG/Stone Frog" },
			{ SpriteID.LilyPad, "Source/PNG/Items/Nov Major/Onsen PNG/Lilypad" },
			{ SpriteID.FruitMilk, "Source/PNG/Items/Nov Major/Onsen PNG/Fruit Milk" },
			{ SpriteID.LargeWoodBucket, "Source/PNG/Items/Nov Major/Onsen PNG/Large Bucket" },
			{ SpriteID.LargeRockFormation, "Source/PNG/Items/Nov Major/Onsen PNG/Large Rock Formation" },
			{ SpriteID.PlasticStoolSet, "Source/PNG/Items/Nov Major/Onsen PNG/Plastic Stool Set" },

            // Christmas Items
            { SpriteID.ChristmasTree, "Source/PNG/Items/PreChristmas/christmas_tree" },
            { SpriteID.CandyCane, "Source/PNG/Items/WinterChristmas/candy_cane" },
            { SpriteID.SnowGlobe, "Source/PNG/Items/WinterChristmas/snowglobe" },
            { SpriteID.ChristmasStockings, "Source/PNG/Items/WinterChristmas/sock" },
            { SpriteID.ChristmasGift, "Source/PNG/Items/WinterChristmas/christmas_opengiftbox" },
            { SpriteID.Reindeer, "Source/PNG/Items/WinterChristmas/christmas_reindeer" },
            { SpriteID.SantasWorkshop, "Source/PNG/Items/WinterChristmas/santa_workshop" },
            { SpriteID.Snowman, "Source/PNG/Items/WinterChristmas/snowman" },
            { SpriteID.GingerbreadHouse, "Source/PNG/Items/WinterChristmas/gingerbread_house" },
            { SpriteID.Sled, "Source/PNG/Items/WinterChristmas/sled" },
            { SpriteID.SantasChair, "Source/PNG/Items/WinterChristmas/christmas_santachair" },
            { SpriteID.MistleToe, "Source/PNG/Items/WinterChristmas/christmas_mistletoe" },

			// New Year Items
			{ SpriteID.KadomatsuBamboo, "Source/PNG/Items/NewYear/kadomatsu" },
			{ SpriteID.KagamiMochi, "Source/PNG/Items/NewYear/newyear_kagami_mochi" },
			{ SpriteID.ManekiNeko, "Source/PNG/Items/NewYear/maneki_neko" },
			{ SpriteID.FoldingFan, "Source/PNG/Items/NewYear/folding_fan" },
			{ SpriteID.DarumaDoll, "Source/PNG/Items/NewYear/daruma_doll" },
			{ SpriteID.Otoso, "Source/PNG/Items/NewYear/otoso" },
			{ SpriteID.Top, "Source/PNG/Items/NewYear/top" },
			{ SpriteID.Kite, "Source/PNG/Items/NewYear/kite" },
			{ SpriteID.SuperNewYearBentoBox, "Source/PNG/Items/NewYear/super_newyear_bento" },
			{ SpriteID.NewYearBell, "Source/PNG/Items/NewYear/new_years_bell" },
			{ SpriteID.Kotatsu, "Source/PNG/Items/NewYear/kotatsu" },

			// January Items
			{ SpriteID.Bed, "Source/PNG/Items/Jan Major/bed" },
			{ SpriteID.PillowFort, "Source/PNG/Items/Jan Major/blanket_fort" },
			{ SpriteID.FluffyPillows, "Source/PNG/Items/Jan Major/pillowfight" },
			{ SpriteID.Chips, "Source/PNG/Items/Jan Major/chips" },
			{ SpriteID.Softdrinks, "Source/PNG/Items/Jan Major/softdrink" },
			{ SpriteID.Boombox, "Source/PNG/Items/Jan Major/radio" },
			{ SpriteID.BoardGames, "Source/PNG/Items/Jan Major/boardgame" },
			{ SpriteID.BodyPillow, "Source/PNG/Items/Jan Major/dakimakura" },
			{ SpriteID.Blanket, "Source/PNG/Items/Jan Major/blanket" },
			{ SpriteID.BeanBag, "Source/PNG/Items/Jan Major/beanbag" },
			{ SpriteID.SleepingBag, "Source/PNG/Items/Jan Major/sleepingbag" },
			{ SpriteID.SpaSet, "Source/PNG/Items/Jan Major/spa_pack" },

			// February Items
			{ SpriteID.Gondola, "Source/PNG/Items/Feb Major/items_gondola" },
			{ SpriteID.FlowerSwingSet, "Source/PNG/Items/Feb Major/items_floweryswing" },
			{ SpriteID.SpaghettiMealSet, "Source/PNG/Items/Feb Major/venice_spaghetti_set" },
			{ SpriteID.Vespa, "Source/PNG/Items/Feb Major/items_vespa" },
			{ SpriteID.FlowerCart, "Source/PNG/Items/Feb Major/items_miniflowershop" },
			{ SpriteID.Macarons, "Source/PNG/Items/Feb Major/items_macarons" },
			{ SpriteID.ValentinesCoffeeSet, "Source/PNG/Items/Feb Major/items_valentinescoffeeset" },
			{ SpriteID.Millefuelle, "Source/PNG/Items/Feb Major/items_milfuelle" },
			{ SpriteID.HeartCandles, "Source/PNG/Items/Feb Major/items_heart_candles" },
			{ SpriteID.WishingFountain, "Source/PNG/Items/Feb Major/items_wishingfountain" },
			{ SpriteID.HeartofRoses, "Source/PNG/Items/Feb Major/items_roseheart" },
			{ SpriteID.SmallRobot, "Source/PNG/Items/Feb Major/items_robot" },

			//White Day Items
			{ SpriteID.StoneBench, "Source/PNG/Items/March Major/whiteday_stonebench" },
			{ SpriteID.FlowerGardenBox, "Source/PNG/Items/March Major/whiteday_flowergarden" },
			{ SpriteID.Gazebo, "Source/PNG/Items/March Major/whiteday_gazeebo" },
			{ SpriteID.Corgi, "Source/PNG/Items/March Major/whiteday_corgi" },
			{ SpriteID.Watermill, "Source/PNG/Items/March Major/whiteday_watermill" },
			{ SpriteID.Tulip, "Source/PNG/Items/March Major/whiteday_tulips" },
			{ SpriteID.Gnome, "Source/PNG/Items/March Major/whiteday_gnome" },
			{ SpriteID.Flamingo, "Source/PNG/Items/March Major/whiteday_flamingo" },
			{ SpriteID.GardeningTools, "Source/PNG/Items/March Major/whiteday_farmingtoolbucket" },
			{ SpriteID.Topiary, "Source/PNG/Items/March Major/whiteday_topiary" },
			{ SpriteID.Succulent, "Source/PNG/Items/March Major/whiteday_succulent" },
			{ SpriteID.Wheelbarrow, "Source/PNG/Items/March Major/whiteday_wheelbarrow" },

			{ SpriteID.Basic_Beans, "Source/PNG/Kinds of Coffee/basic_beans_pack" },
			{ SpriteID.Premium_Beans, "Source/PNG/Kinds of Coffee/premium_beans_pack" },
			{ SpriteID.Gourmet_Beans, "Source/PNG/Kinds of Coffee/gourmet_beans_pack" },
			{ SpriteID.Golden_Beans, "Source/PNG/Kinds of Coffee/golden_beans_pack" },
			{ SpriteID.Magic_Beans, "Source/PNG/Kinds of Coffee/magic_beans_pack" },
			{ SpriteID.Mega_Gourmet_Beans, "Source/PNG/Kinds of Coffee/megagourmet_beans_pack" },
			{ SpriteID.Mega_Magic_Beans, "Source/PNG/Kinds of Coffee/megamagic_beans_pack" },

			{ SpriteID.Basic_Huffer_FULL, "Source/PNG/Kinds of Coffee/_coffee states/basic_full" },
			{ SpriteID.Premium_Huffer_FULL, "Source/PNG/Kinds of Coffee/_coffee states/premium_full" },
			{ SpriteID.Gourmet_Huffer_FULL, "Source/PNG/Kinds of Coffee/_coffee states/gourmet_full" },
			{ SpriteID.Golden_Huffer_FULL, "Source/PNG/Kinds of Coffee/_coffee states/golden_full" },
			{ SpriteID.Magic_Huffer_FULL, "Source/PNG/Kinds of Coffee/_coffee states/magic_full" },
			{ SpriteID.Basic_Huffer_HALF, "Source/PNG/Kinds of Coffee/_coffee states/basic_half" },
			{ SpriteID.Premium_Huffer_HALF, "Source/PNG/Kinds of Coffee/_coffee states/premium_half" },
			{ SpriteID.Gourmet_Huffer_HALF, "Source/PNG/Kinds of Coffee/_coffee states/gourmet_half" },
			{ SpriteID.Golden_Huffer_HALF, "Source/PNG/Kinds of Coffee/_coffee states/golden_half" },
			{ SpriteID.Magic_Huffer_HALF, "Source/PNG/Kinds of Coffee/_coffee states/magic_half" },
			{ SpriteID.Basic_Huffer_NONE, "Source/PNG/Kinds of Coffee/_coffee states/basic_empty" },
			{ SpriteID.Premium_Huffer_NONE, "Source/PNG/Kinds of Coffee/_coffee states/premium_empty" },
			{ SpriteID.Gourmet_Huffer_NONE, "Source/PNG/Kinds of Coffee/_coffee states/gourmet_empty" },
			{ SpriteID.Golden_Huffer_NONE, "Source/PNG/Kinds of Coffee/_coffee states/golden_empty" },
			{ SpriteID.Magic_Huffer_NONE, "Source/PNG/Kinds of Coffee/_coffee states/magic_empty" }
		};
        /// <summary>
        /// Sprite cache keyed by SpriteID, created empty by the constructor. GetSpriteDictionary
        /// returns this same object, so when _Destroy calls Clear, any caller still holding that
        /// reference sees it emptied too, not just this field.
        /// </summary>
        private Dictionary<SpriteID, Sprite> m_spriteDictionary;

        /// <summary>
        /// Empty, so no SpritesheetID has a path here. The constructor also sets no spritesheet ID
        /// bounds, unlike prefabs, sprites and SVG assets.
        /// </summary>
        private static readonly Dictionary<SpritesheetID, string> s_spritesheetPathDictionary = new Dictionary<SpritesheetID, string>();
        /// <summary>
        /// Maps each SpritesheetID to an array of sprites rather than a single Sprite. It is
        /// created in the constructor and cleared and nulled by _Destroy.
        /// </summary>
        private Dictionary<SpritesheetID, Sprite[]> m_spritesheetDictionary;

        /// <summary>
        /// Empty, so GetMaterialPathDictionary hands out a table with no MaterialID entries.
        /// </summary>
        private static readonly Dictionary<MaterialID, string> s_materialPathDictionary = new Dictionary<MaterialID, string>();
        private Dictionary<MaterialID, Material> m_materialDictionary;

		/// <summary>
		/// SVG counterpart of the coffee entries in the sprite table. It has 7 bean packs plus
		/// FULL, HALF and NONE states for the same seven kinds, 28 keys in all. The five Basic to
		/// Magic kinds also have huffer-state PNG paths in the sprite table. The two Mega kinds
		/// have huffer-state paths only in this table, while their bean packs appear in both. These
		/// paths sit under Source/Coffee, a different folder from the PNG versions. The same
		/// unique-key rule as the sprite table applies.
		/// </summary>
		private static readonly Dictionary<SVGAssetID, string> s_svgAssetPathDictionary = new Dictionary<SVGAssetID, string>()
		{
			{ SVGAssetID.Basic_Beans, "Source/Coffee/basic_beans_pack" },
			{ SVGAssetID.Premium_Beans, "Source/Coffee/premium_beans_pack" },
			{ SVGAssetID.Gourmet_Beans, "Source/Coffee/gourmet_beans_pack" },
			{ SVGAssetID.Golden_Beans, "Source/Coffee/golden_beans_pack" },
			{ SVGAssetID.Magic_Beans, "Source/Coffee/magic_beans_pack" },
			{ SVGAssetID.Mega_Gourmet_Beans, "Source/Coffee/megagourmet_beans_pack" },
			{ SVGAssetID.Mega_Magic_Beans, "Source/Coffee/megamagic_pack" },
			{ SVGAssetID.Basic_Huffer_FULL, "Source/Coffee/_edited coffee/basic_full" },
			{ SVGAssetID.Premium_Huffer_FULL, "Source/Coffee/_edited coffee/premium_full" },
			{ SVGAssetID.Gourmet_Huffer_FULL, "Source/Coffee/_edited coffee/gourmet_full" },
			{ SVGAssetID.Golden_Huffer_FULL, "Source/Coffee/_edited coffee/golden_full" },
			{ SVGAssetID.Magic_Huffer_FULL, "Source/Coffee/_edited coffee/magic_full" },
			{ SVGAssetID.Mega_Gourmet_Huffer_FULL, "Source/Coffee/_edited coffee/megagourmet_beans_huffer_full" },
			{ SVGAssetID.Mega_Magic_Huffer_FULL, "Source/Coffee/_edited coffee/megamagic_beans_huffer_filled" },
			{ SVGAssetID.Basic_Huffer_HALF, "Source/Coffee/_edited coffee/basic_half" },
			{ SVGAssetID.Premium_Huffer_HALF, "Source/Coffee/_edited coffee/premium_half" },
			{ SVGAssetID.Gourmet_Huffer_HALF, "Source/Coffee/_edited coffee/gourmet_half" },
			{ SVGAssetID.Golden_Huffer_HALF, "Source/Coffee/_edited coffee/golden_half" },
			{ SVGAssetID.Magic_Huffer_HALF, "Source/Coffee/_edited coffee/magic_half" },
			{ SVGAssetID.Mega_Gourmet_Huffer_HALF, "Source/Coffee/_edited coffee/megagourmet_beans_huffer_half" },
			{ SVGAssetID.Mega_Magic_Huffer_HALF, "Source/Coffee/_edited coffee/megamagic_beans_huffer_half" },
			{ SVGAssetID.Basic_Huffer_NONE, "Source/Coffee/_edited coffee/basic_empty" },
			{ SVGAssetID.Premium_Huffer_NONE, "Source/Coffee/_edited coffee/premium_empty" },
			{ SVGAssetID.Gourmet_Huffer_NONE, "Source/Coffee/_edited coffee/gourmet_empty" },
			{ SVGAssetID.Golden_Huffer_NONE, "Source/Coffee/_edited coffee/golden_empty" },
			{ SVGAssetID.Magic_Huffer_NONE, "Source/Coffee/_edited coffee/magic_empty" },
			{ SVGAssetID.Mega_Gourmet_Huffer_NONE, "Source/Coffee/_edited coffee/megagourmet_beans_huffer_empty" },
			{ SVGAssetID.Mega_Magic_Huffer_NONE, "Source/Coffee/_edited coffee/megamagic_beans_huffer_empty" }
		};
        /// <summary>
        /// Per-instance cache of SVGImporter assets keyed by SVGAssetID, created empty in the
        /// constructor. GetSVGAssetDictionary returns this same object rather than a copy.
        /// </summary>
        private Dictionary<SVGAssetID, SVGImporter.SVGAsset> m_svgAssetDictionary;

        /// <summary>
        /// Sets the ID bounds held by the base class first, then creates the cache dictionaries.
        /// Neither step reads the other, so the order between them does not matter. After
        /// construction only the static path tables hold entries, and every cache created here is
        /// empty.
        /// </summary>
        public ItemResourceManager()
        {
            // Each start/end pair takes the ITEM_START and ITEM_END members of its own enum. So
            // the prefab, sprite and SVG bounds come from three separate ID types, and no bounds
            // are set for spritesheets or materials.
            m_startPrefabID = PrefabID.ITEM_START;
            m_endPrefabID = PrefabID.ITEM_END;
            m_startSpriteID = SpriteID.ITEM_START;
            m_endSpriteID = SpriteID.ITEM_END;
            m_startSVGAssetID = SVGAssetID.ITEM_START;
            m_endSVGAssetID = SVGAssetID.ITEM_END;

            // Fresh dictionaries for each instance keep this manager's cached objects apart from
            // those of other ItemResourceManager instances.
            m_prefabDictionary = new Dictionary<PrefabID, GameObject>();
            m_spriteDictionary = new Dictionary<SpriteID, Sprite>();
            m_spritesheetDictionary = new Dictionary<SpritesheetID, Sprite[]>();
            m_svgAssetDictionary = new Dictionary<SVGAssetID, SVGImporter.SVGAsset>();
        }

        /// <summary>
        /// Always reports ResourcePack.Item. It reads no instance state, so the result is the same
        /// before and after _Destroy.
        /// </summary>
        public override ResourcePack GetResourcePack()
        {
            return ResourcePack.Item;
        }

        /// <summary>
        /// Returns the shared static table itself, not a copy. A caller that adds or removes
        /// entries changes the table for every instance.
        /// </summary>
        protected override Dictionary<PrefabID, string> GetPrefabPathDictionary()
        {
            return s_prefabPathDictionary;
        }

        /// <summary>
        /// Returns the live per-instance cache. After _Destroy this field is null, so the call
        /// returns null from then on.
        /// </summary>
        protected override Dictionary<PrefabID, GameObject> GetPrefabDictionary()
        {
            return m_prefabDictionary;
        }

        /// <summary>
        /// Like the prefab getter, this returns the static sprite table by reference, with the
        /// entries listed above.
        /// </summary>
        protected override Dictionary<SpriteID, string> GetSpritePathDictionary()
        {
            return s_spritePathDictionary;
        }

        /// <summary>
        /// Returns the same dictionary object each time until _Destroy sets the field to null.
        /// </summary>
        protected override Dictionary<SpriteID, Sprite> GetSpriteDictionary()
        {
            return m_spriteDictionary;
        }

        /// <summary>
        /// Returns the empty static spritesheet table by reference.
        /// </summary>
        protected override Dictionary<SpritesheetID, string> GetSpritesheetPathDictionary()
        {
            return s_spritesheetPathDictionary;
        }

        /// <summary>
        /// Returns the live spritesheet cache, or null once _Destroy has run.
        /// </summary>
        protected override Dictionary<SpritesheetID, Sprite[]> GetSpritesheetDictionary()
        {
            return m_spritesheetDictionary;
        }

        /// <summary>
        /// Returns the empty static material table by reference.
        /// </summary>
        protected override Dictionary<MaterialID, string> GetMaterialPathDictionary()
        {
            return s_materialPathDictionary;
        }

        protected override Dictionary<MaterialID, Material> GetMaterialDictionary()
        {
            return m_materialDictionary;
        }

        /// <summary>
        /// Returns the 28-entry static SVG table by reference. Changes made through it affect every
        /// instance.
        /// </summary>
        protected override Dictionary<SVGAssetID, string> GetSVGAssetPathDictionary()
        {
            return s_svgAssetPathDictionary;
        }

        /// <summary>
        /// Returns the live SVG cache created in the constructor.
        /// </summary>
        protected override Dictionary<SVGAssetID, SVGImporter.SVGAsset> GetSVGAssetDictionary()
        {
            return m_svgAssetDictionary;
        }

        /// <summary>
        /// Each cache is checked for null first, so calling this a second time does nothing for
        /// these fields. Clearing before nulling empties the dictionary object itself, so
        /// references already handed out by GetPrefabDictionary, GetSpriteDictionary or
        /// GetSpritesheetDictionary also see it empty. The static path tables are left as they are
        /// and stay filled for any later instance.
        /// </summary>
        protected override void _Destroy()
        {
            if (m_prefabDictionary != null)
            {
                m_prefabDictionary.Clear();
                m_prefabDictionary = null;
            }

            if (m_spriteDictionary != null)
            {
                // Clear runs before the field is nulled, so a reference handed out earlier by
                // GetSpriteDictionary is emptied as well rather than keeping stale entries.
                m_spriteDictionary.Clear();
                m_spriteDictionary = null;
            }

            if (m_spritesheetDictionary != null)
            {
                // Same clear-then-null order as the other caches, applied to the sheet arrays.
                m_spritesheetDictionary.Clear();
                m_spritesheetDictionary = null;
            }
        }
    }
}
