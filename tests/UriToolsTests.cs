using System;
using System.Collections.Generic;
using Toolbox.UriTools;
using Xunit;

namespace Toolbox.Tests
{
    public class UriToolsTests
    {
        [Fact]
        public void BuildUri_FromParts_BuildsUri()
        {
            var built = BuildUri.FromSchemeHostAndPort("https", "example.com", 8443)
                .SetPath("/api/items")
                .SetCredentials("user", "secret")
                .SetFragment("top")
                .AddOrReplaceParam("q", "a b");

            Assert.Equal("https://user:secret@example.com:8443/api/items?q=a+b#top", built.Please().AbsoluteUri);
            Assert.Equal("https://user:secret@example.com:8443/api/items?q=a+b#top", built.ToString());
            Assert.Equal("http://example.com/", BuildUri.FromHost("example.com").ToString());
            Assert.Equal("ftp://example.com:2121/", BuildUri.FromSchemeAndHost("ftp", "example.com").SetPort(2121).Please().AbsoluteUri);
            Assert.Equal("http://[::1]:8080/", BuildUri.FromHost("::1").SetPort(8080).Please().AbsoluteUri);
            Assert.Equal("xn--bcher-kva.de", BuildUri.FromHost("bücher.de").Please().IdnHost);
        }

        [Fact]
        public void BuildUri_FromString_ChangesExistingUri()
        {
            var built = "http://example.com/list?page=2&sort=name#top".AsUri()
                .AddOrReplaceParam("page", "3")
                .AddOrReplaceParam("size", "10")
                .RemoveFragment();
            Assert.Equal("http://example.com/list?page=3&sort=name&size=10", built.Please().AbsoluteUri);
            Assert.Equal("http://example.com/?x=1&x=2&y=3", "http://example.com/?x=1&x=2".AsUri().AddOrReplaceParam("y", "3").Please().AbsoluteUri);

            built.SetParams(new Dictionary<string, string> { { "id", "7" }, { "empty", null } }).SetFragment("end");
            Assert.Equal("http://example.com/list?id=7&empty=#end", built.Please().AbsoluteUri);

            Assert.Equal("http://example.com/list#end", built.RemoveQuery().Please().AbsoluteUri);
            Assert.Equal("http://example.com/list?raw=1#end", built.SetQueryString("raw=1").Please().AbsoluteUri);
            Assert.Equal("http://example.com/list?raw=1&n=2#end",
                BuildUri.FromString(built.Please().AbsoluteUri).AddOrReplaceParam("n", "2").Please().AbsoluteUri);
        }

        [Fact]
        public void UriChecker_ChecksParts_AndReportsEachFailure()
        {
            const string uri = "https://user:pw@example.com:8443/docs/index.html?a=1#intro";
            var checker = UriChecker.CheckUri(uri)
                .IsHttps().IsHttpOrHttps().HasSchemeOneOf(new[] { "ftp", "https" })
                .HasHost("example.com").HasHostOneOf(new[] { "example.com" })
                .HasHostStartingWith("example").HasHostEndingWith(".com")
                .HasPath("/docs/index.html").HasPathStartingWith("/docs").HasPathEndingWith(".html")
                .HasPort(8443).HasUserInfo("user:pw").HasFragment("#intro").HasQueryString("a=1");
            Assert.True(checker.IsSuccess);
            Assert.True(checker);
            Assert.Equal("Success", checker.ToString());

            var failed = uri.CheckUri().IsHttp().HasHostEndingWith(".org").HasPath("/").HasPort(443)
                .HasFragment("").HasQueryString("a=2").IsHttps();
            Assert.False(failed.IsSuccess);
            Assert.False(failed);
            Assert.Equal("Uri [" + uri + "] match fail:\n" +
                "Scheme should be http but https found\n" +
                "Host should ends with .org but example.com doesn't\n" +
                "Path should be / but found /docs/index.html\n" +
                "Port should be 443 but found 8443\n" +
                "Fragment should be  but found #intro\n" +
                "Query string should be a=2 but found ?a=1", failed.ToString());
        }

