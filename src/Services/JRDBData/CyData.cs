/*
 * Parses one fixed-width CY record into typed properties, doing all of the work in the
 * constructor. Each field is cut out by JVstring using a 1-origin byte position and a byte length,
 * so positions count Shift_JIS bytes and a two-byte character takes two positions. The JRDB race
 * key in bytes 1-8 is turned by ChangeRaceKey into the JRA race key, with the file name supplying
 * the year, and the holding key is then derived from that. Blank numeric and date fields become
 * null, while malformed values, or a record too short to reach a field's start, make the
 * constructor throw.
 */
namespace JRDBer4TF.Services.JRDBData;

public class CyData : CommonData
{
    

    /// <summary>
    /// Positions are 1-origin byte offsets into the record; the date group below re-reads slices of
    /// the 8-byte race key in bytes 1-8 instead of separate fields.
    /// </summary>
    private const int PositionJrdbRaceKey = 1;
    private const int PositionHorseNumber = 9;

    // 日付関連
    private const int PositionCourseCode = 1;
    private const int PositionHoldingYear = 3;
    private const int PositionHoldingTimes = 5; //開催回はそのまま
    private const int PositionHoldingDays = 6; //開催日は16進数で格納されているので、10進に戻す必要がある
    private const int PositionRaceNumber = 7;

    // トレーニング関連
    private const int PositionTrainingType = 11;
    /// <summary>
    /// Each position equals the previous position plus its length (for example 30 + 3 = 33 and 38 +
    /// 40 = 78), so the training fields run without gaps from byte 11 to byte 91.
    /// </summary>
    private const int PositionTrainingCourseType = 13;
    private const int PositionTrainingCourseTypeSlope = 14;
    private const int PositionTrainingCourseTypeWood = 16;
    private const int PositionTrainingCourseTypeDirt = 18;
    private const int PositionTrainingCourseTypeTurf = 20;
    private const int PositionTrainingCourseTypePool = 22;
    private const int PositionTrainingCourseTypeJump = 24;
    private const int PositionTrainingCourseTypePolyTrack = 26;
    private const int PositionTrainingDistanceType = 28;
    private const int PositionTrainingFocusType = 29;
    private const int PositionFinalPieceOfWorkIndex = 30;
    private const int PositionFinishUpIndex = 33;
    private const int PositionTrainingAmountEvaluation = 36;
    private const int PositionFinishUpIndexChange = 37;
    private const int PositionTrainingComment = 38;
    private const int PositionTrainingCommentDate = 78;
    private const int PositionTrainingEvaluation = 86;
    private const int PositionLastWeekPieceOfWorkIndex = 87;
    private const int PositionLastWeekPieceOfWorkCourse = 90;

    /// <summary>
    /// Lengths are byte counts, paired by name with the position constants above.
    /// </summary>
    private const int LengthJrdbRaceKey = 8;
    private const int LengthHorseNumber = 2;
    private const int LengthCourseCode = 2;
    private const int LengthHoldingYear = 2;
    private const int LengthHoldingTimes = 1;
    private const int LengthHoldingDays = 1;
    private const int LengthRaceNumber = 2;
    private const int LengthTrainingType = 2;
    private const int LengthTrainingCourseType = 1;
    private const int LengthTrainingCourseTypeSlope = 2;
    private const int LengthTrainingCourseTypeWood = 2;
    private const int LengthTrainingCourseTypeDirt = 2;
    private const int LengthTrainingCourseTypeTurf = 2;
    private const int LengthTrainingCourseTypePool = 2;
    private const int LengthTrainingCourseTypeJump = 2;
    private const int LengthTrainingCourseTypePolyTrack = 2;

    private const int LengthTrainingDistanceType = 1;
    private const int LengthTrainingFocusType = 1;

    // 最終追い切りの時計指数
    private const int LengthFinalPieceOfWorkIndex = 3;

    // 時計指数
    private const int LengthFinishUpIndex = 3;

    private const int LengthTrainingAmountEvaluation = 1;

    // 最終追い切り指数の上昇方
    private const int LengthFinishUpIndexChange = 1;

