namespace JRDBer4TF.Services.Common;

/// <summary>
/// JRDBのTYファイル、前三年のTYファイルの中のユーザーが追加したすべてのマークの内容項目定義された返し値
/// </summary>
public enum TyIndex
{
    /// <summary>
    /// Items from TY files; values follow declaration order.
    /// </summary>
    OddsIndex,          // オッズ指数
    PaddockIndex,       // パドック指数
    LastTotalIndex      // 最終総合指数
}
