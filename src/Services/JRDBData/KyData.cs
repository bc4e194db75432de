/*
 * Reads one horse's entry from a fixed-width KY record and turns it into typed properties. The
 * constructor cuts each field out of the record with JVstring, using the paired Position and
 * Length constants, so a layout change means editing both tables. A blank optional number becomes
 * null, a non-blank one is parsed, and digit text that cannot be parsed throws, which stops the
 * whole record. The race key is also converted through ChangeRaceKey with the file name. Once the
 * raw fields are read, the goal and last-3F course position and rank are combined into display
 * strings; that step must stay last because it reads properties set earlier.
 */
using System;

namespace JRDBer4TF.Services.JRDBData;

/// <summary>
/// KYデータ（JRDB指数データ）。
/// KY形式の固定長レコードを1頭分のデータとして読み込む。
/// </summary>
public class KyData : CommonData
{
    /// <summary>
    /// Field start offsets within a record, with the first field at 1. Each field begins where the
    /// previous one ends: the race key at 1 with length 8 is followed by the horse number at 9,
    /// which runs to 10, and the pedigree number starts at 11.
    /// </summary>
    private const int PositionJrdbRaceKey = 1;
    private const int PositionHorseNumber = 9;
    /// <summary>
    /// These five offsets lie inside the race key span 1–8 and split it into sub-fields: course
    /// code 1–2, year 3–4, times 5, day 6 and race number 7–8. The race number's 7 + 2 reaches 9,
    /// where the horse number starts.
    /// </summary>
    private const int PositionCourseCode = 1;
    private const int PositionHoldingYear = 3;
    private const int PositionHoldingTimes = 5;
    private const int PositionHoldingDays = 6;
    private const int PositionRaceNumber = 7;
    private const int PositionJrdbPedigreeNumber = 11;
    private const int PositionHorseName = 19;
    private const int PositionIdm = 55;
    private const int PositionJockeyIndex = 60;
    private const int PositionInformationIndex = 65;
    private const int PositionTotalIndex = 85;
    private const int PositionRunningStyle = 90;
    private const int PositionDistanceAptitude = 91;
    private const int PositionRisingDegree = 92;
    private const int PositionPopularityIndex = 140;
    private const int PositionTrainingIndex = 145;
    private const int PositionStableIndex = 150;
    private const int PositionTrainingArrowCode = 155;
    private const int PositionStableEvaluationCode = 156;
    private const int PositionJockeyExpectationPlaceRate = 157;
    private const int PositionIntenseRunningIndex = 161;
    private const int PositionHoofCode = 164;
    private const int PositionCourseConditionAptitudeCode = 166;
    private const int PositionClassCode = 167;
    private const int PositionBlinker = 171;
    /// <summary>
    /// Offsets jump from the blinker at 171 to 327 here, and characters between listed fields are
    /// not read into any property.
    /// </summary>
    private const int PositionTotalMark = 327;
    private const int PositionIdmMark = 328;
    private const int PositionInformationMark = 329;
    private const int PositionJockeyMark = 330;
    private const int PositionStableMark = 331;
    private const int PositionTrainingMark = 332;
    private const int PositionIntenseRunningMark = 333;
    private const int PositionTurfAptitudeCode = 334;
    private const int PositionDirtAptitudeCode = 335;
    private const int PositionFirstIndex = 359;
    private const int PositionPaceIndex = 364;
    private const int PositionLastIndex = 369;
    private const int PositionPositionIndex = 374;
    /// <summary>
    /// Midway, last 3F and goal each use the same group of three fields: a 2-character rank, a
    /// 2-character difference and a 1-character position code. For example, midway uses 380, 382
    /// and 384, and last 3F then starts at 385.
    /// </summary>
    private const int PositionMidwayRank = 380;
    private const int PositionMidwayDifference = 382;
    private const int PositionMidwayPosition = 384;
    private const int PositionLast3FRank = 385;
    private const int PositionLast3FDifference = 387;
    private const int PositionLast3FPosition = 389;
    private const int PositionGoalRank = 390;
    private const int PositionGoalDifference = 392;
    private const int PositionGoalPosition = 394;
    private const int PositionTenkaiSymbol = 395;
    private const int PositionIntenseRunningRank = 449;
    private const int PositionLsIndexRank = 451;
    private const int PositionFirstIndexRank = 453;
    private const int PositionPaceIndexRank = 455;
    private const int PositionLastIndexRank = 457;
    private const int PositionPositionIndexRank = 459;
    private const int PositionTransportDivision = 469;
    private const int PositionRunningMethod = 470;
    private const int PositionBodyType = 478;
    private const int PositionBodyTypeTotal1 = 502;
    private const int PositionBodyTypeTotal2 = 505;
    private const int PositionBodyTypeTotal3 = 508;
    private const int PositionHorseTokki1 = 511;
    private const int PositionHorseTokki2 = 514;
    private const int PositionHorseTokki3 = 517;
    private const int PositionHorseStartIndex = 520;
    private const int PositionHorseStartLateRate = 524;
    private const int PositionTenThousandTicketIndex = 535;
    private const int PositionTenThousandTicketMark = 538;
    private const int PositionIntenseRunningType = 540;
    private const int PositionRestReason = 542;
    private const int PositionEnteringRunCount = 560;
    private const int PositionEnteringDate = 562;
    private const int PositionPasturagePlace = 573;
    private const int PositionPasturagePlaceRank = 623;
    private const int PositionStableRank = 624;

