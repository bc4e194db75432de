/*
 * Parses one fixed-width SK record into the race key, a holding key, the horse number, six
 * special-note codes, a race comment and a bit code. Fields are read through CommonData's JVstring
 * at 1-based positions.
 */
namespace JRDBer4TF.Services.JRDBData;

/// <summary>
/// SKデータ（成績拡張データ）。
/// SKB形式の固定長レコードを1頭分のデータとして読み込む。位置は1始まりのバイト位置。
/// </summary>
public class SkData : CommonData
{
    private const int PositionJrdbRaceKey = 1;
    private const int PositionHorseNumber = 9;
    private const int PositionSpecialNoteCodes = 27;
    private const int PositionRaceComment = 210;
    private const int PositionBitCode = 250;

    private const int LengthJrdbRaceKey = 8;
    private const int LengthHorseNumber = 2;
    private const int LengthSpecialNoteCode = 3;
    private const int LengthRaceComment = 40;
    private const int LengthBitCode = 3;

    /// <summary>特記コードの数</summary>
    private const int SpecialNoteCodesAmount = 6;

    /// <summary>TFJV用レースキー</summary>
    public string JraRaceKey { get; }
    /// <summary>開催キー</summary>
    public string JraHoldingKey { get; }
    /// <summary>馬番</summary>
    public int HorseNumber { get; }
    /// <summary>特記コード（6個）</summary>
    public string[] SpecialNoteCodes { get; }
    /// <summary>レースコメント</summary>
    public string RaceComment { get; }
    /// <summary>馬具（ハミ）コード</summary>
    public string BitCode { get; }

    /// <summary>
    ///  SKデータを処理するクラスのコンストラクタ
    /// </summary>
    /// <param name="filename">ファイル名（年を取り出す）</param>
    /// <param name="record">1頭分のレコード</param>
    public SkData(string filename, string record)
    {
        JraRaceKey = ChangeRaceKey(filename, JVstring(record, PositionJrdbRaceKey, LengthJrdbRaceKey));
        // Dropping the last two characters of the race key gives the key that groups the races of
        // one holding into a single output file in TargetModel.
        JraHoldingKey = JraRaceKey[..^2];
        // int.Parse throws FormatException if the two-byte field is not a number.
        HorseNumber = int.Parse(JVstring(record, PositionHorseNumber, LengthHorseNumber));
        // 特記コードは3バイトずつ6個並ぶ
        SpecialNoteCodes = [.. Enumerable.Range(0, SpecialNoteCodesAmount)
            .Select(i => JVstring(record, PositionSpecialNoteCodes + i * LengthSpecialNoteCode, LengthSpecialNoteCode))];
        // The six special-note codes start at 27, 30, 33, 36, 39 and 42, so they end at byte 44.
        // The race comment starts at 210 and spans 40 bytes, and the bit code follows at 250.
        RaceComment = JVstring(record, PositionRaceComment, LengthRaceComment);
        BitCode = JVstring(record, PositionBitCode, LengthBitCode);
    }
}