    /// <summary>
    /// Forty bytes hold at most twenty double-byte Shift_JIS characters.
    /// </summary>
    private const int LengthTrainingComment = 40;
    private const int LengthTrainingCommentDate = 8;
    private const int LengthTrainingEvaluation = 1;

    // 先週追い切りの時計指数
    private const int LengthLastWeekPieceOfWorkIndex = 3;

    // 先週追い切りのコース
    private const int LengthLastWeekPieceOfWorkCourse = 2;

    // 改行コードは特に不要のため、作ってません

    public string JraRaceKey { get; }
    /// <summary>
    /// The raw 8-byte key is kept private; callers see only the converted JraRaceKey.
    /// </summary>
    private string JrdbRaceKey { get; }
    public string JraHoldingKey { get; }
    public string CourseName { get; }
    public string HoldingYear { get; }
    public string HoldingTimes { get; }
    public string HoldingDays { get; set; }
    /// <summary>
    /// Keeps the single raw hex digit, while HoldingDays exposes its two-digit decimal form.
    /// </summary>
    private string HoldingDaysHex { get; set; }
    public string RaceNumber { get ; set; }
    public int HorseNumber { get; set; }
    public string TrainingType { get; set; }
    public string TrainingCourseType { get; set; }
    public string TrainingCourseTypeSlope { get; set; }
    public string TrainingCourseTypeWood { get; set; }
    public string TrainingCourseTypeDirt { get; set; }
    public string TrainingCourseTypeTurf { get; set; }
    public string TrainingCourseTypePool { get; set; }
    public string TrainingCourseTypeJump { get; set; }
    public string TrainingCourseTypePolyTrack { get; set; }
    public string TrainingDistanceType { get; set; }
    public string TrainingFocusType { get; set; }
    public int? FinalPieceOfWorkIndex { get; set; }
    public int? FinishUpIndex { get; set; }
    public string TrainingAmountEvaluation { get; set; }
    public string FinishUpIndexChange { get; set; }
    public string TrainingComment { get; set; }
    public DateOnly? TrainingCommentDate { get; set; }
    public string TrainingEvaluation { get; set; }
    public int? LastWeekPieceOfWorkIndex { get; set; }
    public string LastWeekPieceOfWorkCourse { get; set; }

