using TaichiHome.Controls;
using Xunit;

namespace Dashboard.Tests
{
    public class DateTimeStrParserTests
    {
        [Fact]
        public void DaysOfTheStandByTimeCountAsHours()
        {
            Assert.Equal("30 h 30 min", new DateTimeStrParser("1.06:30:00").OutputStr);
        }

        [Fact]
        public void StandByTimeWithoutDaysDropsTheSeconds()
        {
            Assert.Equal("5 h 7 min", new DateTimeStrParser(" 05:07:59 ").OutputStr);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("None")]
        public void MissingOrUnreadableStandByTimeGivesEmptyText(string value)
        {
            Assert.Equal(string.Empty, new DateTimeStrParser(value).OutputStr);
        }
    }
}
