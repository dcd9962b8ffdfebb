using System.Linq;
using Xunit;

namespace Lanrotec.Tests.Core
{
    public class StringHelperTests
    {
        [Fact]
        public void EmptyValuesFallBack()
        {
            Assert.Equal("x", ((string)null).IfNullOrEmpty("x"));
            // With true, whitespace counts as empty.
            Assert.True(" ".IsEmpty(true));
            Assert.False(" ".IsEmpty());
            Assert.Equal("none", ((object)null).IsEmpty("none"));
        }

        [Fact]
        public void JoinWritesNullItemsAsEmpty()
        {
            Assert.Equal("1--x", ExString.Join("-", 1, null, "x"));
            Assert.Equal("a,b", ExString.Join(new[] { "a", "b" }));
        }

        [Fact]
        public void LeftAndRightCutByChars()
        {
            Assert.Equal("abc...", "abcdef".Left(3, "..."));
            Assert.Equal("ab", "ab".Left(3, "..."));
            Assert.Equal("ef", "abcdef".Right(2));
            Assert.Equal("a?b", "a?bc".LeftByte(3));
            // A byte count that ends inside a wide character drops that character whole.
            Assert.Equal("ab", "ab啊".LeftByte(System.Text.Encoding.Default.GetByteCount("ab啊") - 1));
        }

        [Fact]
        public void SplitItemsMatchWholeItemsOnly()
        {
            Assert.True("b".InStr("a,b,c", ","));
            // Only whole items match, so "b" does not match "bc".
            Assert.False("b".InStr("a,bc", ","));
            // The result is a character index: "b" starts at 2 in "a,b".
            Assert.Equal(2, ExString.IndexOfWithSplit("a,b", "b", ","));
        }

        [Fact]
        public void AddAndRemoveSubStrings()
        {
            Assert.Equal("a,b,c", "a,b".AddSubString("c", ","));
            Assert.Equal("c", "".AddSubString("c", ","));
            // With true, an item already present is not added again.
            Assert.Equal("a,b,c", "a,b".AddSubString("c", ",", true));
            Assert.Equal("a,b", "a,b".AddSubString("b", ",", true));
            Assert.Equal("a,c", "a,b,c".RemoveSubString("b", ","));
            // Each item of the removal list is removed.
            Assert.Equal("b", "a,b,c".RemoveSubString("a,c", ","));
        }

        [Fact]
        public void IndexOfBySplitFindsTheNthOccurrence()
        {
            // Finds the nth occurrence; -1 means the last one. Fewer occurrences than asked give
            // -1.
            Assert.Equal(4, "ab,ab,ab".IndexOfBySplit("b", 2));
            Assert.Equal(7, "ab,ab,ab".IndexOfBySplit("b", -1));
            Assert.Equal(-1, "ab".IndexOfBySplit("b", 2));
        }

        [Fact]
        public void ReplicateRepeatsWithSeparator()
        {
            Assert.Equal("aa,aa,aa", "aa".Replicate(3, ","));
            Assert.Equal("aaaa", "aa".Replicate(2));
        }

        [Fact]
        public void SplitStringPadsAndDistincts()
        {
            Assert.Equal(new[] { "a", "", "b" }, ExString.SplitString("a,,b", ","));
            // The result is padded with null up to the asked count.
            Assert.Equal(new[] { "a", "b", null }, ExString.SplitString("a,b", ",", 3));
            Assert.Equal(new[] { "a", "b" }, ExString.SplitString("a,b,a", ",", true));
            Assert.Empty(ExString.SplitString(null, ","));
            Assert.Equal(new[] { "啊啊" }, ExString.DistinctStringArray(new[] { "啊啊" }, 3));
        }

        [Fact]
        public void RandomStrHasTheAskedLength()
        {
            Assert.Equal(16, ExString.RandomStr(16, 16).Length);
            Assert.True(ExString.RandomStr(8, 9).All(char.IsDigit));
        }

        [Fact]
        public void UrlQueryIsReplacedOrAppended()
        {
            Assert.Equal("/a.aspx?deep=2&x=1", "/a.aspx?deep=1&x=1".FormateUrlQuery("deep", "2"));
            // The new pair goes before the fragment.
            Assert.Equal("/a.aspx?x=1&deep=2#top", "/a.aspx?x=1#top".FormateUrlQuery("deep", "2"));
            Assert.StartsWith("/t.aspx?deep=", "/t.aspx".BuildRandomUrl());
        }

        [Fact]
        public void EscapesForHtmlAndScript()
        {
            // The given characters and non-ASCII characters become decimal entities.
            Assert.Equal("a&#60;&#21834;", "a<啊".ToHtml('<'));
            Assert.Equal("&#60;b&#62; &#38; &#34;c&#34; &#39;", "<b> & \"c\" '".ToHtml());
            Assert.Equal("a\\u554a", ExString.ToJS("a啊"));
        }

        [Fact]
        public void ErrorMessageIsCutAtFirstMark()
        {
            // The message is cut at the first colon, and null gives "".
            Assert.Equal("Failed", "Failed: bad id".ConvertErrorMessage());
            Assert.Equal("", ((string)null).ConvertErrorMessage());
        }

        [Fact]
        public void StringLengthCountsWideCharsTwice()
        {
            // Each wide character counts as 2.
            Assert.Equal(4, ExString.GetStringLength("ab啊"));
            Assert.Equal("0000ff", ExString.ToHex("ff"));
        }
    }

    public class EnumerableHelperTests
    {
        [Fact]
        public void JoinCanSkipNulls()
        {
            Assert.Equal("1,2", new[] { 1, 2 }.Join(","));
            Assert.Equal("a,b", new object[] { "a", null, "b" }.Join(",", true));
            // The prefix and suffix wrap each item, not the whole string.
            Assert.Equal("'1','2'", new[] { 1, 2 }.Join(",", false, "'", "'"));
        }

        [Fact]
        public void BuildArrByIntIsInclusive()
        {
            Assert.Equal(new[] { 2, 3, 4, 5 }, ExIEnumerable.BuildArrByInt(2, 5));
            Assert.Equal(new[] { "No.02", "No.03" }, ExIEnumerable.BuildArrByInt(2, 3, "No.{0:00}"));
        }

        [Fact]
        public void IndexOfFindsSubsequence()
        {
            Assert.Equal(1, new[] { 1, 2, 3 }.IndexOf(new[] { 2, 3 }));
            Assert.Equal(-1, new[] { 1, 2, 3 }.IndexOf(new[] { 2, 4 }));
            // Returns the first place where the whole subsequence matches.
            Assert.Equal(2, new[] { 2, 1, 1, 2 }.IndexOf(new[] { 1, 2 }));
            Assert.Equal(2, new[] { 1, 2, 3 }.IndexOf(3));
        }

        [Fact]
        public void CompareIgnoresOrder()
        {
            // True when every item of the first sequence is in the second, in any order; the
            // second may hold extra items.
            Assert.True(new[] { 1, 2 }.Compare(new[] { 2, 1, 3 }));
            Assert.False(new[] { 1, 4 }.Compare(new[] { 1, 2 }));
        }

        [Fact]
        public void GetIfFallsBack()
        {
            var d = new System.Collections.Generic.Dictionary<string, int> { { "a", 1 } };
            Assert.Equal(1, d.GetIf("a", 9));
            Assert.Equal(9, d.GetIf("b", 9));
        }
    }
}