    /// <summary>
    /// Widths in characters of the fields at the matching Position constants; each field is read as
    /// Length characters from its Position.
    /// </summary>
    private const int LengthJrdbRaceKey = 8;
    private const int LengthHorseNumber = 2;
    private const int LengthCourseCode = 2;
    private const int LengthHoldingYear = 2;
    private const int LengthHoldingTimes = 1;
    private const int LengthHoldingDays = 1;
    private const int LengthRaceNumber = 2;
    private const int LengthJrdbPedigreeNumber = 8;
    private const int LengthHorseName = 36;
    private const int LengthIdm = 5;
    private const int LengthJockeyIndex = 5;
    private const int LengthInformationIndex = 5;
    private const int LengthTotalIndex = 5;
    private const int LengthRunningStyle = 1;
    private const int LengthDistanceAptitude = 1;
    private const int LengthRisingDegree = 1;
    private const int LengthPopularityIndex = 5;
    private const int LengthTrainingIndex = 5;
    private const int LengthStableIndex = 5;
    private const int LengthTrainingArrowCode = 1;
    private const int LengthStableEvaluationCode = 1;
    private const int LengthJockeyExpectationPlaceRate = 4;
    private const int LengthIntenseRunningIndex = 3;
    private const int LengthHoofCode = 2;
    private const int LengthCourseConditionAptitudeCode = 1;
    private const int LengthClassCode = 2;
    private const int LengthBlinker = 1;
    private const int LengthTotalMark = 1;
    private const int LengthIdmMark = 1;
    private const int LengthInformationMark = 1;
    private const int LengthJockeyMark = 1;
    private const int LengthStableMark = 1;
    private const int LengthTrainingMark = 1;
    private const int LengthIntenseRunningMark = 1;
    private const int LengthTurfAptitudeCode = 1;
    private const int LengthDirtAptitudeCode = 1;
    private const int LengthFirstIndex = 5;
    private const int LengthPaceIndex = 5;
    private const int LengthLastIndex = 5;
    private const int LengthPositionIndex = 5;
    private const int LengthMidwayRank = 2;
    private const int LengthMidwayDifference = 2;
    private const int LengthMidwayPosition = 1;
    private const int LengthLast3FRank = 2;
    private const int LengthLast3FDifference = 2;
    private const int LengthLast3FPosition = 1;
    private const int LengthGoalRank = 2;
    private const int LengthGoalDifference = 2;
    private const int LengthGoalPosition = 1;
    private const int LengthTenkaiSymbol = 1;
    private const int LengthIntenseRunningRank = 2;
    private const int LengthLsIndexRank = 2;
    private const int LengthFirstIndexRank = 2;
    private const int LengthPaceIndexRank = 2;
    private const int LengthLastIndexRank = 2;
    private const int LengthPositionIndexRank = 2;
    private const int LengthTransportDivision = 1;
    private const int LengthRunningMethod = 8;
    /// <summary>
    /// From here on, several widths are computed as the gap to the next field's start, so moving a
    /// later Position constant also resizes the field before it. Body type is 502 − 478 = 24, and
    /// each body type total and tokki field is 3 wide.
    /// </summary>
    private const int LengthBodyType = PositionBodyTypeTotal1 - PositionBodyType;
    private const int LengthBodyTypeTotal1 = PositionBodyTypeTotal2 - PositionBodyTypeTotal1;
    private const int LengthBodyTypeTotal2 = PositionBodyTypeTotal3 - PositionBodyTypeTotal2;
    private const int LengthBodyTypeTotal3 = PositionHorseTokki1 - PositionBodyTypeTotal3;
    private const int LengthHorseTokki1 = PositionHorseTokki2 - PositionHorseTokki1;
    private const int LengthHorseTokki2 = PositionHorseTokki3 - PositionHorseTokki2;
    private const int LengthHorseTokki3 = PositionHorseStartIndex - PositionHorseTokki3;
    /// <summary>
    /// The start index width is 524 − 520 = 4, so it depends on where the late-start rate begins.
    /// </summary>
    private const int LengthHorseStartIndex = PositionHorseStartLateRate - PositionHorseStartIndex;
    /// <summary>
    /// A fixed width like this one is not tied to the next offset: the late-start rate spans
    /// 524–527 and the next field read starts at 535, so 528–534 are skipped.
    /// </summary>
    private const int LengthHorseStartLateRate = 4;
    /// <summary>
    /// The ticket index width is 538 − 535 = 3, and the running type below is 542 − 540 = 2.
    /// </summary>
    private const int LengthTenThousandTicketIndex = PositionTenThousandTicketMark - PositionTenThousandTicketIndex;
    private const int LengthTenThousandTicketMark = 1;
    private const int LengthIntenseRunningType = PositionRestReason - PositionIntenseRunningType;
    private const int LengthRestReason = 2;
    /// <summary>
    /// The run count width is 562 − 560 = 2. The pasturage place below is 623 − 573 = 50 wide and
    /// its rank is 624 − 623 = 1 wide.
    /// </summary>
    private const int LengthEnteringRunCount = PositionEnteringDate - PositionEnteringRunCount;
    private const int LengthEnteringDate = 8;
    private const int LengthPasturagePlace = PositionPasturagePlaceRank - PositionPasturagePlace;
    private const int LengthPasturagePlaceRank = PositionStableRank - PositionPasturagePlaceRank;
    private const int LengthStableRank = 1;

