/*
 * Checks the model classes without a device or server: the tone-marked pinyin of a Charactor, the
 * distinct hanzi that Lesson and ShowBooks collect, the round trip of ShowBooks through
 * BooksContent, and malformed BooksContent.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using 语文学习助手.Models;

namespace Tests
{
    public class ModelTests
    {
        [Fact]
        public void CharactorShowsItsToneMarkedPinyin()
        {
            Assert.Equal("tiān", new Charactor('天').tone);
            Assert.Equal("hǎo", new Charactor('好').tone);
            Assert.Equal("好", new Charactor('好').charactor);
        }

        [Fact]
        public void LessonLevel2WordsKeepsOnlyDistinctHanzi()
        {
            var lesson = new Lesson { ReadingWords = "天地", WritingWords = "人天", Content = "天地人，a你!" };
            // The expected order shows ReadingWords first (天地), then WritingWords (人, since 天
            // repeats), then Content (你); the punctuation and the "a" are not hanzi and are
            // dropped.
            Assert.Equal("天地人你", lesson.Level2Words);
        }

        [Fact]
        public void BooksContentRoundTripsUnitsAndUnitesTheirWords()
        {
            var book = new ShowBooks();
            book.Units.Add(new Unit { UnitName = "第一单元", Lessons = new List<Lesson> { new Lesson { LessonName = "识字1", WritingWords = "天人", ReadingWords = "天地" } } });
            book.Units.Add(new Unit { UnitName = "第二单元", Lessons = new List<Lesson> { new Lesson { LessonName = "识字2", WritingWords = "人口", ReadingWords = "口耳", Content = "目" } } });

            var copy = new ShowBooks { BooksContent = book.BooksContent };

            Assert.Equal(new[] { "识字1", "识字2" }, copy.Units.SelectMany(u => u.Lessons).Select(l => l.LessonName));
            // The WritingWords of both lessons, 天人 and 人口, with the repeated 人 kept once.
            Assert.Equal("天人口", copy.Level0Words);
            Assert.Equal("天地口耳", copy.Level1Words);
            // Sorted before comparing, so the test pins only which characters Level2Words holds
            // and not their order.
            Assert.Equal("天地人口耳目", string.Concat(copy.Level2Words.OrderBy(c => "天地人口耳目".IndexOf(c))));
            Assert.Equal("第一单元\n第二单元".Replace("\n", System.Environment.NewLine), copy.Briefing);
        }

        [Fact]
        public void MalformedBooksContentLeavesNoUnits()
        {
            // Text that is not JSON leaves Units empty and does not throw.
            Assert.Empty(new ShowBooks { BooksContent = "{不是JSON" }.Units);
        }
    }
}
