/*
 * Parses one fixed-width record into typed properties, entirely inside the constructor, so a
 * SeData exists only when every mandatory field of its line parsed. Fields are cut with JVstring
 * using the paired Position and Length constants, whose start positions count from 1. The race key
 * is converted with ChangeRaceKey, which also takes the source file name; both helpers come from
 * CommonData. Identifiers and codes stay strings, the horse number, day and date throw on bad
 * input, and numeric scores become null when their field is blank. Several groups of fields sit
 * back to back, as the constants show.
 */
using Csv;

using JRDBer4TF.Services.JRDBData.Const;

namespace JRDBer4TF.Services.JRDBData;

/// <summary>
/// Properties keep public setters, so values can be changed after construction; JrdbRaceKey and
/// HoldingDaysHex are private and feed only the constructor's own derivations.
/// </summary>
public class SeData : CommonData
{
    // **** データ項目************************ ***対応位置*** データ
    // -------------------- -----------------------------------------
    // 1RACEKEY ************* 1～8 長さ:８ **************************

    /// <summary>位置情報 1 - 8（長さ 8）。要件定義上の区分: Race key.</summary>
    private const int PositionJrdbRaceKey = 1;
    /// <summary>位置情報 9 - 10（長さ 2）。要件定義上の区分: Horse number.</summary>
    private const int PositionHorseNumber = 9;
    /// <summary>位置情報 1 - 2（長さ 2）。要件定義上の区分: Course code.</summary>
    private const int PositionCourseCode = 1;
    /// <summary>位置情報 3 - 4（長さ 2）。要件定義上の区分: Holding year.</summary>
    private const int PositionHoldingYear = 3;
    /// <summary>位置情報 5（長さ 1）。要件定義上の区分: Holding round.</summary>
    private const int PositionHoldingTimes = 5;
    /// <summary>位置情報 6（長さ 1）。要件定義上の区分: Holding day.</summary>
    private const int PositionHoldingDays = 6;
    /// <summary>位置情報 7 - 8（長さ 2）。要件定義上の区分: Race number.</summary>
    private const int PositionRaceNumber = 7;
    /// <summary>Jrdb pedigree number.</summary>
    private const int PositionJrdbPedigreeNumber = 11;
    /// <summary>Holding date.</summary>
    private const int PositionHoldingDate = 19;
    /// <summary>Idm.</summary>
    private const int PositionIdm = 183;
    /// <summary>Raw score.</summary>
    private const int PositionRawScore = 186;
    /// <summary>Course condition difference.</summary>
    private const int PositionCourseConditionDifference = 189;
    /// <summary>Pace.</summary>
    private const int PositionPace = 192;
    /// <summary>Start delay.</summary>
    private const int PositionStartDelay = 195;
    /// <summary>Positioning.</summary>
    private const int PositionPositioning = 198;
    /// <summary>Disadvantage.</summary>
    private const int PositionDisadvantage = 201;
    /// <summary>First disadvantage.</summary>
    private const int PositionFirstDisadvantage = 204;
    /// <summary>Middle disadvantage.</summary>
    private const int PositionMiddleDisadvantage = 207;
    /// <summary>Last disadvantage.</summary>
    private const int PositionLastDisadvantage = 210;
    /// <summary>Adjustment.</summary>
    private const int PositionAdjustment = 213;
    /// <summary>Course position.</summary>
    private const int PositionCoursePosition = 216;
    /// <summary>Rise code.</summary>
    private const int PositionRiseCode = 217;
    /// <summary>Class code.</summary>
    private const int PositionClassCode = 218;
    /// <summary>Batai code.</summary>
    private const int PositionBataiCode = 220;
    /// <summary>Kehai code.</summary>
    private const int PositionKehaiCode = 221;
    /// <summary>Race pace.</summary>
    private const int PositionRacePace = 222;
    /// <summary>Horse pace.</summary>
    private const int PositionHorsePace = 223;
    /// <summary>First index.</summary>
    private const int PositionFirstIndex = 224;
    /// <summary>Last index.</summary>
    private const int PositionLastIndex = 229;
    /// <summary>Pace index.</summary>
    private const int PositionPaceIndex = 234;
    /// <summary>Race pace index.</summary>
    private const int PositionRacePaceIndex = 239;
    /// <summary>First 3furlong time.</summary>
    private const int PositionFirst3FurlongTime = 259;
    /// <summary>Last 3furlong time.</summary>
    private const int PositionLast3FurlongTime = 262;
    /// <summary>Race pace flow.</summary>
    private const int PositionRacePaceFlow = 366;
    /// <summary>Horse pace flow.</summary>
    private const int PositionHorsePaceFlow = 368;
    /// <summary>Course position4 corner.</summary>
    private const int PositionCoursePosition4Corner = 370;



