/*
 * Builds the mark grid in code. A header row names each mark position, then there is one row per
 * Options value with one radio button per position. Each button is bound through
 * EnumToBoolConverter to the view model property named after its position. Buttons share a group
 * per position, so each position column holds one chosen option.
 */
using JRDBer4TF.Helpers;
using JRDBer4TF.Services.Common;
using JRDBer4TF.Services.Settings;
using JRDBer4TF.ViewModels;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace JRDBer4TF.Views
{
    /// <summary>
    /// OutputMarkView.xaml の相互作用ロジック
    /// </summary>
    public partial class OutputMarkView : UserControl
    {
        public OutputMarkView()
        {
            InitializeComponent();
            DataContext = new OutputMarkViewModel();

            // 1行目はマーク2～8の見出し、2行目からはマークの種類ごとに、マーク2～8のラジオボタンを並べる
            var converter = new EnumToBoolConverter();
            var positions = Enum.GetValues<MarkPositions>();
            // The empty cell keeps the header row aligned with the option-name column below it.
            MarkGrid.Children.Add(new TextBlock());
            foreach (var position in positions)
            {
                MarkGrid.Children.Add(new TextBlock { Text = $"マーク{(int)position}" });
            }
            foreach (var option in Enum.GetValues<Options>())
            {
                MarkGrid.Children.Add(new TextBlock { Text = option.ToString() });
                foreach (var position in positions)
                {
                    var radioButton = new RadioButton { GroupName = position.ToString() };
                    radioButton.SetBinding(ToggleButton.IsCheckedProperty,
                        new Binding(position.ToString()) { Converter = converter, ConverterParameter = option });
                    MarkGrid.Children.Add(radioButton);
                }
            }
        }
    }
}
