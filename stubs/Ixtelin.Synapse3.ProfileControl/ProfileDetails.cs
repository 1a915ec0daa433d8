// Stand-in for the host's profile header control (assembly Ixtelin.Synapse3.ProfileControl): a profile drop-down bound
// to the plug-in view model's profile list and selection, its add/delete/duplicate/rename commands, and a name box.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Ixtelin.Synapse3.ProfileControl
{
    public class ProfileDetails : UserControl
    {
        public delegate void ReloadProfilesEvent();

        /// <summary>Raised when the drop-down opens, so the owner refreshes the list it shows.</summary>
        public event ReloadProfilesEvent ReloadProfiles;

        private readonly ComboBox cmbProfile = new ComboBox { DisplayMemberPath = "ProfileNameLocal", MinWidth = 150 };
        private readonly TextBox txtEditProfile = new TextBox { Visibility = Visibility.Collapsed, MinWidth = 150 };

        public ProfileDetails()
        {
            cmbProfile.SetBinding(ItemsControl.ItemsSourceProperty, "GetProfileList");
            cmbProfile.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedProfile") { Mode = BindingMode.TwoWay });
            cmbProfile.DropDownOpened += (s, e) => ReloadProfiles?.Invoke();
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(cmbProfile);
            panel.Children.Add(txtEditProfile);
            foreach (var name in new[] { "Add", "Delete", "Duplicate" })
            {
                var button = new Button { Content = name };
                button.SetBinding(ButtonBase.CommandProperty, name + "ProfileCommand");
                panel.Children.Add(button);
            }
            var rename = new Button { Content = "Rename" };
            rename.Click += (s, e) => ShowEditBox(true);
            panel.Children.Add(rename);
            // Enter renames the selected profile through the view model's edit command; Escape cancels.
            txtEditProfile.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                    ((ICommand)DataContext?.GetType().GetProperty("EditProfileCommand")?.GetValue(DataContext))?.Execute(txtEditProfile.Text);
                if (e.Key == Key.Enter || e.Key == Key.Escape)
                    ShowEditBox(false);
            };
            Content = panel;
        }

        /// <summary>Selects the listed profile shown under this name.</summary>
        public void SetProfile(string profileName)
        {
            foreach (var item in cmbProfile.Items)
            {
                if (Convert.ToString(item.GetType().GetProperty(cmbProfile.DisplayMemberPath)?.GetValue(item)) == profileName)
                {
                    cmbProfile.SelectedItem = item;
                    return;
                }
            }
        }

        public bool IsProfileWindowFocused() => cmbProfile.IsDropDownOpen || IsKeyboardFocusWithin;

        public bool IsEditProfileInFocus() => txtEditProfile.IsKeyboardFocusWithin;

        public void LostProfileEditFocus() => ShowEditBox(false);

        private void ShowEditBox(bool show)
        {
            txtEditProfile.Text = cmbProfile.Text;
            txtEditProfile.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            cmbProfile.Visibility = show ? Visibility.Collapsed : Visibility.Visible;
            if (show)
                txtEditProfile.Focus();
        }
    }
}
