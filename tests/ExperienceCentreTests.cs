/*
 * Exercises the experience centre's data library in-process: saving and reloading its internal
 * data, converting feed dates to and from text, and evaluating a feed's software filter. The
 * static constructor runs before any test in the class and points PROGRAMDATA at a fresh temporary
 * folder, so the library's data goes there rather than into the machine's shared folder.
 */
using System;
using System.IO;
using DorreVan.ECenter.ECLibrary;
using Xunit;

namespace DorreVan.Tests
{
    /// <summary>The experience centre's data library (006), where it runs without WPF.</summary>
    public class ExperienceCentreTests
    {
        /// <summary>
        /// Static, so every test in the class shares this one folder.
        /// </summary>
        static readonly string programData = Path.Combine(Path.GetTempPath(), "dv-ec-" + Guid.NewGuid().ToString("N"));

        static ExperienceCentreTests()
        {
            // where the experience centre keeps its data (ECConstants reads it once)
            Directory.CreateDirectory(programData);
            Environment.SetEnvironmentVariable("PROGRAMDATA", programData);
        }

        [Fact]
        public void InternalData_IsSavedAndReadBack()
        {
            // Adding and then removing music lets the reload check that the removal was saved too.
            ECInternalData data = new ECInternalData { CreateDate = "2026-01-02T03:04:05+00:00", Language = "en-us", NetworkApproved = true };
            data.addHiddenCategory("games");
            data.addHiddenCategory("music");
            data.removeHiddenCategory("music");
            data.addExcludedExperience("{0C55C096-0001}");
            DateTime reload = new DateTime(2027, 5, 6, 7, 8, 9, DateTimeKind.Local);
            data.addUrlReloadTime("http://feeds.example/ec.xml", reload);

            // Passing data to the persistence constructor and reading InternalData back is the
            // save-and-load cycle that the asserts below check.
            ECInternalData read = new ECInternalDataPersistence(data).InternalData;

            Assert.Equal(new[] { "games" }, read.HiddenCategories);
            Assert.True(read.isHiddenCategory("games"));
            Assert.False(read.isHiddenCategory("music"));
            Assert.True(read.isExcludedExperience("{0C55C096-0001}"));
            Assert.Equal(reload, read.getUrlReloadTime("http://feeds.example/ec.xml"));
            // A URL with no saved time is expected to report a reload time earlier than now.
            Assert.True(read.getUrlReloadTime("http://feeds.example/other.xml") < DateTime.Now);
            Assert.True(read.NetworkApproved);
            Assert.Equal("2026-01-02T03:04:05+00:00", read.CreateDate);
            Assert.False(read.NewConfigFile);
        }

        [Fact]
        public void ECUtil_ReadsAndWritesFeedDates()
        {
            // With the -08:00 offset, 17:20 local plus eight hours is 01:20 UTC on the next day.
            DateTime t = ECUtil.String2DateTime("2008-03-07T17:20:00-08:00");
            Assert.Equal(new DateTime(2008, 3, 8, 1, 20, 0, DateTimeKind.Utc), t.ToUniversalTime());
            Assert.Equal(new DateTime(2008, 5, 2, 0, 0, 0, DateTimeKind.Utc), ECUtil.String2DateTime("2008-05-02T00:00:00Z").ToUniversalTime());
            // Round trip: writing t as text and reading it back must give the same instant.
            Assert.Equal(t, ECUtil.String2DateTime(ECUtil.DateTime2String(t)));
            // a date that does not parse reads as now
            Assert.True(Math.Abs((ECUtil.String2DateTime("soon") - DateTime.Now).TotalMinutes) < 1);
        }

        [Fact]
        public void ECUtil_FiltersOnAFeedsSoftwareConditions()
        {
            string existing = Path.Combine(programData, "present.txt");
            File.WriteAllText(existing, "x");
            // Builds a filter that holds one FileExist condition on the given path, with the
            // expected result True.
            Func<string, string> filter = path =>
                "<swFilters xmlns:hpswc=\"http://components.vendor.example/feeds/ww/ns/SWComponent.htm\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">"
                + "<hpswc:Conditions><hpswc:Condition Name=\"FileExist\" Result=\"True\"><hpswc:ConditionParam>"
                + "<hpswc:anyType xmlns:xs=\"http://components.vendor.example/feeds/ww/ns/SWComponent.htm\" xsi:type=\"xs:string\">" + path + "</hpswc:anyType>"
                + "</hpswc:ConditionParam></hpswc:Condition></hpswc:Conditions></swFilters>";

            Assert.True(ECUtil.ZalrilioFilter(filter(existing)));
            Assert.False(ECUtil.ZalrilioFilter(filter(existing + ".missing")));
            // An empty filter string is expected to pass.
            Assert.True(ECUtil.ZalrilioFilter(""));
        }
    }
}
