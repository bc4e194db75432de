/*
 * Parses one fixed-width TY record into the race and holding keys, horse number, three optional
 * decimal indexes, three one-byte marks and a body code. Fields are read through CommonData's
 * JVstring at 1-based positions.
 */
namespace JRDBer4TF.Services.JRDBData;

/// <summary>
/// TYデータ（直前情報データ）。
/// TYB形式の固定長レコードを1頭分のデータとして読み込む。位置は1始まりのバイト位置。
/// </summary>
public class TyData : CommonData
{
    private const int PositionJrdbRaceKey = 1;
    private const int PositionHorseNumber = 9;
    private const int PositionOddsIndex = 26;
    private const int PositionPaddockIndex = 31;
    private const int PositionLastTotalIndex = 41;
    private const int PositionOddsMark = 95;
    private const int PositionPaddockMark = 96;
    private const int PositionLastTotalMark = 97;
    private const int PositionBodyCode = 98;

    private const int LengthJrdbRaceKey = 8;
    private const int LengthHorseNumber = 2;
    private const int LengthIndex = 5;
    private const int LengthMark = 1;
    private const int LengthBodyCode = 1;

    /// <summary>TFJV用レースキー</summary>
    public string JraRaceKey { get; }
    /// <summary>開催キー</summary>
    public string JraHoldingKey { get; }
    /// <summary>馬番</summary>
    public int HorseNumber { get; }
    /// <summary>オッズ指数</summary>
    public decimal? OddsIndex { get; }
    /// <summary>パドック指数</summary>
    public decimal? PaddockIndex { get; }
    /// <summary>最終総合指数</summary>
    public decimal? LastTotalIndex { get; }
    /// <summary>オッズ印</summary>
    public string OddsMark { get; }
    /// <summary>パドック印</summary>
    public string PaddockMark { get; }
    /// <summary>直前総合印</summary>
    public string LastTotalMark { get; }
    /// <summary>馬体コード</summary>
    public string BodyCode { get; }

    /// <summary>
    ///  TYデータを処理するクラスのコンストラクタ
    /// </summary>
    /// <param name="filename">ファイル名（年を取り出す）</param>
    /// <param name="record">1頭分のレコード</param>
    public TyData(string filename, string record)
    {
        JraRaceKey = ChangeRaceKey(filename, JVstring(record, PositionJrdbRaceKey, LengthJrdbRaceKey));
        // This uses the same holding-key rule as the other record types: the race key minus its
        // last two characters.
        JraHoldingKey = JraRaceKey[..^2];
        // int.Parse throws FormatException if the two-byte horse number field is not a number.
        HorseNumber = int.Parse(JVstring(record, PositionHorseNumber, LengthHorseNumber));

        // 空欄の指数はnullにする
        string wIndex = JVstring(record, PositionOddsIndex, LengthIndex).Trim();
        // decimal.Parse uses the current culture. A non-blank field that is not a number throws
        // FormatException, which ends the parse of the whole file.
        OddsIndex = string.IsNullOrEmpty(wIndex) ? null : decimal.Parse(wIndex);

        // Each index field is five bytes: odds at 26 to 30, paddock at 31 to 35, and last total at
        // 41 to 45.
        wIndex = JVstring(record, PositionPaddockIndex, LengthIndex).Trim();
        PaddockIndex = string.IsNullOrEmpty(wIndex) ? null : decimal.Parse(wIndex);

        wIndex = JVstring(record, PositionLastTotalIndex, LengthIndex).Trim();
        LastTotalIndex = string.IsNullOrEmpty(wIndex) ? null : decimal.Parse(wIndex);

        // The four one-byte fields sit side by side at 95, 96, 97 and 98 and are kept as raw
        // codes. GetMarks in TargetModel maps them to marks through Code.
        OddsMark = JVstring(record, PositionOddsMark, LengthMark);
        PaddockMark = JVstring(record, PositionPaddockMark, LengthMark);
        LastTotalMark = JVstring(record, PositionLastTotalMark, LengthMark);
        BodyCode = JVstring(record, PositionBodyCode, LengthBodyCode);
    }
}
