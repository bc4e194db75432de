/*
 * Option codes laid out in numbered groups; each group starts at an explicit value and later
 * members count up by one from it.
 */
namespace JRDBer4TF.Services.Settings;

/// <summary>
/// ユーザー設定情報
/// </summary>
public enum Options
{
    NoMark = 0,
    /// <summary>
    /// Values run 11 to 22, ending with KyushaHyokaMark at 22.
    /// </summary>
    TotalMark = 11,
    IdmMark,
    InformationMark,
    JockeyMark,
    StableMark,
    TrainingMark,
    GekisoMark,
    TenkaiMark,
    TenkaiShirushi,
    MankenMark,
    ChokyoYajirushiMark,
    KyushaHyokaMark,

    ChokyoryoHyoka = 31,
    ShiageHenka,

    GoalPositionAndRank = 51,
    GoalPositionKanji,
    GoalPositionRank2Char,

    Last3FPositionAndRank = 54,
    Last3FPositionKanji,
    Last3FPositionRank2Char,

    GaikyuMark = 61,

    GekisoType = 71,
    GekisoTypeAll,

    BataiMark = 81,

    Bit = 91,
    FirstIndexRank,
    LastIndexRank,

    TY_Odds = 101,
    TY_Paddock,
    TY_LastTotal,
    TY_Batai
};
