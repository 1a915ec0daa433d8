// Stand-in for the host app's Ixtelin.Synapse3.SaveRemappedButton: the modal "save your changes?" dialog shown when the
// user leaves a button with unsaved edits. Its result is "Save", "DontSave" or "Cancel".
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Synapse3.SaveRemappedButton
{
    public class MainWindow : Window
    {
        public string result = "Cancel";

        public MainWindow()
        {
            Name = "SaveRemappedButton";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (var answer in new[] { "Save", "DontSave", "Cancel" })
            {
                var button = new Button { Content = answer, Margin = new Thickness(5) };
                button.Click += (s, e) =>
                {
                    result = answer;
                    DialogResult = true;
                };
                buttons.Children.Add(button);
            }
            Content = buttons;
        }
    }
}
