/*
 * Code-behind that binds its own view model and saves it whenever a checkbox wired to
 * CheckBox_Click is clicked.
 */
using JRDBer4TF.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace JRDBer4TF.Views
{
    /// <summary>
    /// OutputFileView.xaml の相互作用ロジック
    /// </summary>
    public partial class OutputFileView : UserControl
    {
        private readonly OutputFileViewModel _viewModel = new();

        public OutputFileView()
        {
            InitializeComponent();
            DataContext = _viewModel;
        }

        /// <summary>
        /// Each click persists at once, with no separate save step.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // チェックが変わるたびに出力フラグを保存する
            _viewModel.Save();
        }
    }
}
