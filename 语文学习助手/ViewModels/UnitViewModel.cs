/*
 * Drives a page listing the lessons of one unit, chosen by the UnitID passed in the Shell route
 * query. Loading looks the unit up in the DataStore, sets the title from it and copies its lessons
 * into the bound Lessons collection. Tapping a lesson navigates to LessonPage with the lesson id,
 * and the listen and read commands navigate to WritingListenedPage or ReadingPage with URL-encoded
 * text. The ShowVertical and ShowHorizontal flags follow the screen shape, with exactly one of
 * them true after ResetOrientation.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Web;
using 语文学习助手.Models;
using 语文学习助手.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace 语文学习助手.ViewModels
{
    /// <summary>
    /// Shell copies the UnitID query parameter of the route into the UnitID property.
    /// </summary>
    [QueryProperty(nameof(UnitID), nameof(UnitID))]
    public class UnitViewModel : BaseViewModel
    {
        private Unit unit;
        private string unitId = "";
        public string UnitID
        {
            get
            {
                return unitId;
            }
            set
            {
                SetProperty(ref unitId, value);
            }
        }
        public async Task LoadItemId(string Id)
        {
            try
            {
                // When no unit has this id, unit becomes null and reading UnitName throws; the
                // empty catch swallows it and the title keeps its previous value.
                unit = await DataStore.GetUnitAsync(Id);
                Title = "课文-" + unit.UnitName;
            }
            catch (Exception)
            {
            }
        }
        public ObservableCollection<Lesson> Lessons { get; }
        public Command LoadItemsCommand { get; }
        public Command AddItemCommand { get; }
        public Command<Lesson> ItemTapped { get; }
        public Command ListenTapped { get; }
        public Command ReadTapped { get; }

        public UnitViewModel()
        {
            Title = "选课-单元";
            Lessons = new ObservableCollection<Lesson>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
            ItemTapped = new Command<Lesson>(OnItemSelected);
            // These commands take the text as their parameter; a null or empty string makes the
            // handler return without navigating.
            ListenTapped = new Command<string>(OnWritingsSelected);
            ReadTapped = new Command<string>(OnReadingSelected);

            AddItemCommand = new Command(OnAddItem);
            ResetOrientation();
        }
        public void ResetOrientation()
        {
            DisplayInfo mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            // A display wider than it is tall counts as landscape; a square display falls to the
            // portrait branch.
            if (mainDisplayInfo.Width > mainDisplayInfo.Height)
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
        private bool _showvertical = true; 
        public bool ShowVertical
        {
            get
            {
                return _showvertical;
            }
            set
            {
                if (_showvertical != value)
                {
                    _showvertical = value;
                    OnPropertyChanged("ShowVertical");
                }
            }
        }

        private bool _showhorizontal;
        public bool ShowHorizontal
        {
            get
            {
                return _showhorizontal;
            }
            set
            {
                if (_showhorizontal != value)
                {
                    _showhorizontal = value;
                    OnPropertyChanged("ShowHorizontal");
                }
            }
        }
        private async void OnWritingsSelected(string words)
        {
            if (string.IsNullOrEmpty(words))
                return;
            // The text is URL-encoded so characters that would break the query string survive;
            // WritingListenedViewModel.Words decodes it again.
            await Shell.Current.GoToAsync($"{nameof(WritingListenedPage)}?{nameof(WritingListenedViewModel.Words)}={HttpUtility.UrlEncode(words)}");
        }
        private async void OnReadingSelected(string words)
        {

            if (string.IsNullOrEmpty(words))
                return;
            await Shell.Current.GoToAsync($"{nameof(ReadingPage)}?{nameof(ReadingViewModel.Words)}={HttpUtility.UrlEncode(words)}");
        }
        /// <summary>
        /// Relies on UnitID having been set from the query before the command runs.
        /// </summary>
        async Task ExecuteLoadItemsCommand()
        {
            IsBusy = true;

            try
            {
                await LoadItemId(UnitID);

                try
                {
                    // The list is cleared before the loop, so if unit is null the loop throws, the
                    // inner catch swallows it and Lessons is left empty.
                    Lessons.Clear();
                    foreach (var lesson in unit.Lessons)
                    {
                        Lessons.Add(lesson);
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        public void OnAppearing()
        {
            IsBusy = true;
            // Resetting the selection here lets the same lesson be tapped again after returning to
            // this page; the setter calls OnItemSelected with null, which returns at once.
            SelectedItem = null;
        }

        private Lesson _selectedItem;

        public Lesson SelectedItem
        {
            get => _selectedItem;
            set
            {
                SetProperty(ref _selectedItem, value);
                // OnItemSelected runs on every set, even when the value did not change, so any
                // selection of a lesson navigates.
                OnItemSelected(value);
            }
        }

        async void OnAddItem(object obj)
        {
            // Navigates by the literal route name "NewItemPage" rather than by nameof.
            await Shell.Current.GoToAsync("NewItemPage");
        }

        async void OnItemSelected(Lesson item)
        {
            if (item == null)
                return;

            await Shell.Current.GoToAsync($"{nameof(LessonPage)}?{nameof(LessonViewModel.LessonId)}={item.Id}");
        }


    }
}
