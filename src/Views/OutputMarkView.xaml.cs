using System.Windows.Controls;

namespace JRDBer4TF.Views
{
    /// <summary>
    /// OutputMarkView.xaml の相互作用ロジック
    /// </summary>
    public partial class OutputMarkView : UserControl
    {
        public OutputMarkView()
        {
            // Loads the XAML layout; this view keeps no state of its own.
            InitializeComponent();
        }
    }
}
