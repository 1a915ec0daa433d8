namespace Ixtelin.Synapse3.NanoleafUI
{	
	using System.Windows.Controls;
	using Ixtelin.Synapse3.Common;
	
	/// <summary>
	/// Nanoleaf Detection Control Class
	/// </summary>
	public partial class NanoleafDetectionControl : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NanoleafDetectionControl"/> class.
		/// </summary>
		public NanoleafDetectionControl()
		{
		    // All behaviour comes from the XAML.
		    InitializeComponent();
		}
	}
}
