using System.Windows.Controls;

namespace JRDBer4TF.Views
{
    /// <summary>
    /// ChangeProcessView.xaml の相互作用ロジック
    /// </summary>
    public partial class ChangeProcessView : UserControl
    {
        public ChangeProcessView()
        {
            // Builds the ScrollViewer; ProcessViewer is null until this runs.
            InitializeComponent();
        }
    }
}
