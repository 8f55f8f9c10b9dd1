/*
 * Page model for the main navigation page, with no behaviour of its own.
 */
using Xamvvm;

namespace rentazo
{
    public class MainNavigationPageModel : BasePageModel
    {
        public MainNavigationPageModel()
        {
        }
    }
}