    /// <summary>
    /// JraRaceKey and JraHoldingKey are derived in the constructor rather than cut from the record.
    /// The other string properties hold the text JVstring returns, and only the fields the
    /// constructor trims lose their padding.
    /// </summary>
    public string JraRaceKey { set; get; }
    public string JrdbRaceKey { set; get; }
    public string JraHoldingKey { set; get; }
    public string CourseName { set; get; }
    public string HoldingYear { set; get; }
    public string HoldingTimes { set; get; }
    public string HoldingDays { set; get; }
    /// <summary>
    /// HoldingDaysHex keeps the one-character day as read, while HoldingDays holds its decimal
    /// value as two digits.
    /// </summary>
    public string HoldingDaysHex { set; get; }
    public string RaceNumber { set; get; }
    public int HorseNumber { set; get; }
    public string JrdbPedigreeNumber { set; get; }
    public string HorseName { set; get; }
    /// <summary>
    /// Numeric properties are nullable because a blank field is stored as null rather than zero.
    /// </summary>
    public decimal? Idm { set; get; }
    public decimal? JockeyIndex { set; get; }
    public decimal? InformationIndex { set; get; }
    public decimal? TotalIndex { set; get; }
    public string RunningStyle { set; get; }
    public string DistanceAptitude { set; get; }
    public string RisingDegree { set; get; }
    public int? PopularityIndex { set; get; }
    public decimal? TrainingIndex { set; get; }
    public decimal? StableIndex { set; get; }
    public string TrainingArrowCode { set; get; }
    public string StableEvaluationCode { set; get; }
    public decimal? JockeyExpectationPlaceRate { set; get; }
    public int? IntenseRunningIndex { set; get; }
    public string HoofCode { set; get; }
    public string CourseConditionAptitudeCode { set; get; }
    public string ClassCode { set; get; }
    public string Blinker { set; get; }
    public string TotalMark { set; get; }
    public string IdmMark { set; get; }
    public string InformationMark { set; get; }
    public string JockeyMark { set; get; }
    public string StableMark { set; get; }
    public string TrainingMark { set; get; }
    public string IntenseRunningMark { set; get; }
    public string TurfAptitudeCode { set; get; }
    public string DirtAptitudeCode { set; get; }
    public decimal? FirstIndex { set; get; }
    public decimal? PaceIndex { set; get; }
    public decimal? LastIndex { set; get; }
    public decimal? PositionIndex { set; get; }
    public int? MidwayRank { set; get; }
    /// <summary>
    /// Each Difference property holds one tenth of the digits in the record.
    /// </summary>
    public decimal? MidwayDifference { set; get; }
    public string MidwayPosition { set; get; }
    public int? Last3FRank { set; get; }
    public decimal? Last3FDifference { set; get; }
    public string Last3FPosition { set; get; }
    /// <summary>
    /// For last 3F and goal, the Rank, Kanji and Rank2Char strings are not read from the record.
    /// They are built at the end of the constructor from the matching Position and Rank properties.
    /// </summary>
    public string Last3FPositionRank { set; get; }
    public string Last3FPositionKanji { set; get; }
    public string Last3FPositionRank2Char { set; get; }
    public int? GoalRank { set; get; }
    public decimal? GoalDifference { set; get; }
    public string GoalPosition { set; get; }
    public string GoalCoursePositionRank { set; get; }
    public string GoalCoursePositionKanji { set; get; }
    public string GoalCoursePositionRank2Char { set; get; }
    public string TenkaiSymbol { set; get; }
    public int? IntenseRunningRank { set; get; }
    public int? LsIndexRank { set; get; }
    public int? FirstIndexRank { set; get; }
    public int? PaceIndexRank { set; get; }
    public int? LastIndexRank { set; get; }
    public int? PositionIndexRank { set; get; }
    public string TransportDivision { set; get; }
    public string RunningMethod { set; get; }
    public string BodyType { set; get; }
    public string BodyTypeTotal1 { set; get; }
    public string BodyTypeTotal2 { set; get; }
    public string BodyTypeTotal3 { set; get; }
    public string HorseTokki1 { set; get; }
    public string HorseTokki2 { set; get; }
    public string HorseTokki3 { set; get; }
    public decimal? HorseStartIndex { set; get; }
    public decimal? HorseStartLateRate { set; get; }
    public int? TenThousandTicketIndex { set; get; }
    public string TenThousandTicketMark { set; get; }
    public string IntenseRunningType { set; get; }
    public string RestReason { set; get; }
    public int? EnteringRunCount { set; get; }
    /// <summary>
    /// Null when the eight-character date field is blank after trimming.
    /// </summary>
    public DateOnly? EnteringDate { set; get; }
    public string PasturagePlace { set; get; }
    public string PasturagePlaceRank { set; get; }
    public string StableRank { set; get; }

