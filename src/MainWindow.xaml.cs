/*
 * Main window whose only code loads its XAML-defined layout through InitializeComponent.
 */
using System.Windows;

namespace JRDBer4TF
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
