/*
 * Gathers shared values that other classes read by name: storage keys, resource paths with
 * replaceable tokens, NGUI widget depths, z offsets, colors, timing values, count limits and event
 * name strings. It holds no logic. Depths are arranged in numbered bands so each group of widgets
 * layers inside its own range, and since NGUI draws higher depth on top, a widget's band decides
 * what it covers.
 */
using UnityEngine;

public class Constants {
    // client
    public const string VersionInfo = "1.0.3";

    /// <summary>
    /// The d_ values are opaque lookup keys; changing a value changes what callers look up, while
    /// renaming the constant alone does not.
    /// </summary>
    public const string Keyfile = "d_0";

    public const string ClientId = "d_1";

    public const string LocalBattleData = "d_2";

    // version check
    public const string ChessmanVersionData = "d_3";

    public const string StringData = "d_4";

    public const string SmeltData = "d_5";

    //server
    public const string EULAPath = "EULA/eula {region}";

    public const string SupportEmail = "support@game-studio.example";

    public const string ExpDataPath = "Data/exp";

    //player data
    public const string prefPlayerName = "player name";

    /// <summary>
    /// The preference keys are all distinct strings, so no two settings share a stored slot.
    /// </summary>
    public const string prefDisplayId = "display id";

    public const string prefGameSpeed = "game speed";

    public const string prefPassWarning = "warn pass";

    public const string prefPreviousVersion = "previous version";

    public const string prefHasShownPuzzleTip = "has shown puzzle tip";

    public const string prefHasShownTrainingTip = "has shown training tip";

    public const string prefBoxSorting = "sort box";

    public const string prefEditSorting = "sort edit";

    public const string prefSmeltSorting = "sort smelt";

    public const string prefSpecialSmeltSorting = "sort special smelt";

    public const string prefSellSorting = "sort sell";

    public const string prefFriendSorting = "sort friend";

    public const string prefCompanionSorting = "sort companion";

    /// <summary>
    /// DCAudioController stores 1 for on and -1 for off under this key, and reads a missing key as
    /// 1, so music starts enabled.
    /// </summary>
    public const string prefEnableMusic = "enable music";

    public const string prefTeamRemind = "enable team remind";

    // eula
    public const string EULARegion = "zhTW";

    public const string ServerURL = @"https://game-server.example/";

    public const string APPStoreURL = "https://itunes.apple.com/tw/app/apple-store/id000000000?mt=8";

    public const string GooglePlayURL = "https://play.google.com/store/apps/details?id=com.example.game";

    // atlas path
    public const string ClipPanelAtlasPath = "Atlas/Clip/clip atlas";

    /// <summary>
    /// {atlas} is a named token, like {region} in EULAPath and {animation} in AnimationPath;
    /// string.Format throws on such tokens, so they are filled with Replace, whereas UltimatePath
    /// and PokeAtlasPath use the index placeholder {0}.
    /// </summary>
    public const string ChessmanAtlasPath = "Atlas/Chessman/{atlas}";

    public const string CommonAtlasPath = "Atlas/Common/common atlas";

    public const string ComponentIconAtlasPath = "Atlas/ComponentIcon/component atlas";

    public const string LobbyAtlasPath = "Atlas/Lobby/lobby atlas";

    public const string LobbyAtlas3Path = "Atlas/Lobby/lobby atlas 3";

    public const string DetailAtlasPath = "Atlas/Detail/detail atlas";

    // free texture path
    public const string AvatarPath = "Avatar/{0}";

    /// <summary>
    /// string.Format(UltimatePath, 3) gives "Atlas/Ultimate/skill animation 3".
    /// </summary>
    public const string UltimatePath = "Atlas/Ultimate/skill animation {0}";

    public const string PokeAtlasPath = "Atlas/Poke/{0}/poke atlas";

    public const string ChessmanNumberFontPath = "Atlas/Common/chessman number font";

