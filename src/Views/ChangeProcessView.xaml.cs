/*
 * Code-behind that forwards Run and Cancel clicks to its own view model and keeps the progress
 * viewer scrolled to the end.
 */
using JRDBer4TF.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace JRDBer4TF.Views
{
    /// <summary>
    /// ChangeProcessView.xaml の相互作用ロジック
    /// </summary>
    public partial class ChangeProcessView : UserControl
    {
        private readonly ChangeProcessViewModel _viewModel = new();

        public ChangeProcessView()
        {
            InitializeComponent();
            // The handler subscribed next is on this same view model and ignores which property
            // changed, so any change scrolls the viewer.
            DataContext = _viewModel;
            // 経過が追加されたら最後まで表示する
            _viewModel.PropertyChanged += (sender, e) => ProcessViewer.ScrollToEnd();
        }

        private void RunButton_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Run();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Cancel();
        }
    }
}