    /// <summary>Length jrdb race key.</summary>
    private const int LengthJrdbRaceKey = 8;
    /// <summary>Length horse number.</summary>
    private const int LengthHorseNumber = 2;
    /// <summary>Length course code.</summary>
    private const int LengthCourseCode = 2;
    /// <summary>Length holding year.</summary>
    private const int LengthHoldingYear = 2;
    /// <summary>Length holding times.</summary>
    private const int LengthHoldingTimes = 1;
    /// <summary>Length holding days.</summary>
    private const int LengthHoldingDays = 1;
    /// <summary>Length race number.</summary>
    private const int LengthRaceNumber = 2;
    /// <summary>Length jrdb pedigree number.</summary>
    private const int LengthJrdbPedigreeNumber = 8;
    /// <summary>Length holding date.</summary>
    private const int LengthHoldingDate = 8;
    /// <summary>Length idm.</summary>
    private const int LengthIdm = 3;
    /// <summary>Length raw score.</summary>
    private const int LengthRawScore = 3;
    /// <summary>Length course condition difference.</summary>
    private const int LengthCourseConditionDifference = 3;
    /// <summary>Length pace.</summary>
    private const int LengthPace = 3;
    /// <summary>Length start delay.</summary>
    private const int LengthStartDelay = 3;
    /// <summary>Length positioning.</summary>
    private const int LengthPositioning = 3;
    /// <summary>Length disadvantage.</summary>
    private const int LengthDisadvantage = 3;
    /// <summary>Length first disadvantage.</summary>
    private const int LengthFirstDisadvantage = 3;
    /// <summary>Length middle disadvantage.</summary>
    private const int LengthMiddleDisadvantage = 3;
    /// <summary>Length last disadvantage.</summary>
    private const int LengthLastDisadvantage = 3;
    /// <summary>Length adjustment.</summary>
    private const int LengthAdjustment = 3;
    /// <summary>Length course position.</summary>
    private const int LengthCoursePosition = 1;
    /// <summary>Length rise code.</summary>
    private const int LengthRiseCode = 1;
    /// <summary>Length class code.</summary>
    private const int LengthClassCode = 2;
    /// <summary>Length batai code.</summary>
    private const int LengthBataiCode = 1;
    /// <summary>Length kehai code.</summary>
    private const int LengthKehaiCode = 1;
    /// <summary>Length race pace.</summary>
    private const int LengthRacePace = 1;
    /// <summary>Length horse pace.</summary>
    private const int LengthHorsePace = 1;
    /// <summary>Length first index.</summary>
    private const int LengthFirstIndex = 5;
    /// <summary>Length last index.</summary>
    private const int LengthLastIndex = 5;
    /// <summary>Length pace index.</summary>
    private const int LengthPaceIndex = 5;
    /// <summary>Length race pace index.</summary>
    private const int LengthRacePaceIndex = 5;
    /// <summary>Length first3furlong time.</summary>
    private const int LengthFirst3FurlongTime = 3;
    /// <summary>Length last3furlong time.</summary>
    private const int LengthLast3FurlongTime = 3;
    /// <summary>Length race pace flow.</summary>
    private const int LengthRacePaceFlow = 2;
    /// <summary>Length horse pace flow.</summary>
    private const int LengthHorsePaceFlow = 2;
    /// <summary>Length course position4 corner.</summary>
    private const int LengthCoursePosition4Corner = 1;

