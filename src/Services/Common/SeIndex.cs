namespace JRDBer4TF.Services.Common;

/// <summary>
/// JRDBのSEファイル(調教部分)、前三年のSEファイルの中のユーザーが追加したすべての指標の内容項目定義された返し値
/// </summary>
public enum SeIndex
{
    /// <summary>
    /// Index items selectable from SE files, recent and past three years.
    /// </summary>
    Idm,                        // IDM
    Soten,                      // 素点
    Babasa,                     // 馬場差
    RacePace,                   // ペース
    Deokure,                    // 出遅れ
    /// <summary>
    /// The comments on Position and Furi are not the names' literal meaning; check the converter's
    /// use before relying on them.
    /// </summary>
    Position,                   // 不利
    Furi,                       // 不利位置
    FirstFuri,                  // 序盤不利
    MiddleFuri,                 // 道中不利
    LastFuri,                   // 終盤不利
    RaceChosei,                 // レース調整力
    FirstIndex,                 // 道中指数
    LastIndex,                  // 上がり指数
    PaceIndex,                  // ペース指数
    RacePaceIndex,              // レースペース指数
    First3FTime,                // 前3F
    /// <summary>
    /// Values follow declaration order; insert new items only at the end.
    /// </summary>
    Last3FTime,                 // 後3F
}
