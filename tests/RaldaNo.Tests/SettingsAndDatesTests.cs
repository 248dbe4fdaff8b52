/*
 * Checks ConfigurationCollection's key matching and list lookups, DateFormatHelper's named
 * formats, and the rounding, weekday and weekday-ordering date helpers.
 */
namespace RaldaNo.Tests
{
    using System;
    using System.Linq;
    using Xunit;

    public class ConfigurationCollectionTests
    {
        [Fact]
        public void Settings_MatchKeysIgnoringCaseAndSpaces()
        {
            IConfigurationCollection c = new ConfigurationCollection()
                .AddConfiguration(" Port ", 25)
                .AddConfiguration("host", "mail")
                .AddConfiguration("ignored", null);
            // Keys are trimmed and compared without regard to case, so " Port " answers "PORT".
            // Asking for another type gives that type's default (null for string), as does a
            // missing key (0).
            Assert.Equal(25, c.Get<int>("PORT"));
            Assert.Null(c.Get<string>("port"));
            Assert.Equal(0, c.Get<int>("missing"));
            // GetValues splits its argument on ";", "~" or ",", returns matches under their stored
            // trimmed keys and skips unknown names. "all" returns both settings, because the
            // null-valued one was never stored, and empty input gives null.
            Assert.Equal(new[] { "Port", "host" }, c.GetValues("Port;host").Keys);
            Assert.Equal(2, c.GetValues("port~HOST,nope").Count);
            Assert.Equal(2, c.GetValues("all").Count);
            Assert.Null(c.GetValues(""));
        }
    }

    public class DateTests
    {
        [Fact]
        public void DateFormats_UseTheNamedFormatWithTheSonarDateFallback()
        {
            // The format list is static, so it is reset here; with no list, GetFormat gives null.
            DateFormatHelper.DateFormatList = null;
            Assert.Null(DateFormatHelper.GetFormat(null, "owner"));
            DateFormatHelper.AddDateFormat(DateFormatHelper.SonarDateFormat, "dd.MM.yyyy");
            DateFormatHelper.AddDateFormat("SHORT", "d.M");
            DateFormatHelper.AddDateFormat("EMPTY", "");
            // An empty name falls back to the SonarDateFormat entry, and a name stored with an
            // empty format gives back the name itself.
            Assert.Equal("dd.MM.yyyy", DateFormatHelper.GetFormat("", "owner"));
            Assert.Equal("d.M", DateFormatHelper.GetFormat("SHORT", "owner"));
            Assert.Equal("EMPTY", DateFormatHelper.GetFormat("EMPTY", "owner"));
        }

        [Fact]
        public void Dates_RoundFindThePastWeekdayAndSortMondayFirst()
        {
            // Thirty seconds rounds down and thirty-one rounds up.
            Assert.Equal(new DateTime(2026, 12, 15, 10, 0, 0), new DateTime(2026, 12, 15, 10, 0, 30).RoundToMinutes());
            Assert.Equal(new DateTime(2026, 12, 15, 10, 1, 0), new DateTime(2026, 12, 15, 10, 0, 31).RoundToMinutes());
            var tuesday = new DateTime(2026, 12, 15);
            // GetPastDow gives the latest such weekday on or before the date: from a Tuesday,
            // Sunday is two days back, Wednesday six, and Tuesday is the day itself.
            Assert.Equal(new DateTime(2026, 12, 13), tuesday.GetPastDow(DayOfWeek.Sunday));
            Assert.Equal(new DateTime(2026, 12, 9), tuesday.GetPastDow(DayOfWeek.Wednesday));
            Assert.Equal(tuesday, tuesday.GetPastDow(DayOfWeek.Tuesday));

            // DayOfWeekComparer puts Monday first and Sunday last, unlike the enum's Sunday-first
            // order.
            var days = Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>().OrderBy(d => d, new DayOfWeekComparer()).ToList();
            Assert.Equal(DayOfWeek.Monday, days.First());
            Assert.Equal(DayOfWeek.Sunday, days.Last());
        }
    }
}