        [Fact]
        public void UriChecker_ChecksParams_AndReportsEachFailure()
        {
            const string uri = "http://example.com/?id=5&name=bob&x=1&x=2";
            Assert.True(uri.CheckUri()
                .HasParam("id").HasParam("id", With.Value("5")).HasParam("id", With.IntValue())
                .HasParam("name", With.ValueMatchingRegex("^b.b$")).HasParam("name", With.ValueMatching(v => v.Length == 3))
                .HasParam("x", v => v == "1,2").HasParams(new[] { "id", "name", "x" }));

            var failed = uri.CheckUri()
                .HasParam("missing").HasParam("name", With.IntValue()).HasParam("id", With.Value("6"))
                .HasParam("id", With.ValueMatching(v => false, "should be odd")).HasParam("id", v => false)
                .HasParam("other", With.IntValue()).HasParams(new[] { "id", "page" });
            Assert.False(failed);
            Assert.Equal("Uri [" + uri + "] match fail:\n" +
                "Param missing not found\n" +
                "Param name should has int value\n" +
                "Param id should has value 6\n" +
                "Param id should be odd\n" +
                "Param id should match specified predicate\n" +
                "Param other not found\n" +
                "Param page not found", failed.ToString());
        }

        [Fact]
        public void IsCorrectUri_TellsWhetherStringIsUri()
        {
            string error;
            Assert.True("http://example.com/path?a=1".IsCorrectUri());
            Assert.True("http://example.com".IsCorrectUri(out error));
            Assert.Equal(string.Empty, error);

            Assert.False("not a uri".IsCorrectUri());
            Assert.False("http://".IsCorrectUri(out error));
            Assert.StartsWith("Uri [] match fail:\nInvalid URI", error);
        }

        [Fact]
        public void Params_AreDecoded_AndReencodedWhenUriChanges()
        {
            const string uri = "http://example.com/?a=1+2&b=%C3%A9t%C3%A9&c=100%&d=%F0%9F%98%80&e=";
            Assert.True(uri.CheckUri()
                .HasParam("a", With.Value("1 2")).HasParam("b", With.Value("été")).HasParam("c", With.Value("100%"))
                .HasParam("d", With.Value("\U0001F600")).HasParam("e", With.Value("")));

            Assert.Equal("http://example.com/?a=1+2&b=%C3%A9t%C3%A9&c=100%25&d=%F0%9F%98%80&e=&f=x%2fy*",
                uri.AsUri().AddOrReplaceParam("f", "x/y*").Please().AbsoluteUri);
        }

        [Fact]
        public void BareToken_IsNoParamName_AndIsKept()
        {
            const string uri = "http://example.com/?a&b=1";
            var checker = uri.CheckUri().HasParam("b").HasParam("a");
            Assert.Equal("Uri [" + uri + "] match fail:\nParam a not found", checker.ToString());
            Assert.Equal("http://example.com/?a&b=1&c=2", uri.AsUri().AddOrReplaceParam("c", "2").Please().AbsoluteUri);
        }

        [Fact]
        public void MalformedUri_IsReportedOnceWithParseError()
        {
            var checker = "not a uri".CheckUri().IsHttp().HasHost("example.com").HasPath("/").HasPort(80)
                .HasParam("a").HasParam("a", With.IntValue()).HasParams(new[] { "b" }).HasQueryString("a=1");
            Assert.False(checker);
            var lines = checker.ToString().Split('\n');
            Assert.Equal(2, lines.Length);
            Assert.Equal("Uri [] match fail:", lines[0]);
            Assert.StartsWith("Invalid URI", lines[1]);
        }

        [Fact]
        public void BadArguments_Throw()
        {
            var built = BuildUri.FromHost("example.com");
            Assert.Throws<ArgumentException>(() => built.SetScheme("1http"));
            Assert.Throws<ArgumentException>(() => built.AddOrReplaceParam("", "1"));
            Assert.Throws<ArgumentException>(() => built.AddOrReplaceParam("a", ""));
            Assert.Equal("http://example.com/", built.ToString());
            Assert.Throws<ArgumentNullException>(() => UriChecker.CheckUri(null));
            Assert.Throws<UriFormatException>(() => "not a uri".AsUri());
        }
    }
}