    // プロパティ
    /// <summary>TFJV用レースキー</summary>
    public string JraRaceKey { get; set; }
    /// <summary>レースキー</summary>
    private string JrdbRaceKey { get; set; }
    /// <summary>開催キー</summary>
    public string JraHoldingKey { get; set; }
    /// <summary>競馬場省略名</summary>
    public string CourseName { get; set; }
    /// <summary>開催回（年）</summary>
    public string HoldingYear { get; set; }
    /// <summary>開催回（場）</summary>
    public string HoldingTimes { get; set; }
    /// <summary>開催回（日）</summary>
    public string HoldingDays { get; set; }
    /// <summary>開催回（日）の16進数</summary>
    private string HoldingDaysHex { get; set; }
    /// <summary>レース番号</summary>
    public string RaceNumber { get; set; }
    /// <summary>馬番</summary>
    public int HorseNumber { get; set; }
    /// <summary>血統登録番号</summary>
    public string JrdbPedigreeNumber { get; set; }
    /// <summary>開催年月日</summary>
    public DateOnly HoldingDate { get; set; }
    /// <summary>IDM</summary>
    public int? Idm { get; set; }
    /// <summary>素点</summary>
    public int? RawScore { get; set; }
    /// <summary>コース・コンディション差</summary>
    public int? CourseConditionDifference { get; set; }
    /// <summary>ペース</summary>
    public int? Pace { get; set; }
    /// <summary>スタート指数</summary>
    public int? StartDelay { get; set; }
    /// <summary>位置取り指数</summary>
    public int? Positioning { get; set; }
    /// <summary>不利</summary>
    public int? Disadvantage { get; set; }
    /// <summary>前不利</summary>
    public int? FirstDisadvantage { get; set; }
    /// <summary>中不利</summary>
    public int? MiddleDisadvantage { get; set; }
    /// <summary>後不利</summary>
    public int? LastDisadvantage { get; set; }
    /// <summary>レース間調整</summary>
    public int? Adjustment { get; set; }

    /// <summary>コース取り</summary>
    public string CoursePosition { get; set; }
    /// <summary>上昇度コード</summary>
    public string RiseCode { get; set; }
    /// <summary>クラスコード</summary>
    public string ClassCode { get; set; }
    /// <summary>馬体コード</summary>
    public string BataiCode { get; set; }
    /// <summary>気性コード値</summary>
    public string KehaiCode { get; set; }
    /// <summary>レースＰ</summary>
    public string RacePace { get; set; }
    /// <summary>馬Ｐ</summary>
    public string HorsePace { get; set; }
    /// <summary>前３Ｆ指数</summary>
    public decimal? FirstIndex { get; set; }
    /// <summary>後３Ｆ指数</summary>
    public decimal? LastIndex { get; set; }
    /// <summary>脚質指数</summary>
    public decimal? PaceIndex { get; set; }
    /// <summary>レースＰ指数</summary>
    public decimal? RacePaceIndex { get; set; }
    /// <summary>前３Ｆタイム</summary>
    public decimal? First3FurlongTime { get; set; }
    /// <summary>後３Ｆタイム</summary>
    public decimal? Last3FurlongTime { get; set; }
    /// <summary>レースＰ(流れ)</summary>
    public string RacePaceFlow { get; set; }
    /// <summary>馬Ｐ(流れ)</summary>
    public string HorsePaceFlow { get; set; }
    /// <summary>コース取り(4コーナー)</summary>
    public string CoursePosition4Corner { get; set; }