    // label font
    public const string L10nFontPath = "L10n/Common/l10n font";

    public const string L10nFont48Path = "L10n/Common/l10n font 48";

    public const string L10nFontUnicode24Path = "L10n/Common/l10n font unicode 24";

    // animation path
    public const string AnimationPath = "Animations/{animation}";

    public const string ChessmanPath = "Chessman";

    public const string DisplayChessmanPath = "Display Chessman";

    // depth
    public const int DCClipPanelDepth = 5;

    /// <summary>
    /// A negative depth keeps the pass button beneath widgets at 0 and above; PassButtonFocusDepth
    /// of 30 lifts it over OtherButtonDepth's 20.
    /// </summary>
    public const int PassButtonDepth = -20;

    public const int PassButtonFocusDepth = 30;

    public const int OtherButtonDepth = 20;

    /// <summary>
    /// Skill dialog parts rise by one from 50 to 55, so each later field draws over the one before
    /// it, ending with the border on top.
    /// </summary>
    public const int SkillDialogDepth = 50;

    public const int SkillBackgroundDepth = 51;

    public const int SkillIconDepth = 52;

    public const int SkillSPIconDepth = 53;

    public const int SkillSPLabelDepth = 54;

    public const int SkillBorderDepth = 55;

    /// <summary>
    /// Every chessman band uses the same seven-layer order, background through mask, on bases 0,
    /// 10, 20, 30 and 205; the bands never overlap, so a piece's mask in one band stays under the
    /// background of the next.
    /// </summary>
    public const int Chessman3BackgroundDepth = 0;

    public const int Chessman3SpriteDepth = 1;

    public const int Chessman3EffectDepth = 2;

    public const int Chessman3BorderDepth = 3;

    public const int Chessman3IconDepth = 4;

    public const int Chessman3LabelDepth = 5;

    public const int Chessman3MaskDepth = 6;

    public const int ChessmanBackgroundDepth = 10;

    public const int ChessmanSpriteDepth = 11;

    public const int ChessmanEffectDepth = 12;

    public const int ChessmanBorderDepth = 13;

    public const int ChessmanIconDepth = 14;

    public const int ChessmanLabelDepth = 15;

    public const int ChessmanMaskDepth = 16;

    public const int ChessmanMovingBackgroundDepth = 20;

    public const int ChessmanMovingSpriteDepth = 21;

    public const int ChessmanMovingEffectDepth = 22;

    public const int ChessmanMovingBorderDepth = 23;

    public const int ChessmanMovingIconDepth = 24;

    public const int ChessmanMovingLabelDepth = 25;

    public const int ChessmanMovingMaskDepth = 26;

    public const int ChessmanAttackBackgroundDepth = 30;

    public const int ChessmanAttackSpriteDepth = 31;

    public const int ChessmanAttackEffectDepth = 32;

    public const int ChessmanAttackBorderDepth = 33;

    public const int ChessmanAttackIconDepth = 34;

    public const int ChessmanAttackLabelDepth = 35;

    public const int ChessmanAttackMaskDepth = 36;

    /// <summary>
    /// Starting at 205 puts this band above the dialog layers 201 to 204, and its icon at 209 and
    /// label at 210 also pass DialogTextDepth's 207.
    /// </summary>
    public const int ChessmanTopBackgroundDepth = 205;

    public const int ChessmanTopSpriteDepth = 206;

    public const int ChessmanTopEffectDepth = 207;

    public const int ChessmanTopBorderDepth = 208;

    public const int ChessmanTopIconDepth = 209;

    public const int ChessmanTopLabelDepth = 210;

    public const int ChessmanTopMaskDepth = 211;

    /// <summary>
    /// Castle sits at 0, level with Chessman3BackgroundDepth, and moving or taken castles use 16,
    /// the same value as ChessmanMaskDepth.
    /// </summary>
    public const int CastleDepth = 0;

    public const int CastleMovingDepth = 16;

