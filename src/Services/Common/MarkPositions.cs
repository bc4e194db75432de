/*
 * Names byte offsets 2 through 8, each member's value being its offset.
 */
namespace JRDBer4TF.Services.Common;

/// <summary>
/// JRDBのKYファイルのマークの絶対位置(バイト目位置)
/// </summary>
public enum MarkPositions
{
    Mark02 = 2,
    Mark03 = 3,
    Mark04 = 4,
    Mark05 = 5,
    Mark06 = 6,
    Mark07 = 7,
    Mark08 = 8
}
