/*
 * Keeps a PasswordBox and the view model's Password in sync by hand, since PasswordBox.Password is
 * not a dependency property and cannot be data-bound. The view model value is pushed into the box
 * at start and on each Password change notification. Box edits are pushed back to the view model.
 * Each direction compares values first, so one update does not set off the other endlessly.
 */
using System.Windows.Controls;
using System.Windows;
using JRDBer4TF.ViewModels;
using System.ComponentModel;

namespace JRDBer4TF.Views
{
    /// <summary>
    /// SetUserDataView.xaml の相互作用ロジック
    /// </summary>
    public partial class SetUserDataView : UserControl
    {
        private SetUserDataViewModel _viewModel;
        public SetUserDataView()
        {
            InitializeComponent();

            // ViewModelをDataContextに設定
            _viewModel = new SetUserDataViewModel();
            this.DataContext = _viewModel;

            // ViewModelのプロパティ変更イベントを購読
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;

            // PasswordBoxの初期値をセット
            passwordBox.Password = _viewModel.Password;
        }

        /// <summary>
        /// Only Password is mirrored into the box, and other property names are ignored.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SetUserDataViewModel.Password))
            {
                // ViewModelのパスワードが変更された場合、PasswordBoxを更新
                if (passwordBox.Password != _viewModel.Password)
                {
                    passwordBox.Password = _viewModel.Password;
                }
            }
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBoxのパスワードが変更された場合、ViewModelを更新
            // ループ防止
            if (_viewModel.Password != passwordBox.Password)
            {
                _viewModel.Password = passwordBox.Password;
            }
        }
    }
}
