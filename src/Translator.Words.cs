/*
 * Turns numeric keys into display text by indexing static string arrays declared elsewhere in the
 * partial class, and builds a few fixed English labels directly. Translate casts a WordType value
 * to int and uses it as a position in s_englishStrings. The item, coffee and costume helpers index
 * their own arrays, and costume names go through a conversion table first. Character text in
 * s_charInfoTexts is read in blocks of seven entries per character: offset 0 is read for TITLE, 1
 * for DESCRIPTION, 2 to 5 hold the four name slots, and 6 is read for NOTE. Every method is static
 * and only reads those arrays, so calls can happen in any order once the arrays are filled.
 */
using UnityEngine;
using System;

public partial class Translator
{
    /// <summary>
    /// Each member's integer value is used directly as an index into s_englishStrings, so
    /// renumbering or inserting a member changes which string every later name returns. Values run
    /// without gaps from 0 to 696, which means the array needs at least 697 entries for every
    /// member to resolve.
    /// </summary>
    public enum WordType
    {
        /// <summary>
        /// Index 0 is looked up like any other entry, since Translate gives no member special
        /// handling.
        /// </summary>
        ALL = 0,
        LOADING = 1,
        UPDATING = 2,
        OK = 3,
        CANCEL = 4,
        NEXT = 5,
        BACK = 6,
        DONE = 7,
        SUCCESS = 8,
        FAILED = 9,
        ERROR = 10,
        POST = 11,
        BUY = 12,
        COINS = 13,
        GEMS = 14,
        SENPAI = 15,
        SPECIAL = 16,
        CG = 17,
        NOTES = 18,
        NAME = 19,
        CAFE = 20,
        CHARACTER = 21,
        RECEIVE = 22,
        DELETE = 23,
        DEFAULT = 24,
        WELCOME = 25,
        ETC1 = 26,
        ETC2 = 27,
        ETC3 = 28,
        ETC4 = 29,
        ETC5 = 30,
        ETC6 = 31,
        ETC7 = 32,
        ETC8 = 33,
        ETC9 = 34,
        ETC10 = 35,
        NAME1 = 36,
        NAME2 = 37,
        NAME3 = 38,
        DAILY1 = 39,
        DAILY2 = 40,
        DAILY3 = 41,
        DAILY4 = 42,
        DAILY5 = 43,
        DAILY6 = 44,
        DAILY7 = 45,
        DAILY8 = 46,
        MENU1 = 47,
        MENU2 = 48,
        MENU3 = 49,
        MENU4 = 50,
        MENU5 = 51,
        MENU6 = 52,
        MENU7 = 53,
        MENU8 = 54,
        MENU9 = 55,
        EQUIP1 = 56,
        EQUIP2 = 57,
        EQUIP3 = 58,
        EQUIP4 = 59,
        EQUIP5 = 60,
        EQUIP6 = 61,
        SENPAILIST1 = 62,
        SENPAILIST2 = 63,
        SENPAILIST3 = 64,
        SENPAILIST4 = 65,
        SENPAILIST5 = 66,
        SENPAILIST6 = 67,
        SENPAILIST7 = 68,
        SENPAILIST8 = 69,
        SENPAILIST9 = 70,
        SENPAILIST10 = 71,
        SENPAILIST11 = 72,
        SENPAILIST12 = 73,
        SENPAILIST13 = 74,
        SENPAILIST14 = 75,
        SENPAILIST15 = 76,
        SENPAILIST16 = 77,
        /// <summary>
        /// MONTH1 to MONTH12 form one unbroken run from 78 to 89, so MONTH1 plus a zero-based month
        /// offset gives that month's entry; TranslateBday relies on each of these twelve values.
        /// </summary>
        MONTH1 = 78,
        MONTH2 = 79,
        MONTH3 = 80,
        MONTH4 = 81,
        MONTH5 = 82,
        MONTH6 = 83,
        MONTH7 = 84,
        MONTH8 = 85,
        MONTH9 = 86,
        MONTH10 = 87,
        MONTH11 = 88,
        MONTH12 = 89,
        SHOP1 = 90,
        /// <summary>
        /// The value follows position in the list rather than the group in the name, so SHOPLABEL1
        /// takes 91 and pushes SHOP2 to 92.
        /// </summary>
        SHOPLABEL1 = 91,
        SHOP2 = 92,
        SHOP3 = 93,
        SHOP4 = 94,
        SHOP5 = 95,
        SHOP6 = 96,
        SHOP7 = 97,
        SHOP8 = 98,
        SHOP9 = 99,
        THEME1 = 100,
        THEME2 = 101,
        THEME3 = 102,
        THEME4 = 103,
        COLLECTION1 = 104,
        OPTIONS1 = 105,
        OPTIONS2 = 106,
        OPTIONS3 = 107,
        OPTIONS4 = 108,
        OPTIONS5 = 109,
        OPTIONS6 = 110,
        OPTIONS7 = 111,
        OPTIONS8 = 112,
        OPTIONS9 = 113,
        OPTIONS10 = 114,
        OPTIONS11 = 115,
        OPTIONS12 = 116,
        OPTIONS13 = 117,
        OPTIONS14 = 118,
        OPTIONS15 = 119,
        OPTIONS16 = 120,
        PHOTO1 = 121,
        PHOTO2 = 122,
        PHOTO3 = 123,
        PLAYSTORE1 = 124,
        PLAYSTORE2 = 125,
        PLAYSTORE3 = 126,
        PLAYSTORE4 = 127,
        PLAYSTORE5 = 128,
        PLAYSTORE6 = 129,
        PLAYSTORE7 = 130,
        PLAYSTORE8 = 131,
        PLAYSTORE9 = 132,
        PLAYSTORE10 = 133,
        PLAYSTORE11 = 134,
        PLAYSTORE12 = 135,
        PLAYSTORE13 = 136,
        PLAYSTORE14 = 137,
        ITUNES1 = 138,
        COLLECTION2 = 139,
        INTERACTION1 = 140,
        INTERACTION2 = 141,
        INTERACTION3 = 142,
        INTERACTION4 = 143,
        INTERACTION5 = 144,
        INTERACTION6 = 145,
        INTERACTION7 = 146,
        INTERACTION8 = 147,
        INTERACTION9 = 148,
        INTERACTION10 = 149,
        INTERACTION11 = 150,
        INTERACTION12 = 151,
        INTERACTION13 = 152,
        INTERACTION14 = 153,
        INTERACTION15 = 154,
        INTERACTION16 = 155,
        INTERACTION17 = 156,
        INTERACTION18 = 157,
        INTERACTION19 = 158,
        BIRTHDAY1 = 159,
        BIRTHDAY2 = 160,
        BIRTHDAY3 = 161,
        BIRTHDAY4 = 162,
        REFERRAL1 = 163,
        REFERRAL2 = 164,
        REFERRAL3 = 165,
        REFERRAL4 = 166,
        REFERRAL5 = 167,
        REFERRAL6 = 168,
        REFERRAL7 = 169,
        REFERRAL8 = 170,
        REFERRAL9 = 171,
        REFERRAL10 = 172,
        REFERRAL11 = 173,
        REFERRAL12 = 174,
        REFERRAL13 = 175,
        REFERRAL14 = 176,
        REFERRAL15 = 177,
        REFERRAL16 = 178,
        REFERRAL17 = 179,
        REFERRAL18 = 180,
        REFERRAL19 = 181, 
        REFERRAL20 = 182,
        REFERRAL21 = 183,
        /// <summary>
        /// OPTIONS continues here at 184 after its first run ended at 119, so one name group can be
        /// split across separate ranges. Lookups by name are unaffected, but arithmetic such as
        /// OPTIONS1 plus n stays correct only inside a single contiguous run.
        /// </summary>
        OPTIONS17 = 184,
        OPTIONS18 = 185,
        SHOP10 = 186,
        TANABATA1 = 187,
        TANABATA2 = 188,
        TANABATA3 = 189,
        TANABATA4 = 190,
        TANABATA5 = 191,
        TANABATA6 = 192,
        TANABATA7 = 193,
        TANABATA8 = 194,
        TANABATA9 = 195,
        TANABATA10 = 196,
        TANABATA11 = 197,
        TANABATA12 = 198,
        TANABATA13 = 199,
        MENU10 = 200,
        TUTORIAL1 = 201,
        TUTLABEL1 = 202,
        TUTORIAL2 = 203,
        TUTLABEL2 = 204,
        TUTORIAL3 = 205,
        TUTORIAL4 = 206,
        TUTORIAL5 = 207,
        TUTORIAL6 = 208,
        TUTLABEL3 = 209,
        TUTORIAL7 = 210,
        TUTLABEL4 = 211,
        TUTORIAL8 = 212,
        CLOSETUTORIAL1 = 213,
        CLOSETLABEL1 = 214,
        CLOSETUTORIAL2 = 215,
        FAQ1 = 216,
        FAQ2 = 217,
        FAQ3 = 218,
        FAQ4 = 219,
        FAQ5 = 220,
        FAQ6 = 221,
        FAQ7 = 222,
        /// <summary>
        /// The second FAQ group starts at 223 and runs to FAQ2_21 at 243; the FAQn_m members are
        /// ordered by group and then by item, so within one group the item number maps linearly
        /// onto the value.
        /// </summary>
        FAQ2_1 = 223,
        FAQ2_2 = 224,
        FAQ2_3 = 225,
        FAQ2_4 = 226,
        FAQ2_5 = 227,
        FAQ2_6 = 228,
        FAQ2_7 = 229,
        FAQ2_8 = 230,
        FAQ2_9 = 231,
        FAQ2_10 = 232,
        FAQ2_11 = 233,
        FAQ2_12 = 234,
        FAQ2_13 = 235,
        FAQ2_14 = 236,
        FAQ2_15 = 237,
        FAQ2_16 = 238,
        FAQ2_17 = 239,
        FAQ2_18 = 240,
        FAQ2_19 = 241,
        FAQ2_20 = 242,
        FAQ2_21 = 243,
        FAQ3_1 = 244,
        FAQ3_2 = 245,
        FAQ3_3 = 246,
        FAQ4_1 = 247,
        FAQ4_2 = 248,
        FAQ5_1 = 249,
        FAQ5_2 = 250,
        FAQ6_1 = 251,
        FAQ6_2 = 252,
        FAQ6_3 = 253,
        FAQ6_4 = 254,
        FAQ6_5 = 255, 
        FAQ6_6 = 256,
        FAQ6_7 = 257,
        FAQ6_8 = 258,
        FAQ6_9 = 259,
        FAQ7_1 = 260,
        FAQ7_2 = 261,
        FAQ7_3 = 262,
        FAQ7_4 = 263,
        FAQ7_5 = 264,
        FAQ7_6 = 265,
        FAQ7_7 = 266,
        FAQ7_8 = 267,
        FAQ7_9 = 268,
        FAQ7_10 = 269,
        TUTORIAL9 = 270,
        TUTORIAL10 = 271,
        TUTORIAL11 = 272,
        TUTORIAL12 = 273,
        TUTORIAL13 = 274,
        TUTORIAL14 = 275,
        TUTORIAL15 = 276,
        TUTORIAL16 = 277,
        TUTORIAL17 = 278,
        TUTORIAL18 = 279,
        TUTORIAL19 = 280,
        TUTORIAL20 = 281,
        TUTORIAL21 = 282,
        TUTORIAL22 = 283,
        FAQ8 = 284,
        FAQ8_1 = 285,
        FAQ8_2 = 286,
        FAQ8_3 = 287,
        FAQ8_4 = 288,
        FAQ8_5 = 289,
        MENU11 = 290,
        MENU12 = 291,
        MENU13 = 292,
        MENU14 = 293,
        OPTIONS19 = 294,
        OPTIONS20 = 295,
        OPTIONS21 = 296,
        OPTIONS22 = 297,
        COLLECTION3 = 298,
        SCHOOLFEST1 = 299,
        SCHOOLFEST2 = 300,
        SCHOOLFEST3 = 301,
        SCHOOLFEST4 = 302,
        SCHOOLFEST5 = 303, 
        SCHOOLFEST6 = 304,
        SCHOOLFEST7 = 305,
        SCHOOLFEST8 = 306,
        SCHOOLFEST9 = 307, 
        SCHOOLFEST10 = 308,
        SCHOOLFEST11 = 309,
        SCHOOLFEST12 = 310,
        SCHOOLFEST13 = 311, 
        SCHOOLFEST14 = 312,
        SCHOOLFEST15 = 313,
        SCHOOLFEST16 = 314,
        SCHOOLFEST17 = 315, 
        SCHOOLFEST18 = 316,
        SCHOOLFEST19 = 317,
        SCHOOLFEST20 = 318,
        SCHOOLFEST21 = 319, 
        SCHOOLFEST22 = 320,
        SCHOOLFEST23 = 321,
        /// <summary>
        /// Only the plain TUTORIAL name sits here at 322, separate from the numbered TUTORIAL1 to
        /// TUTORIAL22 members, which are spread over several earlier runs.
        /// </summary>
        TUTORIAL = 322,
        GEM_REWARDS = 323,
        UNEQUIP = 324,
        COFFEE = 325,
        STORY_1 = 326,
        /// <summary>
        /// The EXTRA run starts at EXTRA6 and never breaks, so EXTRAn always equals n + 321; for
        /// example EXTRA6 is 327 and EXTRA100 is 421.
        /// </summary>
        EXTRA6 = 327,
        EXTRA7 = 328,
        EXTRA8 = 329,
        EXTRA9 = 330,
        EXTRA10 = 331,
        EXTRA11 = 332,
        EXTRA12 = 333,
        EXTRA13 = 334,
        EXTRA14 = 335,
        EXTRA15 = 336,
        EXTRA16 = 337,
        EXTRA17 = 338,
        EXTRA18 = 339,
        EXTRA19 = 340,
        EXTRA20 = 341,
        EXTRA21 = 342,
        EXTRA22 = 343,
        EXTRA23 = 344,
        EXTRA24 = 345,
        EXTRA25 = 346,
        EXTRA26 = 347,
        EXTRA27 = 348,
        EXTRA28 = 349,
        EXTRA29 = 350,
        EXTRA30 = 351,
        EXTRA31 = 352,
        EXTRA32 = 353,
        EXTRA33 = 354,
        EXTRA34 = 355,
        EXTRA35 = 356,
        EXTRA36 = 357,
        EXTRA37 = 358,
        EXTRA38 = 359,
        EXTRA39 = 360,
        EXTRA40 = 361,
        EXTRA41 = 362,
        EXTRA42 = 363,
        EXTRA43 = 364,
        EXTRA44 = 365,
        EXTRA45 = 366,
        EXTRA46 = 367,
        EXTRA47 = 368,
        EXTRA48 = 369,
        EXTRA49 = 370,
        EXTRA50 = 371,
        EXTRA51 = 372,
        EXTRA52 = 373,
        EXTRA53 = 374,
        EXTRA54 = 375,
        EXTRA55 = 376,
        EXTRA56 = 377,
        EXTRA57 = 378,
        EXTRA58 = 379,
        EXTRA59 = 380,
        EXTRA60 = 381,
        EXTRA61 = 382,
        EXTRA62 = 383,
        EXTRA63 = 384,
        EXTRA64 = 385,
        EXTRA65 = 386,
        EXTRA66 = 387,
        EXTRA67 = 388,
        EXTRA68 = 389,
        EXTRA69 = 390,
        EXTRA70 = 391,
        EXTRA71 = 392,
        EXTRA72 = 393,
        EXTRA73 = 394,
        EXTRA74 = 395,
        EXTRA75 = 396,
        EXTRA76 = 397,
        EXTRA77 = 398,
        EXTRA78 = 399,
        EXTRA79 = 400,
        EXTRA80 = 401,
        EXTRA81 = 402,
        EXTRA82 = 403,
        EXTRA83 = 404,
        EXTRA84 = 405,
        EXTRA85 = 406,
        EXTRA86 = 407,
        EXTRA87 = 408,
        EXTRA88 = 409,
        EXTRA89 = 410,
        EXTRA90 = 411,
        EXTRA91 = 412,
        EXTRA92 = 413,
        EXTRA93 = 414,
        EXTRA94 = 415,
        EXTRA95 = 416,
        EXTRA96 = 417,
        EXTRA97 = 418,
        EXTRA98 = 419,
        EXTRA99 = 420,
        EXTRA100 = 421,
        EXTRA101 = 422,
        EXTRA102 = 423,
        EXTRA103 = 424,
        EXTRA104 = 425,
        EXTRA105 = 426,
        EXTRA106 = 427,
        EXTRA107 = 428,
        EXTRA108 = 429,
        EXTRA109 = 430,
        EXTRA110 = 431,
        EXTRA111 = 432,
        EXTRA112 = 433,
        EXTRA113 = 434,
        EXTRA114 = 435,
        EXTRA115 = 436,
        EXTRA116 = 437,
        EXTRA117 = 438,
        EXTRA118 = 439,
        EXTRA119 = 440,
        EXTRA120 = 441,
        EXTRA121 = 442,
        EXTRA122 = 443,
        EXTRA123 = 444,
        EXTRA124 = 445,
        EXTRA125 = 446,
        EXTRA126 = 447,
        EXTRA127 = 448,
        EXTRA128 = 449,
        EXTRA129 = 450,
        EXTRA130 = 451,
        EXTRA131 = 452,
        EXTRA132 = 453,
        EXTRA133 = 454,
        EXTRA134 = 455,
        EXTRA135 = 456,
        EXTRA136 = 457,
        EXTRA137 = 458,
        EXTRA138 = 459,
        EXTRA139 = 460,
        EXTRA140 = 461,
        EXTRA141 = 462,
        EXTRA142 = 463,
        EXTRA143 = 464,
        EXTRA144 = 465,
        EXTRA145 = 466,
        EXTRA146 = 467,
        EXTRA147 = 468,
        EXTRA148 = 469,
        EXTRA149 = 470,
        EXTRA150 = 471,
        EXTRA151 = 472,
        EXTRA152 = 473,
        EXTRA153 = 474,
        EXTRA154 = 475,
        EXTRA155 = 476,
        EXTRA156 = 477,
        EXTRA157 = 478,
        EXTRA158 = 479,
        EXTRA159 = 480,
        EXTRA160 = 481,
        EXTRA161 = 482,
        EXTRA162 = 483,
        EXTRA163 = 484,
        EXTRA164 = 485,
        EXTRA165 = 486,
        EXTRA166 = 487,
        EXTRA167 = 488,
        EXTRA168 = 489,
        EXTRA169 = 490,
        EXTRA170 = 491,
        EXTRA171 = 492,
        EXTRA172 = 493,
        EXTRA173 = 494,
        EXTRA174 = 495,
        EXTRA175 = 496,
        EXTRA176 = 497,
        EXTRA177 = 498,
        EXTRA178 = 499,
        EXTRA179 = 500,
        EXTRA180 = 501,
        EXTRA181 = 502,
        EXTRA182 = 503,
        EXTRA183 = 504,
        EXTRA184 = 505,
        EXTRA185 = 506,
        EXTRA186 = 507,
        EXTRA187 = 508,
        EXTRA188 = 509,
        EXTRA189 = 510,
        EXTRA190 = 511,
        EXTRA191 = 512,
        EXTRA192 = 513,
        EXTRA193 = 514,
        EXTRA194 = 515,
        EXTRA195 = 516,
        EXTRA196 = 517,
        EXTRA197 = 518,
        EXTRA198 = 519,
        EXTRA199 = 520,
        EXTRA200 = 521,
        EXTRA201 = 522,
        EXTRA202 = 523,
        EXTRA203 = 524,
        EXTRA204 = 525,
        EXTRA205 = 526,
        EXTRA206 = 527,
        EXTRA207 = 528,
        EXTRA208 = 529,
        EXTRA209 = 530,
        EXTRA210 = 531,
        EXTRA211 = 532,
        EXTRA212 = 533,
        EXTRA213 = 534,
        EXTRA214 = 535,
        EXTRA215 = 536,
        EXTRA216 = 537,
        EXTRA217 = 538,
        EXTRA218 = 539,
        EXTRA219 = 540,
        EXTRA220 = 541,
        EXTRA221 = 542,
        EXTRA222 = 543,
        EXTRA223 = 544,
        EXTRA224 = 545,
        EXTRA225 = 546,
        EXTRA226 = 547,
        EXTRA227 = 548,
        EXTRA228 = 549,
        EXTRA229 = 550,
        EXTRA230 = 551,
        EXTRA231 = 552,
        EXTRA232 = 553,
        EXTRA233 = 554,
        EXTRA234 = 555,
        EXTRA235 = 556,
        EXTRA236 = 557,
        EXTRA237 = 558,
        EXTRA238 = 559,
        EXTRA239 = 560,
        EXTRA240 = 561,
        EXTRA241 = 562,
        EXTRA242 = 563,
        EXTRA243 = 564,
        EXTRA244 = 565,
        EXTRA245 = 566,
        EXTRA246 = 567,
        EXTRA247 = 568,
        EXTRA248 = 569,
        EXTRA249 = 570,
        EXTRA250 = 571,
        EXTRA251 = 572,
        EXTRA252 = 573,
        EXTRA253 = 574,
        EXTRA254 = 575,
        EXTRA255 = 576,
        EXTRA256 = 577,
        EXTRA257 = 578,
        EXTRA258 = 579,
        EXTRA259 = 580,
        EXTRA260 = 581,
        EXTRA261 = 582,
        EXTRA262 = 583,
        EXTRA263 = 584,
        EXTRA264 = 585,
        EXTRA265 = 586,
        EXTRA266 = 587,
        EXTRA267 = 588,
        EXTRA268 = 589,
        EXTRA269 = 590,
        EXTRA270 = 591,
        EXTRA271 = 592,
        EXTRA272 = 593,
        EXTRA273 = 594,
        EXTRA274 = 595,
        EXTRA275 = 596,
        EXTRA276 = 597,
        EXTRA277 = 598,
        EXTRA278 = 599,
        EXTRA279 = 600,
        EXTRA280 = 601,
        EXTRA281 = 602,
        EXTRA282 = 603,
        EXTRA283 = 604,
        EXTRA284 = 605,
        EXTRA285 = 606,
        EXTRA286 = 607,
        EXTRA287 = 608,
        EXTRA288 = 609,
        EXTRA289 = 610,
        EXTRA290 = 611,
        EXTRA291 = 612,
        EXTRA292 = 613,
        EXTRA293 = 614,
        EXTRA294 = 615,
        EXTRA295 = 616,
        EXTRA296 = 617,
        EXTRA297 = 618,
        EXTRA298 = 619,
        EXTRA299 = 620,
        EXTRA300 = 621,
        EXTRA301 = 622,
        EXTRA302 = 623,
        EXTRA303 = 624,
        EXTRA304 = 625,
        EXTRA305 = 626,
        EXTRA306 = 627,
        EXTRA307 = 628,
        EXTRA308 = 629,
        EXTRA309 = 630,
        EXTRA310 = 631,
        EXTRA311 = 632,
        EXTRA312 = 633,
        EXTRA313 = 634,
        EXTRA314 = 635,
        EXTRA315 = 636,
        EXTRA316 = 637,
        EXTRA317 = 638,
        EXTRA318 = 639,
        EXTRA319 = 640,
        EXTRA320 = 641,
        EXTRA321 = 642,
        EXTRA322 = 643,
        EXTRA323 = 644,
        EXTRA324 = 645,
        EXTRA325 = 646,
        EXTRA326 = 647,
        EXTRA327 = 648,
        EXTRA328 = 649,
        EXTRA329 = 650,
        EXTRA330 = 651,
        EXTRA331 = 652,
        EXTRA332 = 653,
        EXTRA333 = 654,
        EXTRA334 = 655,
        EXTRA335 = 656,
        EXTRA336 = 657,
        EXTRA337 = 658,
        EXTRA338 = 659,
        EXTRA339 = 660,
        EXTRA340 = 661,
        EXTRA341 = 662,
        EXTRA342 = 663,
        EXTRA343 = 664,
        EXTRA344 = 665,
        EXTRA345 = 666,
        EXTRA346 = 667,
        EXTRA347 = 668,
        EXTRA348 = 669,
        EXTRA349 = 670,
        EXTRA350 = 671,
        EXTRA351 = 672,
        EXTRA352 = 673,
        EXTRA353 = 674,
        EXTRA354 = 675,
        EXTRA355 = 676,
        EXTRA356 = 677,
        EXTRA357 = 678,
        EXTRA358 = 679,
        EXTRA359 = 680,
        EXTRA360 = 681,
        EXTRA361 = 682,
        EXTRA362 = 683,
        EXTRA363 = 684,
        EXTRA364 = 685,
        EXTRA365 = 686,
        EXTRA366 = 687,
        EXTRA367 = 688,
        EXTRA368 = 689,
        EXTRA369 = 690,
        EXTRA370 = 691,
        EXTRA371 = 692,
        EXTRA372 = 693,
        EXTRA373 = 694,
        EXTRA374 = 695,
        /// <summary>
        /// This is the largest value in the enum, 696, which sets the minimum length
        /// s_englishStrings needs for every member to have a string.
        /// </summary>
        EXTRA375 = 696,
    };

