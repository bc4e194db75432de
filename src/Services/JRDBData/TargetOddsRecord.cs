/*
 * Holds one horse's odds row with every value as text. Scalar properties start as empty strings,
 * except TimeFlag, which starts at "5", and the two time fields, which start at "00:00".
 */
namespace JRDBer4TF.Services.JRDBData
{
    /// <summary>
    /// TARGET形式オッズ/人気データのレコード。
    /// 各フィールドは文字列型で、そのまま CSV に出力する。
    /// </summary>
    public class TargetOddsRecord
    {
        public string RaceId { get; set; } = string.Empty;
        public string CountOfHorses { get; set; } = string.Empty;
        public string TimeFlag { get; set; } = "5";
        public string GetTime { get; set; } = "00:00";
        /// <summary>馬番</summary>
        public string HorseNumber { get; set; } = string.Empty;
        /// <summary>枠番</summary>
        public string BracketNumber { get; set; } = string.Empty;
        /// <summary>馬名</summary>
        public string HorseName { get; set; } = string.Empty;
        public string WinOdds { get; set; } = string.Empty;
        public string PlaceOddsLow { get; set; } = string.Empty;
        public string PlaceOddsHigh { get; set; } = string.Empty;
        /// <summary>
        /// Fixed-size arrays of 18 and 8 entries whose elements start null, not empty, until they
        /// are assigned.
        /// </summary>
        public string[] UmarenOdds { get; set; } = new string[18];
        public string[] WakurenOdds { get; set; } = new string[8];
        public string OutputTime { get; set; } = "00:00";
    }
}
