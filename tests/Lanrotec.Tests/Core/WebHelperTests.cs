using System;
using System.IO;
using System.Linq;
using System.Web;
using Lanrotec.Collections;
using Lanrotec.Core;
using Lanrotec.Core.Security;
using Lanrotec.Core.Web;
using Xunit;

namespace Lanrotec.Tests.Core
{
    /// <summary>
    /// Paging and URL tests set a request with Site.Request inside Site.Run, since both read the
    /// current request; the rest are plain calls.
    /// </summary>
    public class WebHelperTests
    {
        class Row { public string Name { get; set; } public int Size { get; set; } }

        static readonly IQueryable<Row> Rows = new[] { new Row { Name = "b", Size = 1 }, new Row { Name = "a", Size = 3 }, new Row { Name = "c", Size = 2 } }.AsQueryable();

        [Fact]
        public void PagingSortsByRequestedColumnThenPages() { Site.Run(PagingSortsByRequestedColumnThenPagesInSite); }
        static void PagingSortsByRequestedColumnThenPagesInSite()
        {
            // Sizes b=1, a=3, c=2 sorted descending give a, c, b, and start=1, limit=1 take only
            // c. The lower-case "size" still has to match the Size property.
            Site.Request("a.ashx", "sort=size&dir=DESC&start=1&limit=1");
            var paging = new PagingHelper();
            Assert.Equal(new[] { "c" }, paging.Paged(Rows).Select(r => r.Name));
            Assert.Equal(1, paging.PageStart);
            Assert.Equal(1, paging.PageSize);
        }

        [Fact]
        public void PagingFallsBackToDefaultSort() { Site.Run(PagingFallsBackToDefaultSortInSite); }
        static void PagingFallsBackToDefaultSortInSite()
        {
            Site.Request("a.ashx", "start=0&limit=2");
            // With no sort in the query, the given default Name asc applies: a, b, c, cut to two
            // by limit=2.
            Assert.Equal(new[] { "a", "b" }, new PagingHelper().Paged(Rows, "Name", "asc").Select(r => r.Name));
            // An unknown column leaves the source order b, a, c as it is.
            Assert.Equal(new[] { "b", "a", "c" }, new PagingHelper().Sorting(Rows, "NoSuchColumn").Select(r => r.Name));
        }

        [Fact]
        public void UrlsResolveFromApplicationRoot() { Site.Run(UrlsResolveFromApplicationRootInSite); }
        static void UrlsResolveFromApplicationRootInSite()
        {
            Site.Request("a.ashx", "");
            // The test site's application root is "/", so "~/" maps straight onto it.
            Assert.Equal("/skin/", WebUtils.ResolveUrl("~/skin/"));
            // A relative URL is rooted the same way, and the {0} placeholder must come through
            // unescaped.
            Assert.Equal("/share.aspx?c={0}", WebUtils.ResolveClientUrl("share.aspx?c={0}"));
            Assert.EndsWith("/App_Data/Seed.sql", WebUtils.MapPath("~/App_Data/Seed.sql"));
            // Already rooted or absolute URLs pass through unchanged.
            Assert.Equal("/Base/Resource/", WebUtils.ResolveUrl("/Base/Resource/"));
            Assert.Equal("http://h/s?c={0}", WebUtils.ResolveClientUrl("http://h/s?c={0}"));
        }

        [Fact]
        public void DesRoundTripsAndShaIsUpperHex()
        {
            // The key is eight characters, the DES key length. The output is upper-case hex, and
            // non-ASCII text must survive the round trip.
            var secret = Encrypt.DesEncrypt("用户 password", "12345678");
            Assert.Matches("^[0-9A-F]+$", secret);
            Assert.Equal("用户 password", Encrypt.DesDecrypt(secret, "12345678"));
            Assert.Equal("abc", new DES("abcdefgh").Decrypt(new DES("abcdefgh").Encrypt("abc")));
            // The standard SHA-1 test vector for "abc", in upper-case hex.
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", Encrypt.EncryptStr("abc"));
            // Hashed from many threads at once, two inputs give exactly two hashes.
            Assert.Equal(2, Enumerable.Range(0, 20000).AsParallel().Select(i => Encrypt.EncryptStr(i % 2 == 0 ? "abc" : new string('x', 1000))).Distinct().Count());
            Assert.Equal("x", Encrypt.DecryptFromBase64(Encrypt.EncryptToBase64("x", "87654321"), "87654321"));
        }

        [Fact]
        public void RegexChecksAcceptAndRefuse()
        {
            Assert.True(MyRegex.IsMail("a.b@box.cn", false));
            Assert.False(MyRegex.IsMail("a.b@", false));
            // The second argument lets an empty value pass.
            Assert.True(MyRegex.IsMail("", true));
            Assert.True(MyRegex.IsNumber("12", IntType.Positive, false));
            // Positive excludes zero, while PositiveAndZero accepts it.
            Assert.False(MyRegex.IsNumber("0", IntType.Positive, false));
            Assert.True(MyRegex.IsNumber("0", IntType.PositiveAndZero, false));
            Assert.True(MyRegex.IsNumber("-3", 4, false));
            Assert.True(MyRegex.IsIP("192.168.1.20"));
            // 256 is outside the range of one address part.
            Assert.False(MyRegex.IsIP("256.1.1.1"));
            Assert.True(MyRegex.IsDomain(true, "http://box.lanrotec.cn/a"));
        }

        [Fact]
        public void FileNamesRefuseReservedChars()
        {
            // CJK letters, spaces and dots are allowed, but a slash or an empty name is refused.
            Assert.True(MyRegex.IsFileName("报告 v2.docx"));
            Assert.False(MyRegex.IsFileName("a/b"));
            Assert.False(MyRegex.IsFileName(""));
            // Tags are dropped and the texts joined with nothing between them.
            Assert.Equal("ab", MyRegex.GetInnerText("<p>a</p><p>b</p>"));
        }

        [Fact]
        public void CollectionsSliceGroupAndCombine()
        {
            var list = new[] { "a", "b", "c", "d", "e" };
            // Start is inclusive and stop exclusive, so indices 1 and 3 give b and d.
            Assert.Equal(new[] { "b", "d" }, CollectionExtensions.Slice(list, 1, 4, 2));
            // A negative step walks backward over indices 4 and 2, and stop 0 is excluded.
            Assert.Equal(new[] { "e", "c" }, CollectionExtensions.Slice(list, 4, 0, -2));
            // A step of zero is refused with an exception.
            Assert.Throws<ArgumentOutOfRangeException>(() => CollectionExtensions.Slice(list, 0, 1, 0));
            // An empty list yields false rather than throwing.
            Assert.False(CollectionExtensions.TryRemoveLast(new System.Collections.Generic.List<string>(), false, out var none));
            // Keys are the predicate results, and each group keeps the source order.
            var groups = CollectionExtensions.GroupToDictionary(list, s => s == "a" || s == "e");
            Assert.Equal(new[] { "a", "e" }, groups[true]);
            // Two times two pairs.
            Assert.Equal(4, CollectionExtensions.CartesianProduct(new[] { "a", "b" }, new[] { "1", "2" }).Count);
        }
    }
}