    /// <summary>
    /// Reads the entry whose position equals the enum's integer value, so a value cast from an int
    /// outside the array's bounds throws IndexOutOfRangeException instead of returning a default.
    /// </summary>
    public static string Translate(WordType word)
    {
        string translated = s_englishStrings[(int)word];
        // Replace with an empty string removes every tab character anywhere in the entry and
        // returns a new string, leaving the stored array entry unchanged.
        return translated.Replace("\t", string.Empty);
    }

    /// <summary>
    /// Indexes s_englishCoffeeItemStrings directly with no range check, so a negative or too-large
    /// itemIndex throws IndexOutOfRangeException.
    /// </summary>
    public static string TranslateCoffeeName(int itemIndex)
    {
        return s_englishCoffeeItemStrings[itemIndex];
    }

    /// <summary>
    /// Same direct lookup as for coffee names, but against s_englishItemStrings; the two index
    /// spaces are separate, so one item index must not be passed to the other method.
    /// </summary>
    public static string TranslateItemName(int itemIndex)
    {
        return s_englishItemStrings[itemIndex];
    }

    /// <summary>
    /// Two lookups in sequence: databaseIndex first selects a position in
    /// s_costumeNameIndexConversion, and the int stored there selects the text in
    /// s_costumeNameTexts. If conversion[5] held 2, for example, databaseIndex 5 would return
    /// s_costumeNameTexts[2]. Both indexings are unchecked, so either one can throw
    /// IndexOutOfRangeException.
    /// </summary>
    public static string TranslateCostumeName(int databaseIndex)
    {
        return s_costumeNameTexts[s_costumeNameIndexConversion[databaseIndex]];
    }

