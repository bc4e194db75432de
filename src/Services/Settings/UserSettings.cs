/*
 * Holds the user settings as a flat set of public auto-properties with no behavior: seven
 * integers, many boolean switches and three strings. UserSettingsCrud writes an instance to JSON
 * and reads it back, so each property name here becomes a key in the settings file.
 */
namespace JRDBer4TF.Services.Settings
{
    // 型の定義
    public class UserSettings {
        /// <summary>
        /// Mark02 to Mark08 are plain integers that start at 0 on a new instance and stay 0 when
        /// their key is missing from the loaded JSON.
        /// </summary>
        public int Mark02 { get; set; }
        public int Mark03 { get; set; }
        public int Mark04 { get; set; }
        public int Mark05 { get; set; }
        public int Mark06 { get; set; }
        public int Mark07 { get; set; }
        public int Mark08 { get; set; }
        /// <summary>
        /// Every boolean switch starts false, so the instance LoadSettings returns when no file
        /// exists has all of them off.
        /// </summary>
        public bool OddsFile { get; set; }
        public bool GaikyuList { get; set; }
        public bool YosoTokkiList { get; set; }
        public bool YosoTaikeiList { get; set; }
        public bool RaceCommentList { get; set; }
        public bool HorseRaceCommentList { get; set; }
        public bool KekkaTokkiList { get; set; }
        /// <summary>
        /// The switches are grouped only by their name prefixes Ky, Cy, Se and Ty; nothing here
        /// links one flag to another.
        /// </summary>
        public bool KyIdm { get; set; }
        public bool KyJockeyIndex { get; set; }
        public bool KyInformationIndex { get; set; }
        public bool KyTotalIndex { get; set; }
        public bool KyPopularIndex { get; set; }
        public bool KyTrainingIndex { get; set; }
        public bool KyStableIndex { get; set; }
        public bool KyGekisoIndex { get; set; }
        public bool KyTenkaiFirstIndex { get; set; }
        public bool KyTenkaiPaceIndex { get; set; }
        public bool KyTenkaiLastIndex { get; set; }
        public bool KyTenkaiPositionIndex { get; set; }
        public bool KyMankenIndex { get; set; }
        public bool KyHorseStartIndex { get; set; }
        public bool CyOikiriIndex { get; set; }
        public bool CyShiageIndex { get; set; }
        public bool SeIdm { get; set; }
        public bool SeSoten { get; set; }
        public bool SeBabasa { get; set; }
        public bool SeRacePace { get; set; }
        public bool SeDeokure { get; set; }
        public bool SePosition { get; set; }
        public bool SeFuri { get; set; }
        public bool SeFirstFuri { get; set; }
        public bool SeMiddleFuri { get; set; }
        public bool SeLastFuri { get; set; }
        public bool SeRaceChosei { get; set; }
        public bool SeFirstIndex { get; set; }
        public bool SeLastIndex { get; set; }
        public bool SePaceIndex { get; set; }
        public bool SeRacePaceIndex { get; set; }
        public bool SeFirst3FTime { get; set; }
        public bool SeLast3FTime { get; set; }
        public bool TyOddsIndex { get; set; }
        public bool TyPaddockIndex { get; set; }
        public bool TyLastTotalIndex { get; set; }
        /// <summary>
        /// These strings start empty rather than null, so a fresh instance can be used without null
        /// checks on them.
        /// </summary>
        public string TfjvPath { get; set; } = "";
        public string JrdbId { get; set; } = "";
        public string Password { get; set; } = "";
    }
}
