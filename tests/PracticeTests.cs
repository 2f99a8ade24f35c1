/*
 * UI-level tests that drive the Xamarin.Forms app through Shell navigation and view-model commands
 * against a stub server started for each test. Each test signs in, then runs commands the way taps
 * would. It waits with AppHost.Shown and AppHost.Until for the resulting page or state, because
 * navigation and loading finish asynchronously. Speech and opened web pages are seen only as lines
 * in AppHost.Output. Character sets are compared after sorting, because the app builds word
 * strings whose character order is not fixed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using 语文学习助手.Models;
using 语文学习助手.Services;
using 语文学习助手.ViewModels;
using 语文学习助手.Views;

namespace Tests
{
    public class PracticeTests
    {
        // The characters of stubs/Server/books.json.
        const string AllWriting = "天地人一二三上了子月儿头里春冬风什么吃叫想告路";

        /// <summary>
        /// Orders the characters so that two strings holding the same set compare equal; for
        /// example "二一" and "一二" give the same result.
        /// </summary>
        static string Sorted(string words) => string.Concat(words.OrderBy(c => c));

        /// <summary>
        /// Pops one page with the relative route ".." and then returns the page that AppHost.Shown
        /// gives for T. A back navigation that lands on another page type therefore fails here.
        /// </summary>
        static async Task<T> Back<T>() where T : Page
        {
            await Shell.Current.GoToAsync("..");
            return await AppHost.Shown<T>();
        }

        [Fact]
        public async Task HomeButtonsPractiseTheWordsOfAllBooksFromTheServer()
        {
            await using var server = await AppHost.StartServer();
            await AppHost.SignedIn();
            // After sign-in the current page is the home page with an AboutViewModel. LoadBooks is
            // awaited so the commands below have the books to work from.
            var home = (AboutViewModel)Shell.Current.CurrentPage.BindingContext;
            await home.LoadBooks();

            home.ListenWordsCommand.Execute(null);
            var writing = (WritingListenedViewModel)(await AppHost.Shown<WritingListenedPage>()).BindingContext;
            // Listening practice over all books gives exactly the writing characters of every
            // book, compared as sets.
            Assert.Equal(Sorted(AllWriting), Sorted(writing.Words));

            await Back<AboutPage>();
            home.ReadWordCommand.Execute(null);
            var reading = (ReadingViewModel)(await AppHost.Shown<ReadingPage>()).BindingContext;
            // Reading practice covers more characters than the writing list (here 姓) and leaves
            // out punctuation such as the full-width comma.
            Assert.Contains('姓', reading.Words);
            Assert.DoesNotContain('，', reading.Words);

            await Back<AboutPage>();
            home.ReadAllWordCommand.Execute(null);
            reading = (ReadingViewModel)(await AppHost.Shown<ReadingPage>()).BindingContext;
            // ReadAllWordCommand reaches still more text, so 村 appears.
            Assert.Contains('村', reading.Words);

            await Back<AboutPage>();
            home.OpenWebCommand.Execute(null);
            // Opening the web page shows up only as an output line, so the test polls for it.
            await AppHost.Until(() => AppHost.Output.Contains("打开网页: https://aka.ms/xamarin-quickstart"));
        }

        [Fact]
        public async Task ChoosingBookUnitAndLessonOpensEachPage()
        {
            await using var server = await AppHost.StartServer();
            await AppHost.SignedIn();
            await Shell.Current.GoToAsync("//BooksPage");
            var books = (BooksViewModel)(await AppHost.Shown<BooksPage>()).BindingContext;
            // Books load in the background. The wait ends once loading has stopped and both books
            // from the stub are listed.
            await AppHost.Until(() => !books.IsBusy && books.Items.Count == 2);
            ShowBooks book = books.Items.Single(b => b.BooksName == "一年级上册");
            // Briefing joins names with Environment.NewLine, so the expected text is converted to
            // the platform's line break.
            Assert.Equal("第一单元\n第二单元".Replace("\n", System.Environment.NewLine), book.Briefing);
            // ListenTapped takes the word string as its parameter; here that is the first book's
            // Level0Words.
            books.ListenTapped.Execute(book.Level0Words);
            Assert.Equal(Sorted("天地人一二三上了子月儿头里"), Sorted(((WritingListenedViewModel)(await AppHost.Shown<WritingListenedPage>()).BindingContext).Words));
            await Back<BooksPage>();

            books.ItemTapped.Execute(book);
            var units = (UnitsViewModel)(await AppHost.Shown<UnitsPage>()).BindingContext;
            // The title is built from the chosen book name, so the wait also confirms which book
            // was opened.
            await AppHost.Until(() => !units.IsBusy && units.Items.Count == 2 && units.Title == "课本-一年级上册");
            Unit unit = units.Items.Single(u => u.UnitName == "第二单元");
            Assert.Equal("课文1\n课文2\n口语交际".Replace("\n", System.Environment.NewLine), unit.Briefing);

            units.ItemTapped.Execute(unit);
            var unitPage = await AppHost.Shown<UnitPage>();
            var lessons = (UnitViewModel)unitPage.BindingContext;
            await AppHost.Until(() => !lessons.IsBusy && lessons.Lessons.Count == 3 && lessons.Title == "课文-第二单元");

            // A row as the list builds it from UnitPage's template.
            var row = (StackLayout)unitPage.FindByName<CollectionView>("ItemsListView").ItemTemplate.CreateContent();
            // Attaching the row under the page's content places it in the page's element tree, as
            // a real list item would be.
            row.Parent = unitPage.Content;
            Lesson talk = lessons.Lessons.Single(l => l.LessonName == "口语交际");
            Lesson boat = lessons.Lessons.Single(l => l.LessonName == "课文2");
            row.BindingContext = talk;
            Assert.Equal("口语交际", ((Label)row.Children[0]).Text);
            // Picks the stack whose children are all buttons. Their visibility depends on the
            // lesson, and for 口语交际 only the third one, which opens reading practice, shows.
            var buttons = ((Grid)row.Children[1]).Children.OfType<StackLayout>().Single(s => s.Children.All(c => c is Button)).Children;
            Assert.Equal(new[] { false, false, true }, buttons.Select(b => b.IsVisible));
            ((Button)buttons[2]).Command.Execute(((Button)buttons[2]).CommandParameter);
            Assert.Equal(Sorted("你叫什么名字我们一起玩好吗"), Sorted(((ReadingViewModel)(await AppHost.Shown<ReadingPage>()).BindingContext).Words));
            await Back<UnitPage>();

            row.BindingContext = boat;
            // Tapping the row itself runs its gesture recognizer's command with its parameter,
            // which opens the lesson page for boat.
            var tap = (TapGestureRecognizer)row.GestureRecognizers[0];
            tap.Command.Execute(tap.CommandParameter);
            var lesson = (LessonViewModel)(await AppHost.Shown<LessonPage>()).BindingContext;
            // Accumulation is the last field that the lesson's load sets.
            await AppHost.Until(() => lesson.Accumulation == "弯弯的月亮。");
            Assert.Equal("小小的船", lesson.LessonTitle);
            Assert.Equal("第二单元", lesson.UnitName);
            // ReadingWords keeps the lesson's own order, so it is compared without sorting.
            Assert.Equal("的船两头在里看见", lesson.ReadingWords);

            lesson.WritingsTapped.Execute(null);
            // WritingsTapped passes the lesson's writing characters in order.
            Assert.Equal("月儿头里", ((WritingListenedViewModel)(await AppHost.Shown<WritingListenedPage>()).BindingContext).Words);
            await Back<LessonPage>();
            lesson.ReadingTapped.Execute(null);
            Assert.Equal("的船两头在里看见", ((ReadingViewModel)(await AppHost.Shown<ReadingPage>()).BindingContext).Words);
            await Back<LessonPage>();
            lesson.ReadAllTapped.Execute(null);
            string all = ((ReadingViewModel)(await AppHost.Shown<ReadingPage>()).BindingContext).Words;
            Assert.Contains('弯', all);
            Assert.DoesNotContain('，', all);

            // A lesson with no 识字表 still practises all its characters.
            await Back<LessonPage>();
            await Back<UnitPage>();
            lessons.ItemTapped.Execute(talk);
            lesson = (LessonViewModel)(await AppHost.Shown<LessonPage>()).BindingContext;
            // This lesson's loaded title is what shows that its load has finished.
            await AppHost.Until(() => lesson.LessonTitle == "我们做朋友");
            lesson.ReadAllTapped.Execute(null);
            Assert.Equal(Sorted("你叫什么名字我们一起玩好吗"), Sorted(((ReadingViewModel)(await AppHost.Shown<ReadingPage>()).BindingContext).Words));
        }

        [Fact]
        public async Task NewLessonSavesOnlyWhenFilledAndGoesBack()
        {
            await using var server = await AppHost.StartServer();
            await AppHost.SignedIn();
            // A route with a query sets BooksName on UnitsPage directly, without going through the
            // book list.
            await Shell.Current.GoToAsync("//BooksPage/UnitsPage?BooksName=一年级上册");
            await AppHost.Shown<UnitsPage>();
            // UnitID=x matches no unit, but the page still opens and offers its single toolbar
            // item.
            await Shell.Current.GoToAsync("UnitPage?UnitID=x");
            var unitPage = await AppHost.Shown<UnitPage>();

            unitPage.ToolbarItems.Single().Command.Execute(null);
            var item = (NewItemViewModel)(await AppHost.Shown<NewItemPage>()).BindingContext;
            // SaveCommand stays disabled until unit, name and content are all set and the content
            // is more than whitespace.
            Assert.False(item.SaveCommand.CanExecute(null));
            item.UnitName = "第三单元";
            item.ItemName = "识字3";
            Assert.False(item.SaveCommand.CanExecute(null));
            item.Content = " ";
            Assert.False(item.SaveCommand.CanExecute(null));
            item.Content = "日月明";
            Assert.True(item.SaveCommand.CanExecute(null));
            // Saving returns to the unit page.
            item.SaveCommand.Execute(null);
            await AppHost.Shown<UnitPage>();

            unitPage.ToolbarItems.Single().Command.Execute(null);
            item = (NewItemViewModel)(await AppHost.Shown<NewItemPage>()).BindingContext;
            // Cancel returns to the unit page without saving.
            item.CancelCommand.Execute(null);
            await AppHost.Shown<UnitPage>();
        }

        [Fact]
        public async Task DictationDrawsHanziSpeaksItAndShowsItOnDoubleTap()
        {
            await using var server = await AppHost.StartServer();
            await AppHost.SignedIn();
            // The words are URL-encoded into the query. The Latin letter and "!" are not Hanzi, so
            // only 上 or 学 can be drawn.
            await Shell.Current.GoToAsync("WritingListenedPage?Words=" + HttpUtility.UrlEncode("上a学!"));
            var page = await AppHost.Shown<WritingListenedPage>();
            var dictation = (WritingListenedViewModel)page.BindingContext;

            await AppHost.Until(() => dictation.Items.Count == 1 && !dictation.IsBusy);
            Charactor drawn = dictation.Items[0];
            // The character is drawn at random, so the expected pinyin is chosen to match
            // whichever one was drawn.
            Assert.Contains(drawn.charactor, new[] { "上", "学" });
            Assert.Equal(drawn.charactor == "上" ? "shàng" : "xué", drawn.tone);
            // The character starts hidden, and it has already been spoken, as the 朗读 line in the
            // output shows.
            Assert.False(drawn.IsShowCharactor);
            Assert.Contains("朗读: " + drawn.charactor, AppHost.Output);

            // A double tap reveals the item already drawn instead of drawing a new one.
            dictation.ItemTapped.Execute(null);
            await AppHost.Until(() => !dictation.IsBusy);
            Assert.True(drawn.IsShowCharactor);
            Assert.Same(drawn, dictation.Items[0]);

            // Rotation still relayouts after the page comes back: 选课 in the flyout, then 首页.
            ((IShellController)Shell.Current).OnFlyoutItemSelected(Shell.Current.Items[1]);
            await AppHost.Shown<BooksPage>();
            ((IShellController)Shell.Current).OnFlyoutItemSelected(Shell.Current.Items[0]);
            await AppHost.Shown<WritingListenedPage>();
            // Rotating changes the display, and the view model is expected to move the label to
            // column 2, row 0.
            DeviceDisplay.Rotate();
            // The finally rotates back so later tests start in the original orientation.
            try
            {
                Assert.Equal(2, dictation.LabelTwoColumn);
                Assert.Equal(0, dictation.LabelTwoRow);
            }
            finally
            {
                DeviceDisplay.Rotate();
            }

            // Before any character is drawn a double tap shows nothing.
            await Shell.Current.GoToAsync("WritingListenedPage?Words=abc");
            ((WritingListenedViewModel)(await AppHost.Shown<WritingListenedPage>()).BindingContext).ItemTapped.Execute(null);
        }

        [Fact]
        public async Task RecognitionShowsPinyinOnDoubleTapAndSpeaksCharacterThenAWord()
        {
            await using var server = await AppHost.StartServer();
            await AppHost.SignedIn();
            await Shell.Current.GoToAsync("ReadingPage?Words=" + HttpUtility.UrlEncode("天"));
            var reading = (ReadingViewModel)(await AppHost.Shown<ReadingPage>()).BindingContext;
            await AppHost.Until(() => reading.Items.Count == 1 && !reading.IsBusy);
            Charactor drawn = reading.Items[0];
            // Pinyin starts hidden.
            Assert.False(drawn.IsShowTone);

            reading.ItemTapped.Execute(null);
            // A double tap speaks the character and then a two-character word that holds it. The
            // pattern therefore waits for a 朗读 line with 天 next to one character that is neither
            // whitespace nor 、or 。 punctuation.
            await AppHost.Until(() => Regex.IsMatch(AppHost.Output, "朗读: (天[^\\s，。]|[^\\s，。]天)\n"));
            Assert.True(drawn.IsShowTone);
            Assert.Contains("朗读: 天\n", AppHost.Output);

            // Words without Hanzi leave nothing drawn, and a double tap must still not throw.
            await Shell.Current.GoToAsync("ReadingPage?Words=abc");
            ((ReadingViewModel)(await AppHost.Shown<ReadingPage>()).BindingContext).ItemTapped.Execute(null);
        }

        [Fact]
        public async Task WithoutTheBooksDataButtonsDoNothingAndLookupsFindNothing()
        {
            // The using block ends right after sign-in, so the server is disposed while the
            // signed-in session remains.
            await using (var server = await AppHost.StartServer())
                await AppHost.SignedIn();
            // The server is gone, so every fetch of the books comes back empty.
            var home = (AboutViewModel)Shell.Current.CurrentPage.BindingContext;
            await home.LoadBooks();
            home.ListenWordsCommand.Execute(null);
            // With no books the command does not navigate, and the home page stays current.
            Assert.IsType<AboutPage>(Shell.Current.CurrentPage);

            // A fresh MockDataStore gives null for unknown ids, while GetBookbyValueAsync still
            // returns a book carrying the requested name.
            var store = new MockDataStore();
            Assert.Empty(await store.GetBooksAsync());
            Assert.Null(await store.GetUnitAsync("x"));
            Assert.Null(await store.GetLessonAsync("x"));
            Assert.Equal("一年级上册", (await store.GetBookbyValueAsync("一年级上册")).BooksName);
        }

        [Fact]
        public async Task FillWordsFindsThePairsHoldingTheCharacter()
        {
            // FillWords collects each two-character pair of the text that holds the character, and
            // GetRandomWord draws among them.
            var tian = new Charactor('天');
            await tian.FillWords("天地，蓝天上");
            var found = new HashSet<string>();
            // If draws are uniform, each of the three words is missed by all 100 draws with chance
            // (2/3)^100, about 2.5e-18.
            for (int i = 0; i < 100; i++)
                found.Add(tian.GetRandomWord().Text);
            // The first 天 gives 天地, and the second gives both of its neighbours, 蓝天 and 天上.
            Assert.Equal(new[] { "天上", "天地", "蓝天" }, found.OrderBy(w => w));
        }
    }
}
