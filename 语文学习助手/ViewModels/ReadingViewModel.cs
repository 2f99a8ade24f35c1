/*
 * Runs a character-reading drill. The Words query parameter is decoded into a list of Hanzi, and
 * each load either shows a random character with its tone hidden or speaks the character that was
 * just revealed. State alternates through ShowingCharactor: ItemTapped sets it and shows the tone,
 * and the next LoadItemsCommand clears it and speaks, so the load after that draws a new
 * character. Items holds the displayed character and in this class is changed only on the main
 * thread. ResetOrientation places the two labels side by side or stacked, depending on the display
 * shape.
 */
using LANVONEX;
using 语文学习助手.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using 语文学习助手.Services;
using System.Diagnostics;
using hyjiacan.py4n;

namespace 语文学习助手.ViewModels
{
    /// <summary>
    /// Shell sets Words from the Words query parameter that AboutViewModel builds when it navigates
    /// to ReadingPage.
    /// </summary>
    [QueryProperty(nameof(Words), nameof(Words))]
    public class ReadingViewModel : BaseViewModel
    {
        public ReadingViewModel()
        {
            Title = "识字";
            Items = new System.Collections.ObjectModel.ObservableCollection<语文学习助手.Models.Charactor>();

            // For display only
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());

            // Control command.
            ItemTapped = new Command(() =>
            {
                ExecuteRevealCommand();
            });
            ResetOrientation();
        }
        /// <summary>
        /// False while a character is shown with its tone hidden, and true after a tap has revealed
        /// it; ExecuteLoadItemsCommand branches on this flag.
        /// </summary>
        bool ShowingCharactor;
        int TotalWords;
        int AcceptedWords;
        int _labelonerow = 0;
        public int LabelOneRow
        {
            get => _labelonerow;
            set
            {
                if (_labelonerow != value)
                {
                    _labelonerow = value;
                    OnPropertyChanged();
                }
            }
        }

        int _labelonecolumn = 1;
        public int LabelOneColumn
        {
            get => _labelonecolumn;
            set
            {
                if (_labelonecolumn != value)
                {
                    _labelonecolumn = value;
                    OnPropertyChanged();
                }
            }
        }

        int _labelonecolumnspan = 2;
        public int LabelOneColumnSpan
        {
            get => _labelonecolumnspan;
            set
            {
                if (_labelonecolumnspan != value)
                {
                    _labelonecolumnspan = value;
                    OnPropertyChanged();
                }
            }
        }

        int _labeltworow = 1;
        public int LabelTwoRow
        {
            get => _labeltworow;
            set
            {
                if (_labeltworow != value)
                {
                    _labeltworow = value;
                    OnPropertyChanged();
                }
            }
        }

        int _labeltwocolumn = 1;
        public int LabelTwoColumn
        {
            get => _labeltwocolumn;
            set
            {
                if (_labeltwocolumn != value)
                {
                    _labeltwocolumn = value;
                    OnPropertyChanged();
                }
            }
        }