    /// <summary>
    /// Leaves every property at its default: strings and nullable values are null, HorseNumber is
    /// 0, and nothing is derived.
    /// </summary>
    public KyData() { }
    /// <summary>
    /// The filename is used only by ChangeRaceKey, and the record is read only through JVstring
    /// with the constant offsets above.
    /// </summary>
    public KyData(string filename, string record)
    {
        // The race key must be read first because the JRA key and the holding key are derived from
        // it.
        JrdbRaceKey = JVstring(record, PositionJrdbRaceKey, LengthJrdbRaceKey);
        // ChangeRaceKey, from the base class, builds the JRA-style key from the file name and the
        // JRDB key.
        JraRaceKey = ChangeRaceKey(filename, JrdbRaceKey);
        // Drops the last two characters of the JRA key. A key shorter than two characters throws
        // ArgumentOutOfRangeException, and a null key throws NullReferenceException.
        JraHoldingKey = JraRaceKey[..^2];
        // The horse number is required. int.Parse accepts surrounding spaces, so " 7" gives 7, but
        // a blank field throws FormatException instead of becoming null as the optional numbers
        // below do.
        HorseNumber = int.Parse(JVstring(record, PositionHorseNumber, LengthHorseNumber)!);
        JrdbPedigreeNumber = JVstring(record, PositionJrdbPedigreeNumber, LengthJrdbPedigreeNumber);
        // Trimmed so the padding after the name is not stored.
        HorseName = JVstring(record, PositionHorseName, LengthHorseName)!.Trim();
        // Only the short course name from Code is kept; the two-character course code itself is
        // not stored.
        CourseName = Code.GetCourseShortName(JVstring(record, PositionCourseCode, LengthCourseCode));
        HoldingYear = JVstring(record, PositionHoldingYear, LengthHoldingYear);
        HoldingTimes = JVstring(record, PositionHoldingTimes, LengthHoldingTimes);
        HoldingDaysHex = JVstring(record, PositionHoldingDays, LengthHoldingDays);
        // The day is a single hex digit, so "9" becomes "09" and "a" or "A" becomes "10". A
        // character outside 0–9 and a–f throws FormatException.
        HoldingDays = Convert.ToInt32(HoldingDaysHex, 16).ToString("00");
        RaceNumber = JVstring(record, PositionRaceNumber, LengthRaceNumber);
        // Every optional number follows this pattern. The field is cut twice, a blank or all-space
        // field gives null, and any other text is parsed, so non-numeric text throws and aborts
        // the record. For example, " 52.3" gives 52.3.
        if (string.IsNullOrEmpty(JVstring(record, PositionIdm, LengthIdm)!.Trim()))
            Idm = null;
        else
            Idm = decimal.Parse(JVstring(record, PositionIdm, LengthIdm)!.Trim());
        // Same pattern; the jockey, information and total indexes below keep any written decimal
        // point, with no scaling.
        if (string.IsNullOrEmpty(JVstring(record, PositionJockeyIndex, LengthJockeyIndex)!.Trim()))
            JockeyIndex = null;
        else
            JockeyIndex = decimal.Parse(JVstring(record, PositionJockeyIndex, LengthJockeyIndex)!.Trim());
        if (string.IsNullOrEmpty(JVstring(record, PositionInformationIndex, LengthInformationIndex)!.Trim()))
            InformationIndex = null;
        else
            InformationIndex = decimal.Parse(JVstring(record, PositionInformationIndex, LengthInformationIndex)!.Trim());
        if (string.IsNullOrEmpty(JVstring(record, PositionTotalIndex, LengthTotalIndex)!.Trim()))
            TotalIndex = null;
        else
            TotalIndex = decimal.Parse(JVstring(record, PositionTotalIndex, LengthTotalIndex)!.Trim());
        // These one-character codes are stored as JVstring returns them, with no trimming or null
        // conversion.
        RunningStyle = JVstring(record, PositionRunningStyle, LengthRunningStyle);
        DistanceAptitude = JVstring(record, PositionDistanceAptitude, LengthDistanceAptitude);
        RisingDegree = JVstring(record, PositionRisingDegree, LengthRisingDegree);
        // Read as a whole number, so text containing a decimal point throws FormatException.
        if (string.IsNullOrEmpty(JVstring(record, PositionPopularityIndex, LengthPopularityIndex)!.Trim()))
            PopularityIndex = null;
        else
            PopularityIndex = int.Parse(JVstring(record, PositionPopularityIndex, LengthPopularityIndex)!.Trim());
        if (string.IsNullOrEmpty(JVstring(record, PositionTrainingIndex, LengthTrainingIndex)!.Trim()))
            TrainingIndex = null;
        else
            TrainingIndex = decimal.Parse(JVstring(record, PositionTrainingIndex, LengthTrainingIndex)!.Trim());
        if (string.IsNullOrEmpty(JVstring(record, PositionStableIndex, LengthStableIndex)!.Trim()))
            StableIndex = null;
        else
            StableIndex = decimal.Parse(JVstring(record, PositionStableIndex, LengthStableIndex)!.Trim());
        TrainingArrowCode = JVstring(record, PositionTrainingArrowCode, LengthTrainingArrowCode);
        StableEvaluationCode = JVstring(record, PositionStableEvaluationCode, LengthStableEvaluationCode);
        // The place rate is kept as written in its four characters, with no division, unlike the
        // difference fields below.
        if (string.IsNullOrEmpty(JVstring(record, PositionJockeyExpectationPlaceRate, LengthJockeyExpectationPlaceRate)!.Trim()))
            JockeyExpectationPlaceRate = null;
        else
            JockeyExpectationPlaceRate = decimal.Parse(JVstring(record, PositionJockeyExpectationPlaceRate, LengthJockeyExpectationPlaceRate)!.Trim());
        // A three-character whole number. A blank field becomes null, and a sign or digits parse
        // normally.
        if (string.IsNullOrEmpty(JVstring(record, PositionIntenseRunningIndex, LengthIntenseRunningIndex)!.Trim()))
            IntenseRunningIndex = null;
        else
            IntenseRunningIndex = int.Parse(JVstring(record, PositionIntenseRunningIndex, LengthIntenseRunningIndex)!.Trim());
        // Codes and marks from here to the aptitude codes are copied untrimmed, so a blank code is
        // not turned into null.
        HoofCode = JVstring(record, PositionHoofCode, LengthHoofCode);
        CourseConditionAptitudeCode = JVstring(record, PositionCourseConditionAptitudeCode, LengthCourseConditionAptitudeCode);
        ClassCode = JVstring(record, PositionClassCode, LengthClassCode);
        Blinker = JVstring(record, PositionBlinker, LengthBlinker);
        TotalMark = JVstring(record, PositionTotalMark, LengthTotalMark);
        IdmMark = JVstring(record, PositionIdmMark, LengthIdmMark);
        InformationMark = JVstring(record, PositionInformationMark, LengthInformationMark);
        JockeyMark = JVstring(record, PositionJockeyMark, LengthJockeyMark);
        StableMark = JVstring(record, PositionStableMark, LengthStableMark);
        TrainingMark = JVstring(record, PositionTrainingMark, LengthTrainingMark);
        IntenseRunningMark = JVstring(record, PositionIntenseRunningMark, LengthIntenseRunningMark);
        TurfAptitudeCode = JVstring(record, PositionTurfAptitudeCode, LengthTurfAptitudeCode);
        DirtAptitudeCode = JVstring(record, PositionDirtAptitudeCode, LengthDirtAptitudeCode);
        // The four pace-related indexes use the decimal pattern with no scaling.
        if (string.IsNullOrEmpty(JVstring(record, PositionFirstIndex, LengthFirstIndex)!.Trim()))
            FirstIndex = null;
        else
            FirstIndex = decimal.Parse(JVstring(record, PositionFirstIndex, LengthFirstIndex)!.Trim());
        if (string.IsNullOrEmpty(JVstring(record, PositionPaceIndex, LengthPaceIndex)!.Trim()))
            PaceIndex = null;
        else
            PaceIndex = decimal.Parse(JVstring(record, PositionPaceIndex, LengthPaceIndex)!.Trim());
        if (string.IsNullOrEmpty(JVstring(record, PositionLastIndex, LengthLastIndex)!.Trim()))
            LastIndex = null;
        else
            LastIndex = decimal.Parse(JVstring(record, PositionLastIndex, LengthLastIndex)!.Trim());
        if (string.IsNullOrEmpty(JVstring(record, PositionPositionIndex, LengthPositionIndex)!.Trim()))
            PositionIndex = null;
        else
            PositionIndex = decimal.Parse(JVstring(record, PositionPositionIndex, LengthPositionIndex)!.Trim());
        // Ranks are whole numbers; a blank rank stays null and later leaves the combined rank
        // strings as spaces.
        if (string.IsNullOrEmpty(JVstring(record, PositionMidwayRank, LengthMidwayRank)!.Trim()))
            MidwayRank = null;
        else
            MidwayRank = int.Parse(JVstring(record, PositionMidwayRank, LengthMidwayRank)!.Trim());
        // Divided by 10 after parsing, so "12" becomes 1.2 and " 5" becomes 0.5.
        if (string.IsNullOrEmpty(JVstring(record, PositionMidwayDifference, LengthMidwayDifference)!.Trim()))
            MidwayDifference = null;
        else
            MidwayDifference = decimal.Parse(JVstring(record, PositionMidwayDifference, LengthMidwayDifference)!.Trim()) / 10;
        // The position code is stored raw and later passed to Code.GetCoursePosition and
        // GetCoursePositionKanji.
        MidwayPosition = JVstring(record, PositionMidwayPosition, LengthMidwayPosition);
        if (string.IsNullOrEmpty(JVstring(record, PositionLast3FRank, LengthLast3FRank)!.Trim()))
            Last3FRank = null;
        else
            Last3FRank = int.Parse(JVstring(record, PositionLast3FRank, LengthLast3FRank)!.Trim());
        // Same tenth scaling as the midway difference.
        if (string.IsNullOrEmpty(JVstring(record, PositionLast3FDifference, LengthLast3FDifference)!.Trim()))
            Last3FDifference = null;
        else
            Last3FDifference = decimal.Parse(JVstring(record, PositionLast3FDifference, LengthLast3FDifference)!.Trim()) / 10;
        Last3FPosition = JVstring(record, PositionLast3FPosition, LengthLast3FPosition);
        if (string.IsNullOrEmpty(JVstring(record, PositionGoalRank, LengthGoalRank)!.Trim()))
            GoalRank = null;
        else
            GoalRank = int.Parse(JVstring(record, PositionGoalRank, LengthGoalRank)!.Trim());
        // Same tenth scaling; "25" becomes 2.5.
        if (string.IsNullOrEmpty(JVstring(record, PositionGoalDifference, LengthGoalDifference)!.Trim()))
            GoalDifference = null;
        else
            GoalDifference = decimal.Parse(JVstring(record, PositionGoalDifference, LengthGoalDifference)!.Trim()) / 10;
        GoalPosition = JVstring(record, PositionGoalPosition, LengthGoalPosition);
        TenkaiSymbol = JVstring(record, PositionTenkaiSymbol, LengthTenkaiSymbol);
        // The six index ranks below each read two characters and give null when blank.
        if (string.IsNullOrEmpty(JVstring(record, PositionIntenseRunningRank, LengthIntenseRunningRank)!.Trim()))
            IntenseRunningRank = null;
        else
            IntenseRunningRank = int.Parse(JVstring(record, PositionIntenseRunningRank, LengthIntenseRunningRank)!.Trim());
        if (string.IsNullOrEmpty(JVstring(record, PositionLsIndexRank, LengthLsIndexRank)!.Trim()))
            LsIndexRank = null;
        else
            LsIndexRank = int.Parse(JVstring(record, PositionLsIndexRank, LengthLsIndexRank)!.Trim());
        if (string.IsNullOrEmpty(JVstring(record, PositionFirstIndexRank, LengthFirstIndexRank)!.Trim()))
            FirstIndexRank = null;
        else
            FirstIndexRank = int.Parse(JVstring(record, PositionFirstIndexRank, LengthFirstIndexRank)!.Trim());
        if (string.IsNullOrEmpty(JVstring(record, PositionPaceIndexRank, LengthPaceIndexRank)!.Trim()))
            PaceIndexRank = null;
        else
            PaceIndexRank = int.Parse(JVstring(record, PositionPaceIndexRank, LengthPaceIndexRank)!.Trim());
        if (string.IsNullOrEmpty(JVstring(record, PositionLastIndexRank, LengthLastIndexRank)!.Trim()))
            LastIndexRank = null;
        else
            LastIndexRank = int.Parse(JVstring(record, PositionLastIndexRank, LengthLastIndexRank)!.Trim());
        if (string.IsNullOrEmpty(JVstring(record, PositionPositionIndexRank, LengthPositionIndexRank)!.Trim()))
            PositionIndexRank = null;
        else
            PositionIndexRank = int.Parse(JVstring(record, PositionPositionIndexRank, LengthPositionIndexRank)!.Trim());
        // Text fields from here on are copied as read; PasturagePlace is the only one trimmed.
        TransportDivision = JVstring(record, PositionTransportDivision, LengthTransportDivision);
        RunningMethod = JVstring(record, PositionRunningMethod, LengthRunningMethod);
        // Body type and the body type totals and tokki fields that follow use the computed widths:
        // 24, then 3 each.
        BodyType = JVstring(record, PositionBodyType, LengthBodyType);
        BodyTypeTotal1 = JVstring(record, PositionBodyTypeTotal1, LengthBodyTypeTotal1);
        BodyTypeTotal2 = JVstring(record, PositionBodyTypeTotal2, LengthBodyTypeTotal2);
        BodyTypeTotal3 = JVstring(record, PositionBodyTypeTotal3, LengthBodyTypeTotal3);
        HorseTokki1 = JVstring(record, PositionHorseTokki1, LengthHorseTokki1);
        HorseTokki2 = JVstring(record, PositionHorseTokki2, LengthHorseTokki2);
        HorseTokki3 = JVstring(record, PositionHorseTokki3, LengthHorseTokki3);
        // Uses the computed 4-character width and keeps any decimal point written there.
        if (string.IsNullOrEmpty(JVstring(record, PositionHorseStartIndex, LengthHorseStartIndex)!.Trim()))
            HorseStartIndex = null;
        else
            HorseStartIndex = decimal.Parse(JVstring(record, PositionHorseStartIndex, LengthHorseStartIndex)!.Trim());
        if (string.IsNullOrEmpty(JVstring(record, PositionHorseStartLateRate, LengthHorseStartLateRate)!.Trim()))
            HorseStartLateRate = null;
        else
            HorseStartLateRate = decimal.Parse(JVstring(record, PositionHorseStartLateRate, LengthHorseStartLateRate)!.Trim());
        // Uses the computed width of 3 and is parsed as a whole number.
        if (string.IsNullOrEmpty(JVstring(record, PositionTenThousandTicketIndex, LengthTenThousandTicketIndex)!.Trim()))
            TenThousandTicketIndex = null;
        else
            TenThousandTicketIndex = int.Parse(JVstring(record, PositionTenThousandTicketIndex, LengthTenThousandTicketIndex)!.Trim());
        TenThousandTicketMark = JVstring(record, PositionTenThousandTicketMark, LengthTenThousandTicketMark);
        // The running type uses its computed width of 2, and the rest reason uses a fixed width of
        // 2.
        IntenseRunningType = JVstring(record, PositionIntenseRunningType, LengthIntenseRunningType);
        RestReason = JVstring(record, PositionRestReason, LengthRestReason);
        // Uses the computed width of 2.
        if (string.IsNullOrEmpty(JVstring(record, PositionEnteringRunCount, LengthEnteringRunCount)!.Trim()))
            EnteringRunCount = null;
        else
            EnteringRunCount = int.Parse(JVstring(record, PositionEnteringRunCount, LengthEnteringRunCount)!.Trim());
        // The date text is cut and trimmed once and then reused, unlike the numeric fields, which
        // cut their text twice.
        var enteringDateText = JVstring(record, PositionEnteringDate, LengthEnteringDate)!.Trim();
        // ParseExact requires four year digits, two month digits and two day digits; a partial or
        // impossible date throws FormatException.
        if (string.IsNullOrEmpty(enteringDateText))
            EnteringDate = null;
        else
            EnteringDate = DateOnly.ParseExact(enteringDateText, "yyyyMMdd");
        // Trimmed free text whose 50 characters run up to the rank at 623.
        PasturagePlace = JVstring(record, PositionPasturagePlace, LengthPasturagePlace)!.Trim();
        // One character at 623, ending where the stable rank at 624 begins.
        PasturagePlaceRank = JVstring(record, PositionPasturagePlaceRank, LengthPasturagePlaceRank);
        StableRank = JVstring(record, PositionStableRank, LengthStableRank);
        // 馬印用のゴール・後3Fのコース取りと順位: 記号+順位(1～9以外は空白)、漢字、右詰め2桁の順位
        GoalCoursePositionRank = Code.GetCoursePosition(GoalPosition) + (GoalRank is >= 1 and <= 9 ? GoalRank.ToString() : " ");
        GoalCoursePositionKanji = Code.GetCoursePositionKanji(GoalPosition);
        // Width 2 right-justifies the rank: 3 gives " 3", 12 gives "12", and a null rank formats
        // as empty text padded to two spaces.
        GoalCoursePositionRank2Char = $"{GoalRank,2}";
        // Built the same way as the goal strings, but from the last-3F position and rank.
        Last3FPositionRank = Code.GetCoursePosition(Last3FPosition) + (Last3FRank is >= 1 and <= 9 ? Last3FRank.ToString() : " ");
        Last3FPositionKanji = Code.GetCoursePositionKanji(Last3FPosition);
        Last3FPositionRank2Char = $"{Last3FRank,2}";
    }
}
