namespace JRDBer4TF.Services.Common;

/// <summary>
/// JRDBのKYファイル、前三年のKYファイルの中のユーザーが追加したすべてのマークの内容項目定義された返し値
/// </summary>
public enum KyIndex
{
    /// <summary>
    /// Items the user can choose from KY files; names follow the service's field names.
    /// </summary>
    Idm,                    // IDM
    JockeyIndex,            // 騎手指数
    InformationIndex,       // 情報指数
    TotalIndex,             // 総合指数
    PopularIndex,           // 人気指数
    TrainingIndex,          // 調教指数
    StableIndex,            // 厩舎指数
    GekisoIndex,            // 激走指数
    TenkaiFirstIndex,       // 展開指数（序盤）
    TenkaiPaceIndex,        // 展開指数（中盤）
    TenkaiLastIndex,        // 展開指数（終盤）
    TenkaiPositionIndex,    // 展開指数（ゴール）
    MankenIndex,            // 万券指数
    /// <summary>
    /// Declaration order sets the underlying values, so new items go at the end.
    /// </summary>
    HorseStartIndex         // 馬連指数
}