    /// <summary>
    /// Nothing here catches exceptions: a bad horse number, hex day, date or non-blank numeric
    /// field throws out of the constructor and no instance is created. Statements run top to
    /// bottom, and several later fields are derived from earlier ones.
    /// </summary>
    public SeData(string filename, string record)
    {
        // レースキー
        JrdbRaceKey = JVstring(record, PositionJrdbRaceKey, LengthJrdbRaceKey);
        // Must run before the next line, which slices this converted key; filename is used only
        // here.
        JraRaceKey = ChangeRaceKey(filename, JrdbRaceKey);
        // Takes JraRaceKey.Length - 2 characters from position 1, leaving off the converted key's
        // last two characters; a key shorter than two characters gives a negative length.
        JraHoldingKey = JVstring(JraRaceKey, 1, JraRaceKey.Length - 2);
        // Unlike the score fields below, the horse number is not checked for blank: int.Parse
        // accepts " 5" as 5 but throws on an all-space field.
        HorseNumber = int.Parse(JVstring(record, PositionHorseNumber, LengthHorseNumber));
        // Only the mapped short name is kept; the two-character course code itself is not stored.
        CourseName = Code.GetCourseShortName(
            JVstring(record, PositionCourseCode, LengthCourseCode)
        );
        // Year and round stay as raw digits, with no century added.
        HoldingYear = JVstring(record, PositionHoldingYear, LengthHoldingYear);
        HoldingTimes = JVstring(record, PositionHoldingTimes, LengthHoldingTimes);
        HoldingDaysHex = JVstring(record, PositionHoldingDays, LengthHoldingDays);
        // The single hex digit becomes a two-digit decimal string, so "a" gives "10" and "3" gives
        // "03"; a non-hex character makes Convert.ToInt32 throw, while HoldingDaysHex keeps the
        // original digit.
        HoldingDays = Convert.ToInt32(HoldingDaysHex, 16).ToString("00");
        // Race and pedigree numbers stay raw strings, so their leading zeros are preserved.
        RaceNumber = JVstring(record, PositionRaceNumber, LengthRaceNumber);
        JrdbPedigreeNumber = JVstring(record, PositionJrdbPedigreeNumber, LengthJrdbPedigreeNumber);
        // The eight characters from position 19 must form an exact yyyyMMdd date; blanks or an
        // impossible date throw FormatException.
        HoldingDate = DateOnly.ParseExact(
            JVstring(record, PositionHoldingDate, LengthHoldingDate), "yyyyMMdd");
        // Trimming first makes an all-space field empty, which yields null; otherwise int.Parse
        // reads a signed integer, so " 85" gives 85 and "-5 " gives -5. This field covers 183–185.
        string wValue = JVstring(record, PositionIdm, LengthIdm).Trim();
        Idm = string.IsNullOrEmpty(wValue) ? null : int.Parse(wValue);
        
        // Positions 186–188. Each three-character score field starts three after the previous one,
        // from 183 up to 213, so together they form one contiguous block ending at 215.
        wValue = JVstring(record, PositionRawScore, LengthRawScore).Trim();
        RawScore = string.IsNullOrEmpty(wValue) ? null : int.Parse(wValue);
        
        // Positions 189–191; a signed value such as "-12" fits the width and parses to -12.
        wValue = JVstring(record, PositionCourseConditionDifference, LengthCourseConditionDifference).Trim();
        CourseConditionDifference = string.IsNullOrEmpty(wValue) ? null : int.Parse(wValue);
        
        // Positions 192–194.
        wValue = JVstring(record, PositionPace, LengthPace).Trim();
        Pace = string.IsNullOrEmpty(wValue) ? null : int.Parse(wValue);
        
        // Positions 195–197; a non-blank field that is not an integer makes int.Parse throw.
        wValue = JVstring(record, PositionStartDelay, LengthStartDelay).Trim();
        StartDelay = string.IsNullOrEmpty(wValue) ? null : int.Parse(wValue);
        
        // Positions 198–200.
        wValue = JVstring(record, PositionPositioning, LengthPositioning).Trim();
        Positioning = string.IsNullOrEmpty(wValue) ? null : int.Parse(wValue);
        
        // Positions 201–203; the three disadvantage fields that follow start at 204, 207 and 210.
        wValue = JVstring(record, PositionDisadvantage, LengthDisadvantage).Trim();
        Disadvantage = string.IsNullOrEmpty(wValue) ? null : int.Parse(wValue);
        
        wValue = JVstring(record, PositionFirstDisadvantage, LengthFirstDisadvantage).Trim();
        FirstDisadvantage = string.IsNullOrEmpty(wValue) ? null : int.Parse(wValue);
        
        wValue = JVstring(record, PositionMiddleDisadvantage, LengthMiddleDisadvantage).Trim();
        MiddleDisadvantage = string.IsNullOrEmpty(wValue) ? null : int.Parse(wValue);
        
        wValue = JVstring(record, PositionLastDisadvantage, LengthLastDisadvantage).Trim();
        LastDisadvantage = string.IsNullOrEmpty(wValue) ? null : int.Parse(wValue);
        
        // Positions 213–215, the last three-character field; the next field at 216 is a single
        // character.
        wValue = JVstring(record, PositionAdjustment, LengthAdjustment).Trim();
        Adjustment = string.IsNullOrEmpty(wValue) ? null : int.Parse(wValue);

        // These code fields are stored untrimmed, so a blank code stays as spaces rather than
        // becoming null. They fill 216 to 223 with no gaps, with the class code taking the two
        // characters 218–219.
        CoursePosition = JVstring(record, PositionCoursePosition, LengthCoursePosition);
        RiseCode = JVstring(record, PositionRiseCode, LengthRiseCode);
        ClassCode = JVstring(record, PositionClassCode, LengthClassCode);
        BataiCode = JVstring(record, PositionBataiCode, LengthBataiCode);
        KehaiCode = JVstring(record, PositionKehaiCode, LengthKehaiCode);
        RacePace = JVstring(record, PositionRacePace, LengthRacePace);
        HorsePace = JVstring(record, PositionHorsePace, LengthHorsePace);

        // The five-character index fields at 224, 229, 234 and 239 run back to back up to 243.
        // decimal.Parse keeps any decimal point in the text, and a blank field gives null.
        wValue = JVstring(record, PositionFirstIndex, LengthFirstIndex).Trim();
        FirstIndex = string.IsNullOrEmpty(wValue) ? null : decimal.Parse(wValue);
        
        wValue = JVstring(record, PositionLastIndex, LengthLastIndex).Trim();
        LastIndex = string.IsNullOrEmpty(wValue) ? null : decimal.Parse(wValue);
        
        wValue = JVstring(record, PositionPaceIndex, LengthPaceIndex).Trim();
        PaceIndex = string.IsNullOrEmpty(wValue) ? null : decimal.Parse(wValue);
        
        wValue = JVstring(record, PositionRacePaceIndex, LengthRacePaceIndex).Trim();
        // Positions 244–258, between this field and the first three-furlong time, are not read.
        RacePaceIndex = string.IsNullOrEmpty(wValue) ? null : decimal.Parse(wValue);
        
        wValue = JVstring(record, PositionFirst3FurlongTime, LengthFirst3FurlongTime).Trim();
        // The three digits are divided by 10, so "355" becomes 35.5. This field covers 259–261 and
        // the next one 262–264.
        First3FurlongTime = string.IsNullOrEmpty(wValue) ? null : decimal.Parse(wValue) / 10;
        
        wValue = JVstring(record, PositionLast3FurlongTime, LengthLast3FurlongTime).Trim();
        // Same division by 10; positions 265–365 after this field are not read.
        Last3FurlongTime = string.IsNullOrEmpty(wValue) ? null : decimal.Parse(wValue) / 10;

        // The two-character flow fields at 366–367 and 368–369, and the one-character corner field
        // at 370, are kept raw and untrimmed.
        RacePaceFlow = JVstring(record, PositionRacePaceFlow, LengthRacePaceFlow);
        HorsePaceFlow = JVstring(record, PositionHorsePaceFlow, LengthHorsePaceFlow);
        CoursePosition4Corner = JVstring(record, PositionCoursePosition4Corner, LengthCoursePosition4Corner);
    }
}