    /// <summary>
    ///  CYデータを処理するクラスのコンストラクタ
    /// </summary>
    /// <param name="filename"></param>
    /// <param name="record"></param>
    public CyData(string filename, string record)
    {
        // レースキー関連の処理
        JrdbRaceKey = JVstring(record, PositionJrdbRaceKey, LengthJrdbRaceKey);
        // ChangeRaceKey takes the year digits from characters 4-5 of the file name without
        // extension, so a name shorter than five characters throws; for example, key "05252a11"
        // with file "CYB250101" gives "202505021011".
        JraRaceKey = ChangeRaceKey(filename, JrdbRaceKey);
        // Drops the final two characters, which are the race number: "202505021011" becomes
        // "2025050210".
        JraHoldingKey = JVstring(JraRaceKey, 1, JraRaceKey.Length - 2);

        // 日付情報
        CourseName = Code.GetCourseShortName(JVstring(record, PositionCourseCode, LengthCourseCode));
        // This year comes from the record itself, independent of the file-name year used in
        // JraRaceKey.
        HoldingYear = JVstring(record, PositionHoldingYear, LengthHoldingYear);
        HoldingTimes = JVstring(record, PositionHoldingTimes, LengthHoldingTimes);
        HoldingDaysHex = JVstring(record, PositionHoldingDays, LengthHoldingDays);
        // Base-16 conversion padded to two digits: "a" gives "10" and "3" gives "03"; a non-hex
        // character throws FormatException.
        HoldingDays = Convert.ToInt32(HoldingDaysHex, 16).ToString("00");
        RaceNumber = JVstring(record, PositionRaceNumber, LengthRaceNumber);

        // Unlike the index fields, there is no blank check here, so a blank or non-numeric horse
        // number throws.
        HorseNumber = int.Parse(JVstring(record, PositionHorseNumber, LengthHorseNumber));

        // トレーニング関連データ

        TrainingType = JVstring(record, PositionTrainingType, LengthTrainingType);
        TrainingCourseType = JVstring(record, PositionTrainingCourseType, LengthTrainingCourseType);
        TrainingCourseTypeSlope =
            JVstring(record, PositionTrainingCourseTypeSlope, LengthTrainingCourseTypeSlope);
        TrainingCourseTypeWood =
            JVstring(record, PositionTrainingCourseTypeWood, LengthTrainingCourseTypeWood);
        TrainingCourseTypeDirt =
            JVstring(record, PositionTrainingCourseTypeDirt, LengthTrainingCourseTypeDirt);
        TrainingCourseTypeTurf =
            JVstring(record, PositionTrainingCourseTypeTurf, LengthTrainingCourseTypeTurf);
        TrainingCourseTypePool =
            JVstring(record, PositionTrainingCourseTypePool, LengthTrainingCourseTypePool);
        TrainingCourseTypeJump =
            JVstring(record, PositionTrainingCourseTypeJump, LengthTrainingCourseTypeJump);
        TrainingCourseTypePolyTrack =
            JVstring(record, PositionTrainingCourseTypePolyTrack, LengthTrainingCourseTypePolyTrack);
        TrainingDistanceType = JVstring(record, PositionTrainingDistanceType, LengthTrainingDistanceType);
        TrainingFocusType = JVstring(record, PositionTrainingFocusType, LengthTrainingFocusType);
        {
            // A blank field becomes null; any other text that int.Parse rejects throws out of the
            // constructor.
            var buf = JVstring(record, PositionFinalPieceOfWorkIndex, LengthFinalPieceOfWorkIndex).Trim();

            if (string.IsNullOrEmpty(buf))
            {
                FinalPieceOfWorkIndex = null;
            }
            else
            {
                FinalPieceOfWorkIndex = int.Parse(buf);
            }
        }
        {
            // Same blank-to-null rule as the final piece-of-work index.
            var buf = JVstring(record, PositionFinishUpIndex, LengthFinishUpIndex).Trim();

            if (string.IsNullOrEmpty(buf))
            {
                FinishUpIndex = null;
            }
            else
            {
                FinishUpIndex = int.Parse(buf);
            }
        }
        TrainingAmountEvaluation =
            JVstring(record, PositionTrainingAmountEvaluation, LengthTrainingAmountEvaluation);
        FinishUpIndexChange =
            JVstring(record, PositionFinishUpIndexChange, LengthFinishUpIndexChange);
        // Not trimmed, so any padding spaces inside the 40 bytes are kept.
        TrainingComment =
            JVstring(record, PositionTrainingComment, LengthTrainingComment);
        {
            var buf = JVstring(record, PositionTrainingCommentDate, LengthTrainingCommentDate).Trim();
            if (string.IsNullOrEmpty(buf))
            {
                TrainingCommentDate = null;
            }
            else
            {
                // Requires exactly eight digits such as "20250105"; any other non-blank text
                // throws FormatException.
                TrainingCommentDate = DateOnly.ParseExact(buf, "yyyyMMdd");
            }
        }
        TrainingEvaluation = JVstring(record, PositionTrainingEvaluation, LengthTrainingEvaluation);
        {
            // Same blank-to-null rule as the other index fields.
            var buf = JVstring(record, PositionLastWeekPieceOfWorkIndex, LengthLastWeekPieceOfWorkIndex).Trim();
            if (string.IsNullOrEmpty(buf))
            {
                LastWeekPieceOfWorkIndex = null;
            }
            else
            {
                LastWeekPieceOfWorkIndex = int.Parse(buf);
            }
        }
        // This is the last field and ends at byte 91; a 90-byte record yields one byte here, and a
        // shorter record makes JVstring throw ArgumentOutOfRangeException.
        LastWeekPieceOfWorkCourse =
            JVstring(record, PositionLastWeekPieceOfWorkCourse, LengthLastWeekPieceOfWorkCourse);
    }
}