    public const int CastleTakenDepth = 16;

    /// <summary>
    /// Chest layers fill 40 to 49, above the attack band's top of 36, with each moving layer placed
    /// five above its still counterpart, so 40 becomes 45 and 44 becomes 49.
    /// </summary>
    public const int ChestBorderDepth = 40;

    public const int ChestShadowDepth = 41;

    public const int ChestSpriteDepth = 42;

    public const int ChestGlowDepth = 43;

    public const int ChestBorderGlowDepth = 44;

    public const int ChestMovingBorderDepth = 45;

    public const int ChestMovingShadowDepth = 46;

    public const int ChestMovingSpriteDepth = 47;

    public const int ChestMovingGlowDepth = 48;

    public const int ChestMovingBorderGlowDepth = 49;

    /// <summary>
    /// ChestLightDepth, ChestShineDepth and FlagDepth all equal 50, the same as SkillDialogDepth;
    /// EffectDepth 54 and NumberDepth 55 match SkillSPLabelDepth and SkillBorderDepth.
    /// </summary>
    public const int ChestLightDepth = 50;

    public const int ChestShineDepth = 50;

    public const int FlagDepth = 50;

    public const int EffectDepth = 54;

    public const int NumberDepth = 55;

    public const int ResultMaskDepth = 91;

    public const int ResultBackingDepth = 92;

    public const int ResultLineDepth = 93;

    public const int ResultStarDepth = 94;

    public const int ResultLightDepth = 95;

    public const int ResultCaptionDepth = 96;

    /// <summary>
    /// BFLabelMaskDepth and BFKanbanDepth use 201 and 202, the same values as DialogMaskDepth and
    /// DialogCornerDepth.
    /// </summary>
    public const int BFLabelMaskDepth = 201;

    public const int BFKanbanDepth = 202;

    public const int DialogMaskDepth = 201;

    /// <summary>
    /// C# resolves const references regardless of declaration order, so this reads
    /// DialogCornerDepth declared below and equals 202.
    /// </summary>
    public const int DialogBackgroundDepth = Constants.DialogCornerDepth;

    public const int DialogCornerDepth = 202;

    public const int DialogBackground2Depth = 203;

    /// <summary>
    /// Tied to ChessmanTopBackgroundDepth, so changing that constant moves this one with it; both
    /// are 205.
    /// </summary>
    public const int DialogBackground3Depth = Constants.ChessmanTopBackgroundDepth;

    public const int DialogBorderDepth = 204;

    public const int DialogButtonDepth = 206;

    public const int DialogTextDepth = 207;

    public const int LobbyButtonDepth = 0;

    public const int LobbyButtonTagDepth = 1;

    public const int LobbyButtonLabelDepth = 2;

    public const int LobbyButtonMaskDepth = 3;

    // z
    public const float NormalZ = 0f;

    /// <summary>
    /// Z offsets step down from NormalZ 0 to -10 for effects, -100 for masks and -200 for mask
    /// labels.
    /// </summary>
    public const float FXZ = -10f;

    public const float MaskZ = -100f;

    public const float MaskLabelZ = -200f;

    // color
    public static Color DamageColor = new Color((200f / 255f), 0, 0, 1);

    /// <summary>
    /// Colors are static fields rather than const because Color is a struct, which C# cannot
    /// declare const; DamageColor above has a red of 200/255, about 0.784.
    /// </summary>
    public static Color CriticalColor = new Color(1, 1, 0, 1);

    public static Color NormalColor = new Color(1, 1, 1, 1);

    public static Color PositiveColor = new Color(0.533f, 1f, 0.325f, 1f);

    public static Color NegativeColor = new Color(1f, 0.651f, 0.549f, 1f);

    public static Color FullSPColor = new Color(0f, 0.898f, 0.867f, 1f);

