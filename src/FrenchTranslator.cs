/*
 * Holds the game's French display text as static string tables: cafe theme names, item labels for
 * several seasonal events, character and costume texts, CG captions, and push notification titles
 * and bodies. None of these members runs any logic. Some fields get their values from initializers
 * here, while the English tables, CG texts, costume tables and dictionary have no initializer in
 * this part of the class. The event tables are plain arrays read by integer index, so tables of
 * equal length stay in step only if entries are edited at matching positions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class FrenchTranslator
{
/// <summary>
/// This field is static, so it holds the enum's default value until something assigns it, and the
/// value is shared by every user of the class.
/// </summary>
public static GameParam.Language APP_LANGUAGE;

    /// <summary>
    /// The English tables have no initializer and are not readonly, so they stay null until
    /// assigned, and any code can replace them at any time.
    /// </summary>
    public static string[] s_englishCoffeeItemStrings;

    public static string[] s_englishItemStrings;

    /// <summary>
    /// Holds nine theme names, so any index outside 0 to 8 throws IndexOutOfRangeException. The
    /// field is not readonly, so any code can reassign the array.
    /// </summary>
    public static string[] CAFE_THEME_NAMES = new string[]
	{
		"Eiyaka Cafe Animal",
		"Eiyaka Cafe Cat",
		"Eiyaka Cafe Fleur",
		"Eiyaka Cafe Saison",
		"Eiyaka Cafe Emoji",
		"Eiyaka Cafe White",
		"Eiyaka Cafe Pastel",
		"Eiyaka Cafe Sweets",
		"Eiyaka Cafe Noir"
	};

    public static string[] s_englishStrings;

    /// <summary>
    /// These jagged arrays are readonly with no initializer, so they can only be assigned during
    /// type initialization and stay null if never assigned. Their inner arrays and strings can
    /// still be changed.
    /// </summary>
    public static readonly string[][] s_cgTexts;

    public static readonly string[][] s_cgSecondText;

    public static readonly string[][] s_cgThirdText;

    public static readonly string[][] s_cgBirthdayText;

    public static readonly string[] s_charInfoTexts;

    /// <summary>
    /// Readonly only fixes the array reference, so its int entries remain writable.
    /// </summary>
    public static readonly int[] s_costumeNameIndexConversion;

    public static readonly string[] s_costumeNameTexts;

    /// <summary>
    /// The dictionary reference is fixed, but entries can still be added or removed. An indexer
    /// lookup with a BIGCGTYPE key that is not present throws KeyNotFoundException, while
    /// TryGetValue does not.
    /// </summary>
    public static readonly Dictionary<PanningCGScene.BIGCGTYPE, string[]> s_cgTextDict;

    /// <summary>
    /// m_smallText1, m_smallText2 and m_smallText3 each hold eight entries, so an index from 0 to 7
    /// is valid in all three. For example, index 3 gives the 12 ~ 14h label, the chocolate cake
    /// line and the spiced chocolate line.
    /// </summary>
    public static string[] m_smallText1 = new string[]
	{
		"Petit (3~4h)",
		"Petite (13h30 ~ 15h)",
		"Petite (13h30 ~ 15h)",
		"Petit (12 ~ 14h)",
		"Petit (17h ~ 20h)",
		"Petite (19h ~ 19h30)",
		"Petit (12h50 ~ 16h)",
		"Petit (15h45 ~ 18h)"
	};

    public static string[] m_smallText2 = new string[]
	{
		"Glaçage peluche ↑",
		"Miel sucré ↑",
		"Douceur à la menthe ↑",
		"Gâteaux au chocolat ↑",
		"Pudding ↑",
		"Eclairs ↑",
		"Biscuits ↑",
		"Biscuits amandes ↑"
	};

    public static string[] m_smallText3 = new string[]
	{
		"Glaçage au thé",
		"Glaçage miel au thaï",
		"Menthe blanche ou noire",
		"Chocolat épicé aux amandes",
		"Pudding praliné",
		"Eclair au chocolat noir",
		"Biscuit coloré aux légumes verts",
		"Biscuit piment aux amandes"
	};

    /// <summary>
    /// m_bigText1, m_bigText2 and m_bigText3 each have five entries, so indexes 0 to 4 line up
    /// across them.
    /// </summary>
    public static string[] m_bigText1 = new string[]
	{
		"Tiramisu Sarunyatei",
		"Butter Toast Empereur",
		"Smoothie Mangue Ashikita",
		"Chocolat Chaud King",
		"Soupe Ramen Tenroa"
	};

    public static string[] m_bigText2 = new string[]
	{
		"小さいキノコ",
		"かわいいチーズ",
		"イチゴがいっぱい",
		"田舎コーヒーカップ",
		"パーティーナイト"
	};

    public static string[] m_bigText3 = new string[]
	{
		"Dans le refuge d'animaux",
		"Dans le workshop de Wendy",
		"Dans la maison de poupée",
		"Dans le jardin d'Eden",
		"Aux côtés des stars"
	};

    /// <summary>
    /// The three tanabata tables each have ten entries. The symbols in fullwidth parentheses are
    /// part of the displayed text.
    /// </summary>
    public static string[] m_tanabataText1 = new string[]
	{
		"Rivière lointaine, Random（♀）",
		"Bannière mystérieuse, Aoba（♂）",
		"Fleurs lumineuses et jalousie, Shiguma（♀）",
		"Flammèche, Eiji（♂）",
		"Vagabondage, Rengé（♀）",
		"Obsession, Kanaya（♀）",
		"Réflexe immédiat, Koko（♀）",
		"Amour céleste, Ichiro（♂）",
		"Amour, Rinji（♂/♀/...）",
		"Loisirs, Kobayakawa（♂）"
	};

    public static string[] m_tanabataText2 = new string[]
	{
		"Baies",
		"Nuage d'été",
		"Chrysanthèmes",
		"Réglisse",
		"Pois chiche",
		"Bâtonnet",
		"Fougère",
		"Manchon",
		"Abricot",
		"Lily"
	};

    public static string[] m_tanabataText3 = new string[]
	{
		"Fleurs des 7 herbes d'automne",
		"Pétales d'álstroemeria d'été",
		"Fleurs des 7 herbes d'automne",
		"Fleurs des 7 herbes d'automne",
		"Hoshinoya",
		"Fleur du ciel nocturne",
		"Fleur du ciel du matin brillant",
		"Fleurs des 7 herbes d'automne",
		"Olive-Box",
		"Fleurs des 7 herbes d'automne"
	};

    /// <summary>
    /// Holds ten entries, the same count as the tanabata and Christmas tables.
    /// </summary>
    public static string[] m_senpaiWishText = new string[]
	{
		"Succès O qui bat O tables",
		"Simple d'esprit M et qui me rend O",
		"Toujours belle et j'aime V",
		"Qui n'a pas Thin glamour",
		"Ne me fais pas dégoûter",
		"Raie les cartes avec brio",
		"J'ai juste a prendre C (avec sérieux)",
		"Envoie un N mais avec modération",
		"J'admire une élégance U",
		"Arrête la taupe !"
	};

    /// <summary>
    /// The three Christmas tables each hold ten entries. Repeated values such as Total or Heure are
    /// separate entries, so removing one would shift every later index.
    /// </summary>
    public static string[] m_christmasText1 = new string[]
	{
		"Tous au bureau, aujourd’hui",
		"Vers 10 heures",
		"Total",
		"Total",
		"Heure",
		"Heure",
		"Heure",
		"Heure",
		"Plus tard",
		"Plus tard"
	};

    public static string[] m_christmasText2 = new string[]
	{
		"Funny Rein Deer Cookie",
		"Ce mimi Rein Deer",
		"Pain perdu de Mere Noel",
		"Tarte aux herbes festive",
		"Ragout des Fêtes",
		"Mendiant au Velours",
		"Tarte aux pommes haut-de-gamme",
		"Gâteau pour invités de Noel",
		"Boulettes de neige pour le matin calme",
		"Macarons des anges dans la nuit étoilée"
	};

    public static string[] m_christmasText3 = new string[]
	{
		"Bouffer sur la chaleur corporelle de Rein Deer",
		"Se baigner dans l’amour que Rein Deer me porte",
		"Pain perdu de Mere Noel",
		"Douleurs internes passées, rencontre émouvante d'aujourd'hui",
		"Partage de bonheur",
		"Moment précieux passé avec sa famille",
		"Regarder la sincère représentation faite par mes amis",
		"Savoureux gâteau sur une réunion joyeuse",
		"Attendez en dégustant des boulettes de neige",
		"Attente joyeuse pour le miracle de la naissance du Saint-Enfant"
	};

    /// <summary>
    /// Holds eleven identical entries, so every valid index from 0 to 10 yields the same text.
    /// </summary>
    public static string[] m_confessionText = new string[]
	{
		"Joujou mignon",
		"Joujou mignon",
		"Joujou mignon",
		"Joujou mignon",
		"Joujou mignon",
		"Joujou mignon",
		"Joujou mignon",
		"Joujou mignon",
		"Joujou mignon",
		"Joujou mignon",
		"Joujou mignon"
	};

    /// <summary>
    /// Holds seventeen entries, each ending in a real newline escape, so any text appended after an
    /// entry starts on a new line.
    /// </summary>
    public static string[] m_valentines_text = new string[]
	{
		"♥ Cadeau ♥ Va à un peintre ♥ Le problème\n",
		"♥ Cadeau ♥ Va à sa secrétaire ♥ Le problème\n",
		"♥ Cadeau ♥ Va à sa secrétaire ♥ Le problème\n",
		"♥ Cadeau ♥ Va à sa secrétaire ♥ Le problème\n",
		"♥ Cadeau ♥ Va à son traducteur ♥ Le problème\n",
		"♥ Cadeau ♥ Va à son aide-trader♥ Le problème\n",
		"♥ Cadeau ♥ Va à l'assistant première personne ♥ Le problème\n",
		"♥ Cadeau ♥ Va à la fleuriste ♥ Le problème\n",
		"♥ Cadeau ♥ Va à son assistant ♥ Le problème\n",
		"♥ Cadeau ♥ Va à la responsable développement ♥ Le problème\n",
		"♥ Cadeau ♥ Va à la responsable équitation ♥ Le problème\n",
		"♥ Cadeau ♥ Va à son intendant ♥ Le problème\n",
		"♥ Cadeau ♥ Va au chef ♥ Le problème\n",
		"♥ Cadeau ♥ Va à son adjoint ♥ Le problème\n",
		"♥ Cadeau ♥ Va aux Goldman ♥ Le problème\n",
		"♥ Cadeau ♥ Va à sa colocatrice ♥ Le problème\n",
		"♥ Cadeau ♥ Va à son garçon manqué de soeur ♥ Le problème\n"
	};

    public static string[] m_whitedayText = new string[]
	{
		"Vérification rapide et pro",
		"Public et ferme",
		"Solide bloqueur",
		"Haut de game",
		"Tête-à-tête",
		"Commentaire efficace",
		"Début mordant",
		"Négociation difficile",
		"Défense sans limite",
		"L'Air Ace"
	};

    /// <summary>
    /// string.Format replaces {0} in these titles with its first argument, and a call that passes
    /// no argument throws FormatException.
    /// </summary>
    public static readonly string[] NOTIF_TITLES = new string[]
	{
		"{0} Nouvelle vidéo sortie",
		"{0} Nouvelle histoire de Kirakira",
		"{0} Nouvelle histoire de Darkness",
		"{0} Nouvelle histoire de Parecy",
		"{0} Nouvelle histoire de Mysterious",
		"{0} Nouvelle histoire de Tempest",
		"{0} Nouvelle histoire de Magical",
		"{0} Nouvelle histoire de Libella",
		"{0} Nouvelle histoire de Kraner"
	};

    /// <summary>
    /// Holds nine bodies, matching NOTIF_TITLES in length. Each doubled backslash in the source
    /// yields two literal characters, a backslash followed by n, not a line break.
    /// </summary>
    public static readonly string[] NOTIF_TEXTS = new string[]
	{
		"Une nouvelle article\\nVersion extra qui sort",
		"Un nouvel article\\nL'histoire d'un vieil homme",
		"Un nouvel article\\nVengeance Édition",
		"Un nouvel article\\nVision transparente",
		"Un nouvel article\\nCroissance",
		"Un nouvel article\\nRaijin",
		"Un nouvel article\\nLe monde au-dessus de la nuit",
		"Un nouvel article\\n3ème party",
		"Nouveau article\\nCeci est une nouvelle berge"
	};
}
