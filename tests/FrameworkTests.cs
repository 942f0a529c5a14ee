/*
 * Checks framework helpers without the site: mapping between field ids and issue columns, the
 * password hash format, and building a full URL from the current request.
 */
using Dynamsoft.ITA.Framework;
using Xunit;

namespace ITA.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void FieldIdsAndIssueColumnsMapBothWays()
        {
            Assert.Equal("State", StringHelper.GetFieldColumnById(FieldConstant.Issue_State));
            Assert.Equal(FieldConstant.Issue_State, StringHelper.GetFieldIdByFieldColumn("State"));
            // a field added at run time lives in column F<id> of the issue tables
            Assert.Equal("F130", StringHelper.GetFieldColumnById(130));
            Assert.Equal(130, StringHelper.GetFieldIdByFieldColumn("F130"));
        }

        [Fact]
        public void PasswordHashIsTheStoredUpperCaseMd5()
        {
            // The expected value is 32 upper-case hex digits, the format in which the hash is
            // stored.
            Assert.Equal("21232F297A57A5A743894A0E4A801FC3", Cryption.MD5Encrypt("admin"));
        }

        [Fact]
        public void FullUrlKeepsTheCaseOfTheRequestForTheReturnToIt()
        {
            string url = "http://127.0.0.1/ITA/Queries/QueryResult.aspx?QueryId=5";
            // A fake HttpContext gives GetFullUrl a request to read. The finally resets it to null
            // so later tests see no request.
            System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest("", url, "QueryId=5"), new System.Web.HttpResponse(System.IO.TextWriter.Null));
            try { Assert.Equal(url, UrlHelper.GetFullUrl()); }
            finally { System.Web.HttpContext.Current = null; }
        }
    }
}