    /// <summary>
    /// Same value as PositiveColor; the warning red of 1, 0.047, 0 is shared by
    /// ChessmanLabelWarningColor, CompanionStrangerColor and SmeltCostWarningColor.
    /// </summary>
    public static Color ChessmanLabelMarkedColor = new Color(0.533f, 1f, 0.325f, 1f);

    public static Color ChessmanLabelWarningColor = new Color(1f, 0.047f, 0f, 1f);

    public static Color CompanionFriendColor = new Color(1f, 0.886f, 0.255f, 1f);

    public static Color CompanionStrangerColor = new Color(1f, 0.047f, 0f, 1f);

    public static Color SmeltCostColor = new Color(0.173f, 0.075f, 0f, 1f);

    public static Color SmeltCostWarningColor = new Color(1f, 0.047f, 0f, 1f);

    // other
    public const float GameSpeedDefault = 1.7f;

    /// <summary>
    /// The fast speed of 2 is about 1.18 times GameSpeedDefault's 1.7.
    /// </summary>
    public const float GameSpeedFast = 2f;

    public const float PageFadingDuration = 1f;

    public const float ActionAreaShowDuration = 0.2f;

    public const float FallingChessmanDuration = 0.6f;

    /// <summary>
    /// As a const, this true is copied at compile time into each place that reads it, so code in
    /// other assemblies keeps the old value until rebuilt.
    /// </summary>
    public const bool EnableL10nDialog = true;

    // default
    public const string DefaultIconName = "action fireball";

    // DCLevel chessman army
    public const int MaxTeamNumber = 20;

    public const int MaxSellNumber = 10;

    public const int SmeltNumber = 5;

    public const int tipsCount = 20;

    public const int teamRemindNumber = 5;

    public const int PokeGameNumber = 25; // max

    //event name
    public const string EventShowDetail = "show detail info";

    /// <summary>
    /// Event names match only as exact text, spaces and case included.
    /// </summary>
    public const string OnUnitPositionChange = "on unit position change";

    public const string HeroIdleEventName = "heroIdle";

    public const string DungeonStartEventName = "dungeonStart";

    public const string BattleStartEventName = "battleStart";

    public const string EndOfBattleStartEventName = "endOfBattleStart";

    public const string DeathAnimation = "death animation";

    /// <summary>
    /// PurchaseFailed and PurchaseFailedGP below share the text PurchaseFailed, so anything keyed
    /// on that string cannot tell them apart.
    /// </summary>
    public const string PurchaseAwaitingConfirmation = "PurchaseAwaitingConfirmation";
    public const string PurchaseSuccessful = "PurchaseSuccessful";
    public const string PurchaseFailed = "PurchaseFailed";
    public const string PurchaseCancelled = "PurchaseCancelled";
    public const string PurchaseCompleteWithError = "PurchaseCompleteWithError";
    public const string PurchaseNeedTryAgain = "PurchaseNeedTryAgain";

    /// <summary>
    /// The value BillingCheckedFinish differs from the constant's name, so search by value when
    /// tracing where this string is used.
    /// </summary>
    public const string PurchaseBillingCheckFinishedGP = "BillingCheckedFinish";
    public const string PurchaseQuerySucceededGP = "PurchaseQuerySucceeded";
    public const string PurchaseQueryFailedGP = "PurchaseQueryFailed";
    public const string PurchaseFindNotConsumeItemGP = "PurchaseFindNotConsumeItem";
    public const string PurchaseValidGP = "PurchaseValid";
    public const string PurchaseInvalidGP = "PurchaseInvalid";
    public const string PurchaseNeedValidateAgainGP = "PurchaseNeedValidateAgain";
    public const string PurchaseConsumeSucceededGP = "PurchaseConsumeSucceeded";
    public const string PurchaseConsumeFailedGP = "PurchaseConsumeFailed";
    public const string PurchaseSucceededGP = "PurchaseSucceeded";
    public const string PurchaseFailedGP = "PurchaseFailed";
}
