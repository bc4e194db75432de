namespace JRDBer4TF.Services.Common;

/// <summary>
/// JRDBのCYファイル(調教部分)、前三年のCYファイルの中のユーザーが追加したすべての指標の内容項目定義された返し値
/// </summary>
public enum CyIndex
{
    /// <summary>
    /// Index items taken from CY files, both recent and past three years.
    /// </summary>
    OikiriIndex,        // 追切指数
    ShiagariIndex   // 仕上がり指数
}
