/*
 * Runs a dictation drill over the Chinese characters in the Words query parameter. The Words
 * setter splits the decoded text into one Charactor per Hanzi, keyed by position from 0. Each load
 * draws one at random, hides its written form, counts the draw and calls Pronounce. The reveal
 * command marks the current character as shown and sets a flag so the next load shows the same one
 * again instead of drawing. ResetOrientation sets the grid positions of two labels for landscape
 * or portrait.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Web;
using hyjiacan.py4n;
using 语文学习助手.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace 语文学习助手.ViewModels
{
    [QueryProperty(nameof(Words), nameof(Words))]
    public class WritingListenedViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds for each character how many times it has been drawn, starting at 0.
        /// </summary>
        private Dictionary<Charactor, int> wordsRecord = new Dictionary<Charactor, int>();
        private int _labelonerow;
        private int _labelonecolumn = 1;

        public ObservableCollection<Charactor> Items { get; }
        public Command LoadItemsCommand { get; }
        public Command ItemTapped { get; }
        public Func<ContentPage> GetParent { get; internal set; }

        private Charactor MainCharactor { get; set; }
        /// <summary>
        /// Maps positions 0 to n-1 to characters, which lets a random integer index pick one
        /// directly.
        /// </summary>
        private Dictionary<int, Charactor> wordsDictionary = new Dictionary<int, Charactor>();
        private int _labelonecolumnspan = 2;
        private int _labeltworow = 1;
        private int _labeltwocolumn = 1;
        private int _labeltwocolumnspan = 2; 

        public WritingListenedViewModel()
        {
            Title = "听写";
            Items = new ObservableCollection<Charactor>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
            ItemTapped = new Command(() => ExecuteRevealCommand());
           
            ResetOrientation();
        }
        public void ResetOrientation()
        {
            DisplayInfo mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            if (mainDisplayInfo.Width > mainDisplayInfo.Height)
            {
                // Landscape puts the two labels side by side in row 0, in columns 1 and 2, each
                // one column wide.
                LabelOneRow = 0;
                LabelTwoRow = 0;
                LabelOneColumn = 1;
                LabelTwoColumn = 2;
                LabelOneColumnSpan = 1;
                LabelTwoColumnSpan = 1;
            }
            else
            {
                // Portrait stacks the labels in rows 0 and 1 of column 1, each spanning two
                // columns.
                LabelOneColumn = 1;
                LabelTwoColumn = 1;
                LabelOneRow = 0;
                LabelTwoRow = 1;
                LabelOneColumnSpan = 2;
                LabelTwoColumnSpan = 2;
            }
        }
        public int LabelOneRow
        {
            get
            {
                return _labelonerow;
            }
            set
            {
                if (_labelonerow != value)
                {
                    _labelonerow = value;
                    OnPropertyChanged("LabelOneRow");
                }
            }
        }
        public int LabelOneColumn
        {
            get
            {
                return _labelonecolumn;
            }
            set
            {
                if (_labelonecolumn != value)
                {
                    _labelonecolumn = value;
                    OnPropertyChanged("LabelOneColumn");
                }
            }
        }
        public int LabelOneColumnSpan
        {
            get
            {
                return _labelonecolumnspan;
            }
            set
            {
                if (_labelonecolumnspan != value)
                {
                    _labelonecolumnspan = value;
                    OnPropertyChanged("LabelOneColumnSpan");
                }
            }
        }


        public int LabelTwoRow
        {
            get
            {
                return _labeltworow;
            }
            set
            {
                if (_labeltworow != value)
                {
                    _labeltworow = value;
                    OnPropertyChanged("LabelTwoRow");
                }
            }
        }
        public int LabelTwoColumn
        {
            get
            {
                return _labeltwocolumn;
            }
            set
            {
                if (_labeltwocolumn != value)
                {
                    _labeltwocolumn = value;
                    OnPropertyChanged("LabelTwoColumn");
                }
            }
        }
        public int LabelTwoColumnSpan
        {
            get
            {
                return _labeltwocolumnspan;
            }
            set
            {
                if (_labeltwocolumnspan != value)
                {
                    _labeltwocolumnspan = value;
                    OnPropertyChanged("LabelTwoColumnSpan");
                }
            }
        }


        private bool ShowingCharactor = false;
        /// <summary>
        /// Reveals the current character. The flag makes the next load show that same character
        /// again instead of drawing a new one. Before a character is drawn there is nothing to show.
        /// </summary>
        private void ExecuteRevealCommand()
        {
            if (MainCharactor == null)
                return;
            ShowingCharactor = true;
            MainCharactor.IsShowCharactor = true;
            IsBusy = true;
        }
        public void OnAppearing()
        {
            IsBusy = true;
        }

        async Task ExecuteLoadItemsCommand()
        {
            IsBusy = true;

            try
            {
                await Task.Run(() =>
                {
                    // Items is bound to the page, so it changes on the main thread.
                    Device.BeginInvokeOnMainThread(Items.Clear);
                    if (!ShowingCharactor)
                    {
                        // Next gives an index from 0 up to Count minus 1; with three characters it
                        // returns 0, 1 or 2. With no characters it returns 0, the lookup fails,
                        // MainCharactor stays null, and the later dereference throws, which the
                        // outer catch writes to debug output.
                        int index = new Random().Next(0, wordsDictionary.Count);
                        try
                        {
                            MainCharactor = wordsDictionary[index];
                        }
                        catch
                        {

                        }
                        try
                        {
                            // Counts one more draw for the chosen character.
                            wordsRecord[MainCharactor]++;
                        }
                        catch
                        {

                        }
                        // Hides the written form for the new draw; a reveal sets it back to true.
                        MainCharactor.IsShowCharactor = false;
                    }
                    else
                    {
                        // A reveal was pending: the flag is cleared and the current character is
                        // shown again without a new draw.
                        ShowingCharactor = false;
                    }
                    // Copies the reference so the deferred main-thread add uses the character
                    // chosen here even if MainCharactor changes before it runs.
                    var shown = MainCharactor;
                    Device.BeginInvokeOnMainThread(() => Items.Add(shown));
                    // Called on the worker thread from Task.Run, after the add has only been
                    // queued to the main thread.
                    MainCharactor.Pronounce();

                });
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;

            }
        }

        private string words = "";
        public string Words
        {
            get
            {
                return words;
            }
            set
            {
                // The text arrives URL-encoded from the route, as built by UnitViewModel, and is
                // decoded before use.
                value = HttpUtility.UrlDecode(value);
                int wordsPosition = 0;

                // Characters that are not Hanzi are skipped without taking a position, so the keys
                // stay consecutive; for a text of two Hanzi around a comma the positions are 0 and
                // 1.
                foreach (char rchar in value)
                {
                    if (!string.IsNullOrEmpty(rchar.ToString()) && PinyinUtil.IsHanzi(rchar))
                    {
                        var charactor = new Charactor(rchar);
                        // Add throws on a key that already exists, so these entries, which start
                        // at position 0, can be added only once per instance.
                        wordsDictionary.Add(wordsPosition, charactor);
                        wordsRecord.Add(charactor, 0);
                        wordsPosition++;
                    }
                }
                SetProperty(ref words, value);
            }
        }


    }
}