        int _labeltwocolumnspan = 2;
        public int LabelTwoColumnSpan
        {
            get => _labeltwocolumnspan;
            set
            {
                if (_labeltwocolumnspan != value)
                {
                    _labeltwocolumnspan = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Landscape puts the two labels in row 0 at columns 1 and 2, one column each. Portrait
        /// stacks them in rows 0 and 1 at column 1, each spanning two columns.
        /// </summary>
        public void ResetOrientation()
        {
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            if (displayInfo.Width > displayInfo.Height)
            {
                LabelOneRow = 0;
                LabelTwoRow = 0;
                LabelOneColumn = 1;
                LabelTwoColumn = 2;
                LabelOneColumnSpan = 1;
                LabelTwoColumnSpan = 1;

            }
            else
            {
                LabelOneColumn = 1;
                LabelTwoColumn = 1;
                LabelOneRow = 0;
                LabelTwoRow = 1;
                LabelOneColumnSpan = 2;
                LabelTwoColumnSpan = 2;
            }
        }
        /// <summary>
        /// wordsRecord counts how often each character has been drawn. wordsDictionary maps a
        /// running index to a character so one can be drawn by a random index.
        /// </summary>
        Dictionary<Charactor, int> wordsRecord = new Dictionary<Charactor, int>();
        Dictionary<int, Charactor> wordsDictionary = new Dictionary<int, Charactor>();

        void ExecuteRevealCommand()
        {
            // Does nothing until a character has been drawn. IsBusy stays set until a load's
            // finally block clears it.
            if (MainCharactor == null)
                return;
            MainCharactor.IsShowTone = true;
            ShowingCharactor = true;
            IsBusy = true;
        }
        Dictionary<string, Charactor> RejectedWords = new Dictionary<string, Charactor>();
        public void OnAppearing()
        {
            IsBusy = true;
            RejectedWords = new Dictionary<string, Charactor>();
        }
        async Task ExecuteLoadItemsCommand()
        {
            IsBusy = true;
            try
            {
                await Task.Run(() =>
                {

                    // Runs on a worker thread, so Items, bound to the page, changes on the main
                    // thread.
                    Device.BeginInvokeOnMainThread(Items.Clear);

                    if (!ShowingCharactor)
                    {
                        // Random.Next excludes its upper bound, so with three characters the index
                        // is 0, 1 or 2, matching the keys that the Words setter assigns.
                        var index = new Random().Next(0, wordsDictionary.Count);
                        try
                        {
                            MainCharactor = wordsDictionary[index];
                        }
                        catch { }
                        try
                        {
                            wordsRecord[MainCharactor]++;
                        }
                        catch { }
                        MainCharactor.IsShowTone = false;
                    }
                    else
                    {
                        ShowingCharactor = false;
                        // The revealed character stays on screen and is pronounced first. Once
                        // FillWords has processed Content, a random word is pronounced, and any
                        // failure in that step is logged rather than thrown.
                        if (MainCharactor != null)
                        {
                            MainCharactor.Pronounce();

                            MainCharactor.FillWords(Content).ContinueWith((t) =>
                            {
                                try
                                {
                                    word = MainCharactor.GetRandomWord();
                                    word.Pronounce();
                                }
                                catch (Exception ex)
                                {
                                    Logger.Instance.Log($"{ex.Message}:{ex.StackTrace}");
                                }
                            });
                        }
                    }
                    // Copying to a local fixes which character is added, since the main-thread
                    // delegate may run after MainCharactor has changed.
                    var shown = MainCharactor;
                    Device.BeginInvokeOnMainThread(() => Items.Add(shown));


                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
        Word word { get; set; }
        Charactor MainCharactor { get; set; }
        string words = "";
        public string Words
        {
            get => words;
            set
            {
                // Decoding reverses the encoding applied by AboutViewModel. Characters that are
                // not Hanzi, such as spaces or punctuation, are skipped, so 春 天! gives 春 at key 0
                // and 天 at key 1, each with a draw count of 0.
                value = System.Web.HttpUtility.UrlDecode(value);
                int i = 0;
                foreach (var c in value)
                {
                    if (string.IsNullOrEmpty(c.ToString()) || !PinyinUtil.IsHanzi(c))
                        continue;
                    var charactor = new Charactor(c);
                    wordsDictionary.Add(i++, charactor);
                    wordsRecord.Add(charactor, 0);
                }

                SetProperty(ref words, value);
            }
        }
        public Command LoadItemsCommand { get; }
        public Command ItemTapped { get; }
        /// <summary>
        /// Content is the text passed to FillWords when a revealed character is spoken.
        /// </summary>
        public string Content { get; set; }
        public Func<ContentPage> GetParent { get; internal set; }

        public System.Collections.ObjectModel.ObservableCollection<语文学习助手.Models.Charactor> Items { get; }
    }
}
