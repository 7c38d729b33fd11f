/*
 * Avalonia user control code-behind whose content is defined in paired XAML markup.
 */
using Avalonia.Controls;

namespace Gml.Launcher.Views.Components;

public partial class ServerListComponent : UserControl{
	public ServerListComponent(){
		// Loads the XAML-defined child elements; without it the control stays empty.
		InitializeComponent();
	}
}
