namespace JRDBer4TF.Services.JRDBData;

/// <summary>
/// 文字列タイプ
/// </summary>
internal enum StringType
{
    /// <summary>
    /// Starts at 1 so that zero is not a valid member.
    /// </summary>
    OneKind = 1,
    TwoKinds
}
