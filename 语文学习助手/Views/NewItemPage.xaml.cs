/*
 * Compiled-XAML page for adding an item; each new instance loads its layout and binds it to a new
 * view model.
 */
using 语文学习助手.Models;
using 语文学习助手.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace 语文学习助手.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewItemPage : ContentPage
    {
        public Lesson Item { get; set; }

        public NewItemPage()
        {
            InitializeComponent();
            // XAML bindings resolve against this view model.
            BindingContext = new NewItemViewModel();
        }
    }
}
