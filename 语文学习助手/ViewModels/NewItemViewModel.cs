/*
 * Holds the fields of an item-entry form and exposes Save and Cancel commands, both of which
 * return to the previous page. Save is enabled only while ValidateSave passes, and this is checked
 * again on every property change.
 */
using 语文学习助手.Models;
using System;
using Xamarin.Forms;

namespace 语文学习助手.ViewModels
{
    public class NewItemViewModel : BaseViewModel
    {
        public NewItemViewModel()
        {
            SaveCommand = new Command(OnSave, ValidateSave);
            CancelCommand = new Command(OnCancel);
            // Any property change re-evaluates whether Save can run, including IsBusy or Title
            // from the base class.
            this.PropertyChanged +=
                (_, __) => SaveCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Unit name, item name and content must each contain a non-whitespace character; the other
        /// fields are optional.
        /// </summary>
        bool ValidateSave()
        {
            return !String.IsNullOrWhiteSpace(unitName)
                            && !String.IsNullOrWhiteSpace(itemName)
                            && !String.IsNullOrWhiteSpace(content);
        }

        /// <summary>
        /// All fields start as null, and ValidateSave treats null the same as blank text.
        /// </summary>
        string unitName;
        string itemName;
        string title;
        string content;
        string readingWords;
        string writingWords;
        string accumulation;

        public string UnitName
        {
            get => unitName;
            set => SetProperty(ref unitName, value);
        }

        public string ItemName
        {
            get => itemName;
            set => SetProperty(ref itemName, value);
        }
        /// <summary>
        /// ItemTitle keeps its own field, separate from the base Title, and notifies under the name
        /// ItemTitle.
        /// </summary>
        public string ItemTitle
        {
            get => title;
            set => SetProperty(ref title, value);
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

        public Command SaveCommand { get; }
        public Command CancelCommand { get; }

        private async void OnCancel()
        {
            // This will pop the current page off the navigation stack
            await Shell.Current.GoToAsync("..");
        }

        private async void OnSave()
        {
            // This will pop the current page off the navigation stack
            await Shell.Current.GoToAsync("..");
        }
    }
}
