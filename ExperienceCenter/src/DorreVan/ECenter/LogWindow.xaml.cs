/*
 * Shows a list box for log entries, installing the caller's resource dictionary before the XAML
 * loads so that its resources resolve.
 */
using System.Windows;
using System.Windows.Controls;
using DorreVan.ECenter.ECLibrary;

namespace DorreVan.ECenter
{
	/// <summary>
	/// Interaction logic for the log window.
	/// </summary>
	public partial class LogWindow : Window
	{
		public LogWindow(ResourceDictionary r)
		{ 
			this.Resources = r;
			InitializeComponent();
		}
	}
}
