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
            Assert.Equal("21232F297A57A5A743894A0E4A801FC3", Cryption.MD5Encrypt("admin"));
        }
    }
}
