/*
 * Drives the welcome page. It turns the loaded books' word lists into strings of characters and
 * navigates to the listening or reading pages with them. LoadBooks fills the book set from the
 * data store, and the three protected word properties then lazily merge one word level across all
 * books and cache the result. Each navigation command reads its property, does nothing when it is
 * empty, and URL-encodes the characters into the Words query parameter. ResetOrientation, also run
 * from the constructor, picks a landscape or portrait arrangement from the main display's size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using 语文学习助手.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace 语文学习助手.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        public AboutViewModel()
        {
            Title = "欢迎";
            OpenWebCommand = new Command(async () => await Browser.OpenAsync("https://aka.ms/xamarin-quickstart"));
            // Level0 words go to the listening page, and Level1 and Level2 words go to the reading
            // page. ReadWordCommand and ReadAllWordCommand therefore share a route and differ only
            // in the word set they send.
            ListenWordsCommand = new Command(async () =>
            {
                if (string.IsNullOrEmpty(WritingWords))
                    return;
                // URL-encoding keeps the Hanzi intact inside the query string, and
                // ReadingViewModel.Words decodes them again on arrival.
                await Shell.Current.GoToAsync($"WritingListenedPage?Words={System.Web.HttpUtility.UrlEncode(WritingWords)}");
            });
            ReadWordCommand = new Command(async () =>
            {
                if (string.IsNullOrEmpty(ReadingWords))
                    return;
                await Shell.Current.GoToAsync($"ReadingPage?Words={System.Web.HttpUtility.UrlEncode(ReadingWords)}");
            });
            ReadAllWordCommand = new Command(async () =>
            {
                if (string.IsNullOrEmpty(AllReadingWords))
                    return;
                await Shell.Current.GoToAsync($"ReadingPage?Words={System.Web.HttpUtility.UrlEncode(AllReadingWords)}");
            });
            ResetOrientation();
        }
        private bool _showhead;
        private StackOrientation _orientation;
        public void ResetOrientation()
        {
            var displayinfo = DeviceDisplay.MainDisplayInfo;
            // A display wider than tall counts as landscape, which hides the header and lays
            // content out horizontally; a square display takes the portrait branch.
            if (displayinfo.Width > displayinfo.Height)
            {
                Showhead = false;
                Orientation = StackOrientation.Horizontal;
            }
            else
            {
                Showhead = true;
                Orientation = StackOrientation.Vertical;
            }
        }
        public bool Showhead
        {
            get => _showhead;
            set
            {
                if (_showhead != value)
                {
                    _showhead = value;
                    OnPropertyChanged();
                }
            }
        }
        public StackOrientation Orientation
        {
            get => _orientation;
            set
            {
                if (_orientation != value)
                {
                    _orientation = value;
                    OnPropertyChanged();
                }
            }
        }
        public async Task LoadBooks()
        {
            books = await DataStore.GetBooksAsync(true) as HashSet<ShowBooks>;
        }
        IEnumerable<ShowBooks> books = new HashSet<ShowBooks>();
        string writingWords = "";
        protected string WritingWords
        {
            get
            {
                // The merged string is built on the first read once books is non-empty and is then
                // kept. While no books are loaded it stays empty and is retried on the next read.
                // Once it holds a value, a later LoadBooks does not change it.
                if (string.IsNullOrEmpty(writingWords))
                    if (books.Count() > 0)
                    {
                        // The HashSet drops characters that several books share. Level0Words of 春天
                        // and 天地 give three characters, 春, 天 and 地, in set order rather than book
                        // order.
                        HashSet<char> words = new HashSet<char>();
                        foreach (var item in books)
                        {
                            words.UnionWith(item.Level0Words);
                        }
                        writingWords = new string(words.ToArray());
                    }
                return writingWords;
            }
        }
        string readingWords = "";
        protected string ReadingWords
        {
            get
            {
                if (string.IsNullOrEmpty(readingWords))
                    if (books.Count() > 0)
                    {
                        HashSet<char> words = new HashSet<char>();
                        foreach (var item in books)
                        {
                            words.UnionWith(item.Level1Words);
                        }
                        readingWords = new string(words.ToArray());
                    }

                return readingWords;
            }
        }
        string allReadingWords = "";
        protected string AllReadingWords
        {
            get
            {
                if (string.IsNullOrEmpty(allReadingWords))
                    if (books.Count() > 0)
                    {
                        HashSet<char> words = new HashSet<char>();
                        foreach (var item in books)
                        {
                            words.UnionWith(item.Level2Words);
                        }
                        allReadingWords = new string(words.ToArray());
                    }
                return allReadingWords;
            }
        }

        public System.Windows.Input.ICommand OpenWebCommand { get; }
        public System.Windows.Input.ICommand ListenWordsCommand { get; }
        public System.Windows.Input.ICommand ReadWordCommand { get; }
        public System.Windows.Input.ICommand ReadAllWordCommand { get; }
    }
}
