/*
 * Shows the seven horse-mark choices as Options values over integer settings, and each setter
 * converts the choice to int and saves at once. Save reloads the stored settings and overwrites
 * only Mark02 to Mark08, so items saved by other screens since this view model was built are not
 * reverted.
 */
using JRDBer4TF.Services.Settings;

namespace JRDBer4TF.ViewModels
{
    /// <summary>
    /// 馬印（マーク2～8）設定画面のViewModel。プロパティ名は MarkPositions の名前と同じ
    /// </summary>
    public class OutputMarkViewModel
    {
        #region フィールド

        /// <summary>
        /// Loaded once; the getters read this copy, not the stored settings, so changes saved
        /// elsewhere later are not shown here.
        /// </summary>
        private readonly UserSettings _settings = UserSettingsCrud.LoadSettings();

        #endregion

        #region プロパティ

        /// <summary>
        /// Casting an int that matches no Options member still succeeds and yields an unnamed
        /// Options value.
        /// </summary>
        public Options Mark02 { get => (Options)_settings.Mark02; set { _settings.Mark02 = (int)value; Save(); } }
        public Options Mark03 { get => (Options)_settings.Mark03; set { _settings.Mark03 = (int)value; Save(); } }
        public Options Mark04 { get => (Options)_settings.Mark04; set { _settings.Mark04 = (int)value; Save(); } }
        public Options Mark05 { get => (Options)_settings.Mark05; set { _settings.Mark05 = (int)value; Save(); } }
        public Options Mark06 { get => (Options)_settings.Mark06; set { _settings.Mark06 = (int)value; Save(); } }
        public Options Mark07 { get => (Options)_settings.Mark07; set { _settings.Mark07 = (int)value; Save(); } }
        public Options Mark08 { get => (Options)_settings.Mark08; set { _settings.Mark08 = (int)value; Save(); } }

        #endregion

        #region メソッド

        /// <summary>
        /// 馬印の設定だけを保存済みの設定に書き込んで保存する（他の画面が保存した項目は元に戻さない）
        /// </summary>
        private void Save()
        {
            var saved = UserSettingsCrud.LoadSettings();
            saved.Mark02 = _settings.Mark02;
            saved.Mark03 = _settings.Mark03;
            saved.Mark04 = _settings.Mark04;
            saved.Mark05 = _settings.Mark05;
            saved.Mark06 = _settings.Mark06;
            saved.Mark07 = _settings.Mark07;
            saved.Mark08 = _settings.Mark08;
            UserSettingsCrud.SaveSettings(saved);
        }

        #endregion
    }
}
