/*
 * Lists the units of one book. Shell passes the book name as BooksName. Each run of
 * LoadItemsCommand fetches that book from DataStore, sets the title and refills Items with the
 * book's Units. Tapping or selecting a unit navigates to UnitPage with the unit's Id. The listen
 * and read commands forward a URL-encoded word string to WritingListenedPage or ReadingPage.
 * ResetOrientation sets one of two layout flags, and a square screen counts as portrait.
 */
using 语文学习助手.Models;
using 语文学习助手.Views;
using System;
using System.Threading.Tasks;
using System.Diagnostics;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace 语文学习助手.ViewModels
{
    /// <summary>
    /// Shell writes the BooksName query value into the property, and loading waits for the next
    /// refresh.
    /// </summary>
    [QueryProperty(nameof(BooksName), nameof(BooksName))]
    public class UnitsViewModel : BaseViewModel
    {
        public UnitsViewModel()
        {
            Title = "选课";
            Items = new System.Collections.ObjectModel.ObservableCollection<Unit>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());

            // ItemTapped and the SelectedItem setter both end in OnItemSelected.
            ItemTapped = new Command<Unit>(OnItemSelected);

            // A null or empty word string is ignored by both handlers.
            ListenTapped = new Command<string>(OnWritingsSelected);
            ReadTapped = new Command<string>(OnReadingSelected);
            ResetOrientation();
        }
        /// <summary>
        /// If GetBookbyValueAsync throws, book keeps its previous value, and the refresh shows that
        /// book's units again. A null result instead makes the Units read in
        /// ExecuteLoadItemsCommand throw.
        /// </summary>
        ShowBooks book;
        /// <summary>
        /// Only stores the name; the book is fetched when LoadItemsCommand runs.
        /// </summary>
        public string BooksName
        {
            get => booksName;
            set => SetProperty(ref booksName, value);
        }
        string booksName = "";

        /// <summary>
        /// Called and awaited by ExecuteLoadItemsCommand, not from the BooksName setter.
        /// </summary>
        public async Task LoadItemId(string booksName)
        {
            try
            {
                // When the lookup fails the book stays null and the Units read below throws, which
                // the load command catches.
                book = await DataStore.GetBookbyValueAsync(booksName);
                // The title becomes "课本-" followed by the book name.
                Title = "课本-" + book.BooksName;
            }
            catch (Exception)
            {
                // The exception is dropped, and Title keeps its old value when the lookup result
                // is null.
                Debug.WriteLine("Failed to Load books");
            }
        }

        public void ResetOrientation()
        {
            var displayinfo = DeviceDisplay.MainDisplayInfo;
            // Only a strictly wider screen is horizontal; a square one falls to the portrait
            // branch.
            if (displayinfo.Width > displayinfo.Height)
            {
                ShowVertical = false;
                ShowHorizontal = true;
            }
            else
            {
                ShowHorizontal = false;
                ShowVertical = true;
            }
        }
        /// <summary>
        /// Starts as portrait, vertical true and horizontal false, before ResetOrientation runs.
        /// </summary>
        bool _showvertical = true;
        public bool ShowVertical
        {
            get => _showvertical;
            set
            {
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
            // URL-encoding keeps Hanzi intact in the Shell query value.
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
            // IsBusy stays true for the whole book lookup and list rebuild, and finally clears it
            // on every path.
            IsBusy = true;

            try
            {
                // The book is reloaded before each refresh, so the unit list follows the current
                // BooksName.
                await LoadItemId(BooksName);
                // This runs even when LoadItemId swallowed a failure. With a null book, Items is
                // emptied, book.Units then throws, and the catch below leaves the list empty.
                Items.Clear();
                foreach (var item in book.Units)
                {
                    Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                // Errors reach debug output only; no alert is shown.
                Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public void OnAppearing()
        {
            IsBusy = true;
            // Clearing the selection lets the same unit be chosen again; the setter then calls
            // OnItemSelected(null), which returns at once.
            SelectedItem = null;
        }
        public System.Collections.ObjectModel.ObservableCollection<语文学习助手.Models.Unit> Items { get; }
        public Command LoadItemsCommand { get; }
        public Command<Unit> ItemTapped { get; }
        public Command ListenTapped { get; }
        public Command ReadTapped { get; }

        Unit _selectedItem;

        public Unit SelectedItem
        {
            get => _selectedItem;
            set
            {
                // OnItemSelected runs on every assignment, including unchanged and null ones.
                SetProperty(ref _selectedItem, value);
                OnItemSelected(value);
            }
        }

        /// <summary>
        /// Declared async void, so a navigation failure is not caught in this method.
        /// </summary>
        async void OnItemSelected(Unit unit)
        {
            if (unit == null)
                return;

            // This will push the UnitPage onto the navigation stack
            await Shell.Current.GoToAsync($"UnitPage?UnitID={unit.Id}");
        }
    }
}
