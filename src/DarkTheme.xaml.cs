/*
 * Resource dictionary whose entries are declared in its paired XAML file.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentazo
{
	public partial class DarkTheme : ResourceDictionary
	{
		public DarkTheme()
		{
			// Loads the XAML-declared resources into this dictionary.
			InitializeComponent();
		}
	}
}
