/*
 * Edits the JRDB ID, password and TFJV folder on a settings copy loaded at construction, and every
 * setter saves immediately. Save reloads the stored settings, writes back only these three items
 * and then raises PropertyChanged.
 */
using JRDBer4TF.Services.Settings;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JRDBer4TF.ViewModels
{
    /// <summary>
    /// ユーザー情報（JRDBのID・パスワード、TFJVフォルダ）設定画面のViewModel
    /// </summary>
    public class SetUserDataViewModel : INotifyPropertyChanged
    {
        #region フィールド

        private readonly UserSettings _settings = UserSettingsCrud.LoadSettings();

        #endregion

        #region プロパティ

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>JRDBのID</summary>
        public string JrdbId
        {
            get => _settings.JrdbId;
            // Save is called from the setter, so CallerMemberName supplies the property name, here
            // JrdbId, for the change notification.
            set { _settings.JrdbId = value; Save(); }
        }

        /// <summary>JRDBのパスワード</summary>
        public string Password
        {
            get => _settings.Password;
            set { _settings.Password = value; Save(); }
        }

        /// <summary>TARGET frontier JVのフォルダ</summary>
        public string TfjvPath
        {
            get => _settings.TfjvPath;
            set { _settings.TfjvPath = value; Save(); }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// この画面の項目だけを保存済みの設定に書き込んで保存し、変更を通知する
        /// （他の画面が保存した項目は元に戻さない）
        /// </summary>
        private void Save([CallerMemberName] string propertyName = "")
        {
            // Reloading first keeps the mark and output items that other screens saved after this
            // copy was loaded.
            var saved = UserSettingsCrud.LoadSettings();
            saved.JrdbId = _settings.JrdbId;
            saved.Password = _settings.Password;
            saved.TfjvPath = _settings.TfjvPath;
            UserSettingsCrud.SaveSettings(saved);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
