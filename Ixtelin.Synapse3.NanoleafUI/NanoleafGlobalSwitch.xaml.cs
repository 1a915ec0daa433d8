namespace Ixtelin.Synapse3.NanoleafUI
{	
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;
	using System.Windows.Threading;
	using Ixtelin.Synapse3.Common;
	using Ixtelin.Synapse3.NanoleafViewModel;

	/// <summary>
	/// Nanoleaf Global Switch Class
	/// </summary>
	public partial class NanoleafGlobalSwitch : UserControl
	{
		/// <summary>
		/// Is Global Switch Dependency Property variable
		/// </summary>
		public static readonly DependencyProperty IsGlobalSwitchEnabledProperty = DependencyProperty.Register("IsGlobalSwitchEnabled", typeof(bool), typeof(NanoleafGlobalSwitch), new UIPropertyMetadata(true));

		/// <summary>
		/// Is Canvas Controller Dependency Property variable
		/// </summary>
		public static readonly DependencyProperty IsCanvasControllerProperty = DependencyProperty.Register("IsCanvasController", typeof(bool), typeof(NanoleafGlobalSwitch), new UIPropertyMetadata(true));
		
		/// <summary>
		/// Initializes a new instance of the <see cref="NanoleafGlobalSwitch"/> class.
		/// </summary>
		public NanoleafGlobalSwitch()
		{
		    // Both dependency properties default to true.
		    InitializeComponent();
		}	

		/// <summary>
		/// Gets or sets a value indicating whether this is Global Switch Enabled.
		/// </summary>
		public bool IsGlobalSwitchEnabled
        {
            get
            {
                return (bool)GetValue(IsGlobalSwitchEnabledProperty);
            }

            set
            {
                SetValue(IsGlobalSwitchEnabledProperty, value);
            }
        }

		/// <summary>
		/// Gets or sets a value indicating whether this is Canvas Controller.
		/// </summary>
		public bool IsCanvasController
        {
            get
            {
                return (bool)GetValue(IsCanvasControllerProperty);
            }

            set
            {
                SetValue(IsCanvasControllerProperty, value);
            }
        }

		/// <summary>
		/// Help Button implementation for popup.
		/// </summary>
		/// <param name="sender">Sender object.</param>
		/// <param name="e">Mouse event arguments</param>
		private void helpBtn_MouseEnter(object sender, MouseEventArgs e)
	    {
	        // Each tooltip opens only while its own header is visible, so only the tooltip for the
	        // current device type shows.
	        HelpBtnTooltipCanvas.IsOpen = (CanvasHeader.Visibility == Visibility.Visible);
	        HelpBtnTooltipCanvas.PlacementTarget = helpBtnCanvas;
	        HelpBtnTooltipCanvas.Placement = PlacementMode.Right;

	        HelpBtnTooltipLightPanel.IsOpen = (AuroraHeader.Visibility == Visibility.Visible);
	        HelpBtnTooltipLightPanel.PlacementTarget = helpBtnLightPanel;
	        HelpBtnTooltipLightPanel.Placement = PlacementMode.Right;
	    }

		/// <summary>
		/// Enhancement for Help button implementation for popup.
		/// </summary>
		/// <param name="sender">Sender object.</param>
		/// <param name="e">Mouse event arguments</param>
		private void helpBtn_MouseLeave(object sender, MouseEventArgs e)
	    {
	        // Both tooltips close together because either button's enter event may have opened
	        // both.
	        HelpBtnTooltipCanvas.IsOpen = false;
	        HelpBtnTooltipLightPanel.IsOpen = false;
	    }

        /// <summary>
        /// Event Preview User MouseUp for Help icon
        /// </summary>
        /// <param name="sender">The Sender object.</param>
        /// <param name="e">MouseButtonEventArgs</param>
        private void helpBtn_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A mouse-up reopens the tooltips, since a click can close them while the pointer
            // stays on the button.
            HelpBtnTooltipCanvas.IsOpen = (CanvasHeader.Visibility == Visibility.Visible);
            HelpBtnTooltipCanvas.PlacementTarget = helpBtnCanvas;
            HelpBtnTooltipCanvas.Placement = PlacementMode.Right;
            
            HelpBtnTooltipLightPanel.IsOpen = (AuroraHeader.Visibility == Visibility.Visible);
            HelpBtnTooltipLightPanel.PlacementTarget = helpBtnLightPanel;
            HelpBtnTooltipLightPanel.Placement = PlacementMode.Right;
        }

		/// <summary>
		/// To finish the process of "Clear Avatar" 
		/// </summary>
		/// <param name="sender">The Sender object.</param>
		/// <param name="e">RoutedEventArgs.</param>
		private void btnClearAvatar_Click(object sender, RoutedEventArgs e)
	    {
	        // This only opens the confirmation popup; the clearing happens from the confirm button
	        // inside it. StaysOpen is false, so an outside click cancels.
	        rzClearAvatarPop.IsOpen = true;
	    }

		/// <summary>
		/// Closes the confirmation popup once the unpair command has been given.
		/// </summary>
		/// <param name="sender">The Sender object.</param>
		/// <param name="e">RoutedEventArgs.</param>
		private void btnDeleteConfirm_Click(object sender, RoutedEventArgs e)
	    {
	        rzClearAvatarPop.IsOpen = false;
	    }
	}
}
