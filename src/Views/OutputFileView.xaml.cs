using System.Windows.Controls;

namespace JRDBer4TF.Views
{
    /// <summary>
    /// OutputFileView.xaml の相互作用ロジック
    /// </summary>
    public partial class OutputFileView : UserControl
    {
        public OutputFileView()
        {
            // Builds both checkboxes; their fields are null until this runs.
            InitializeComponent();
        }
    }
}
