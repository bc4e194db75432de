/*
 * Binds the output checkboxes to a settings copy loaded once at construction; Save loads the
 * stored settings again and copies every bool property of UserSettings onto them by reflection, so
 * non-bool items saved by other screens in the meantime are kept.
 */
using JRDBer4TF.Services.Settings;

namespace JRDBer4TF.ViewModels
{
    /// <summary>
    /// 出力ファイル（指数・リスト・オッズ）設定画面のViewModel
    /// </summary>
    public class OutputFileViewModel
    {
        #region プロパティ

        /// <summary>画面のチェックボックスが結び付く設定</summary>
        public UserSettings Settings { get; } = UserSettingsCrud.LoadSettings();

        #endregion

        #region メソッド

        /// <summary>
        /// 出力フラグ（bool型の設定）だけを保存済みの設定に書き込んで保存する（他の画面が保存した項目は元に戻さない）
        /// </summary>
        public void Save()
        {
            var saved = UserSettingsCrud.LoadSettings();
            foreach (var flag in typeof(UserSettings).GetProperties().Where(p => p.PropertyType == typeof(bool)))
            {
                flag.SetValue(saved, flag.GetValue(Settings));
            }
            UserSettingsCrud.SaveSettings(saved);
        }

        #endregion
    }
}