    /// <summary>
    /// Tests the twelve English month names in calendar order and acts only on the first one found,
    /// replacing every occurrence of that name with the string at the matching MONTH entry. Tracing
    /// "March 3": January and February fail, March matches, and the result is s_englishStrings[80]
    /// followed by " 3". Contains is case-sensitive, so "march 3" matches nothing, and a null bday
    /// throws on the first test.
    /// </summary>
    public static string TranslateBday(string bday)
    {
        if (bday.Contains("January"))
        {
            return bday.Replace("January", s_englishStrings[(int)WordType.MONTH1]); 
        }
        else if (bday.Contains("February"))
        {
            return bday.Replace("February", s_englishStrings[(int)WordType.MONTH2]); 
        }
        else if (bday.Contains("March"))
        {
            return bday.Replace("March", s_englishStrings[(int)WordType.MONTH3]); 
        }
        else if (bday.Contains("April"))
        {
            return bday.Replace("April", s_englishStrings[(int)WordType.MONTH4]); 
        }
        else if (bday.Contains("May"))
        {
            // This is a plain substring test, so any text containing "May" that did not already
            // match January to April takes this branch, even when "May" appears inside a longer
            // word.
            return bday.Replace("May", s_englishStrings[(int)WordType.MONTH5]); 
        }
        else if (bday.Contains("June"))
        {
            return bday.Replace("June", s_englishStrings[(int)WordType.MONTH6]); 
        }
        else if (bday.Contains("July"))
        {
            return bday.Replace("July", s_englishStrings[(int)WordType.MONTH7]); 
        }
        else if (bday.Contains("August"))
        {
            return bday.Replace("August", s_englishStrings[(int)WordType.MONTH8]); 
        }
        else if (bday.Contains("September"))
        {
            return bday.Replace("September", s_englishStrings[(int)WordType.MONTH9]); 
        }
        else if (bday.Contains("October"))
        {
            return bday.Replace("October", s_englishStrings[(int)WordType.MONTH10]); 
        }
        else if (bday.Contains("November"))
        {
            return bday.Replace("November", s_englishStrings[(int)WordType.MONTH11]); 
        }
        else if (bday.Contains("December"))
        {
            return bday.Replace("December", s_englishStrings[(int)WordType.MONTH12]); 
        }
        else
        {
            // When no English month name is found, the whole input is dropped rather than returned
            // unchanged, so a caller gets an empty string and loses the day number as well.
            return string.Empty;
        }
    }

