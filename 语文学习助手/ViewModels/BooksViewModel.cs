/*
 * Loads the book list from DataStore into an observable collection and turns user actions into
 * Shell navigation. A tapped or selected book goes to UnitsPage with its name URL-encoded. A word
 * string passed to the listen or read command goes to WritingListenedPage or ReadingPage. Loading
 * goes through ExecuteLoadItemsCommand, which holds IsBusy true while it runs and clears it in its
 * finally block. ResetOrientation makes one of two layout flags true, using the display's width
 * and height.
 */
using 语文学习助手.Models;
using 语文学习助手.Views;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace 语文学习助手.ViewModels
{
    public class BooksViewModel : BaseViewModel
    {
        public BooksViewModel()
        {
            Title = "选书";
            Items = new System.Collections.ObjectModel.ObservableCollection<ShowBooks>();
            // The async lambda means Execute returns before the fetch finishes; progress shows
            // only through IsBusy.
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());

            // ItemTapped and the SelectedItem setter both end in OnItemSelected, so a tap and a
            // list selection navigate the same way.
            ItemTapped = new Command<ShowBooks>(OnItemSelected);

            // Both commands take the word string as their command parameter, and
            // OnWritingsSelected and OnReadingSelected ignore a null or empty one.
            ListenTapped= new Command<string>(OnWritingsSelected);
            ReadTapped= new Command<string>(OnReadingSelected);
            // Sets both layout flags from the screen as it is when the view model is built.
            ResetOrientation();
        }
        
        /// <summary>
        /// Exactly one of the two layouts is visible; hiding the old one first avoids a moment with
        /// both shown.
        /// </summary>
        public void ResetOrientation()
        {
            var displayinfo = DeviceDisplay.MainDisplayInfo;
            if (displayinfo.Width > displayinfo.Height)
            {
                ShowVertical = false;
                ShowHorizontal= true;
            }
            else
            {
                ShowHorizontal = false;
                ShowVertical = true;
            }
        }
        /// <summary>
        /// Vertical starts true and horizontal false, so a portrait layout shows before
        /// ResetOrientation runs.
        /// </summary>
        bool _showvertical = true;
        public bool ShowVertical
        {
            get => _showvertical;
            set
            {
                // PropertyChanged fires only on a real change, so repeating ResetOrientation with
                // the same screen causes no rebinding.
                if (_showvertical != value)
                {
                    _showvertical = value;
                    OnPropertyChanged();
                }
            }
        }
        bool _showhorizontal;
        public bool ShowHorizontal
        {
            get => _showhorizontal;
            set
            {
                if (_showhorizontal != value)
                {
                    _showhorizontal = value;
                    OnPropertyChanged();
                }
            }
        }
        async void OnWritingsSelected(string words)
        {
            if (string.IsNullOrEmpty(words))
                return;
            // URL-encoding keeps Hanzi and separators intact as a Shell query value.
            await Shell.Current.GoToAsync($"WritingListenedPage?Words={System.Web.HttpUtility.UrlEncode(words)}");
        }
        async void OnReadingSelected(string words)
        {
            if (string.IsNullOrEmpty(words))
                return;
            await Shell.Current.GoToAsync($"ReadingPage?Words={System.Web.HttpUtility.UrlEncode(words)}");
        }
        async Task ExecuteLoadItemsCommand()
        {
            IsBusy = true;

            try
            {
                // Cleared before the fetch, so a failed load leaves the list empty rather than
                // stale.
                Items.Clear();
                // If the fetch or its enumeration throws, the catch only logs it; any books added
                // before the failure stay in Items.
                var books = await DataStore.GetBooksAsync(true);
                foreach (var item in books)
                {
                    Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                // The error reaches debug output only; the user sees no message.
                Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Setting IsBusy starts the refresh bound to it; clearing the selection lets the same book
        /// be tapped again.
        /// </summary>
        public void OnAppearing()
        {
            IsBusy = true;
            SelectedItem = null;
        }
        public System.Collections.ObjectModel.ObservableCollection<ShowBooks> Items { get; }
        public Command LoadItemsCommand { get; }
        public Command<ShowBooks> ItemTapped { get; }
        public Command ListenTapped { get; }
        public Command ReadTapped { get; }

        ShowBooks _selectedItem;

        public ShowBooks SelectedItem
        {
            get => _selectedItem;
            // Every assignment, even an unchanged or null one, calls OnItemSelected; null just
            // returns.
            set
            {
                SetProperty(ref _selectedItem, value);
                // OnItemSelected runs after SetProperty, so the new selection is already stored
                // when navigation starts.
                OnItemSelected(value);
            }
        }

        /// <summary>
        /// Declared async void, so a navigation failure is not caught in this method.
        /// </summary>
        async void OnItemSelected(ShowBooks book)
        {
            if (book == null)
                return;

            // This will push the UnitsPage onto the navigation stack
            await Shell.Current.GoToAsync($"UnitsPage?BooksName={System.Web.HttpUtility.UrlEncode(book.BooksName)}");
        }
    }
}
