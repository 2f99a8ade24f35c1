/*
 * Shows one lesson and forwards its word strings to the writing or reading pages. Shell passes
 * LessonId in the query, and setting it calls LoadItemId. LoadItemId fetches the Lesson from
 * DataStore, stores it in the private lesson property and copies its fields into bindable
 * properties. The three tap commands read from that stored lesson, not from the bindable copies.
 * Orientation is chosen once at construction from the display's width and height.
 */
using System;
using System.Diagnostics;
using Xamarin.Forms;
using 语文学习助手.Models;
using Xamarin.Essentials;

namespace 语文学习助手.ViewModels
{
    /// <summary>
    /// Shell assigns the query value named LessonId to the LessonId property, and that assignment
    /// starts the load.
    /// </summary>
    [QueryProperty(nameof(LessonId), nameof(LessonId))]
    public class LessonViewModel : BaseViewModel
    {
        public LessonViewModel()
        {
            // Each handler checks the private lesson first, so taps before a successful load do
            // nothing.
            WritingsTapped= new Command(OnWritingsSelected);
            ReadingTapped= new Command(OnReadingSelected);
            ReadAllTapped= new Command(OnReadAllSelected);
            ResetOrientation();
        }
        public void ResetOrientation()
        {
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            // Equal width and height count as landscape here, unlike the other view models' tests.
            Orientation = displayInfo.Width < displayInfo.Height ? StackOrientation.Vertical : StackOrientation.Horizontal;
        }
        StackOrientation _orientation;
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
        /// <summary>
        /// A null lesson covers both a load still in progress and a failed one where GetLessonAsync
        /// returned null.
        /// </summary>
        async void OnWritingsSelected()
        {
            if (lesson == null || string.IsNullOrEmpty(lesson.WritingWords))
                return;
            await Shell.Current.GoToAsync($"WritingListenedPage?Words={System.Web.HttpUtility.UrlEncode(lesson.WritingWords)}");
        }
        async void OnReadingSelected()
        {
            if (lesson == null || string.IsNullOrEmpty(lesson.ReadingWords))
                return;
            await Shell.Current.GoToAsync($"ReadingPage?Words={System.Web.HttpUtility.UrlEncode(lesson.ReadingWords)}");
        }
        /// <summary>
        /// Reads Level2Words, which has no bindable copy in this class.
        /// </summary>
        async void OnReadAllSelected(object obj)
        {
            if (lesson == null || string.IsNullOrEmpty(lesson.Level2Words))
                return;
            await Shell.Current.GoToAsync($"ReadingPage?Words={System.Web.HttpUtility.UrlEncode(lesson.Level2Words)}");
        }
        /// <summary>
        /// The lessonId field is written directly in its setter, so LessonId raises no change
        /// notification; the other fields go through SetProperty.
        /// </summary>
        string lessonId;
        string unitName;
        string lessonName;
        string lessonTitle;
        string content;
        string readingWords;
        string writingWords;
        string accumulation;
        public Command WritingsTapped { get; }
        public Command ReadingTapped { get; }
        public Command ReadAllTapped { get; }
        /// <summary>
        /// Id is a plain auto-property set during the load, and it raises no PropertyChanged.
        /// </summary>
        public string Id { get; set; }
        public string UnitName
        {
            get => unitName;
            set => SetProperty(ref unitName, value);
        }

        public string LessonName
        {
            get => lessonName;
            set => SetProperty(ref lessonName, value);
        }
        public string LessonTitle
        {
            get => lessonTitle;
            set => SetProperty(ref lessonTitle, value);
        }

        public string Content
        {
            get => content;
            set => SetProperty(ref content, value);
        }
        public string ReadingWords
        {
            get => readingWords;
            set => SetProperty(ref readingWords, value);
        }
        public string WritingWords
        {
            get => writingWords;
            set => SetProperty(ref writingWords, value);
        }
        public string Accumulation
        {
            get => accumulation;
            set => SetProperty(ref accumulation, value);
        }

        /// <summary>
        /// Shell sets this from the query; the setter starts the load without awaiting it.
        /// </summary>
        public string LessonId
        {
            get
            {
                return lessonId;
            }
            set
            {
                lessonId = value;
                // Every assignment reloads, even when the id is the same as before.
                LoadItemId(value);
            }
        }

        /// <summary>
        /// async void: any exception after the first await is only logged here, and the fields keep
        /// their previous values.
        /// </summary>
        public async void LoadItemId(string itemId)
        {
            try
            {
                // If this returns null, the next line throws NullReferenceException and the catch
                // logs it; lesson is then null, so the tap commands return early.
                lesson = await DataStore.GetLessonAsync(itemId);
                // Fields are copied in this order, so an exception partway leaves the earlier
                // properties updated and the later ones as they were.
                Id = lesson.Id;
                UnitName = lesson.UnitName;
                LessonName = lesson.LessonName;
                LessonTitle = lesson.Title;
                Content = lesson.Content;
                ReadingWords = lesson.ReadingWords;
                WritingWords = lesson.WritingWords;
                Accumulation = lesson.Accumulation;
            }
            catch (Exception)
            {
                // The exception itself is dropped; only this fixed message reaches debug output.
                Debug.WriteLine("Failed to Load lesson");
            }
        }
        /// <summary>
        /// Holds the last fetched Lesson; the commands read WritingWords, ReadingWords and
        /// Level2Words from it directly.
        /// </summary>
        Lesson lesson { get; set; }
    }
}