    /// <summary>
    /// Returns fixed English labels built into the code rather than read from any array, so these
    /// strings do not follow the language of the other lookups.
    /// </summary>
    public static string TranslateSpecialCostumeName(int charIndex, int ccIndex)
    {
        // Only three character indices, 8, 11 and 15, have a label pair. For each of them ccIndex
        // 0 gives the first label, and every other value, including negative ones, gives the
        // second.
        switch (charIndex)
        {
            case 8:
                if (ccIndex == 0)
                    return "Pompadour";
                else
                    return "Hair Cut";
            case 11:
                if (ccIndex == 0)
                    return "Goat Mask";
                else
                    return "No Mask";
            case 15:
                if (ccIndex == 0)
                    return "Crammer Mode";
                else
                    return "Normal Mode";
            // Any other character index gets an empty string, which a caller can use to tell that
            // the character has no special costume label.
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Name slots sit at offsets 2 to 5 inside a character's seven-entry block. For charIndex 3,
    /// nameStart is 3 * 7 + 2 = 23, so nameIndex 0 reads entry 23 and nameIndex 3 reads entry 26.
    /// </summary>
    public static string TranslateCharacterName(int charIndex, int nameIndex)
    {
        int nameStart = charIndex * 7 + 2;

        // Clamping keeps the read inside the four name slots: a nameIndex of 9 becomes 3, and -1
        // becomes 0. Without it, the read could reach the note at offset 6 or the next character's
        // block.
        nameIndex = Mathf.Clamp(nameIndex, 0, 3);

        // When nameStart lies at or beyond the array's length, the method returns the literal
        // "name" as a placeholder instead of indexing the array.
        if (nameStart < s_charInfoTexts.Length)
            return s_charInfoTexts[nameStart + nameIndex];
        else
            return "name";
    }

    /// <summary>
    /// Each member selects an entry inside a character's seven-entry block in s_charInfoTexts.
    /// TranslateCharacterInfo maps TITLE to offset 0, DESCRIPTION to offset 1 and NOTE to offset 6.
    /// </summary>
    public enum CharInfoType
    {
        TITLE,
        DESCRIPTION,
        NOTE,
    };

    public static string TranslateCharacterInfo(CharInfoType charInfo, int charIndex)
    {
        // The block for a character starts at charIndex * 7, so character 2's block begins at 14,
        // its description is at 15 and its note is at 20.
        int entryIndex = charIndex * 7;
        // The bounds test uses only the block's start. It decides whether the method returns a
        // text or the empty string below, before any offset is added.
        if (entryIndex < s_charInfoTexts.Length)
        {
            switch (charInfo)
            {
                case CharInfoType.NOTE:
                    // NOTE is the last slot of the block, offset 6, one past the four name slots
                    // that TranslateCharacterName reads.
                    entryIndex += 6;
                    break;
                case CharInfoType.DESCRIPTION:
                    entryIndex += 1;
                    break;
                // TITLE falls through here unchanged, so it reads offset 0, the first entry of the
                // block.
                default: break;
            }

            return s_charInfoTexts[entryIndex];
        }
        else
        {
            // A character whose block starts past the end of the array gets an empty string rather
            // than an exception.
            return string.Empty;
        }
    }
}
