/*
 * Checks how form strings are looked up: section and key names match whatever their case, values
 * can span lines, keys keep their file order, and anything missing gives null or an empty section.
 */
using System.Linq;
using WDBUIHlps.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WDBUIHlps.Tests {
    public class DataTests {
        [Fact]
        public void FormStringsReadTheProgramsStringsFile() {
            IniSection roles = IniConfig.FormStrings["QuarUsers|Roles"];
            Assert.Equal("Administrator (read only)", roles["Admin_RD"].Value);
            Assert.Equal("Administrator (read only)", IniConfig.FormStrings["quarusers|roles"].FindKey("admin_rd").Value);
            Assert.Equal("first line\nsecond line", roles["Multi"].Value);
            // Keys come back in the order the section lists them, not sorted.
            Assert.Equal(new[] { "User", "Admin_RD", "Multi" }, roles.Select(v => v.Key).ToArray());
        }

        [Fact]
        public void AMissingKeyOrSectionGivesNull() {
            Assert.Null(IniConfig.FormStrings["QuarUsers|Roles"]["Reporter"]);
            Assert.Null(IniConfig.FormStrings["QuarUsers|Roles"].FindKey("Reporter"));
            Assert.Null(IniConfig.FormStrings["NoSuchSection"]["Title"]);
            // A missing section still yields an empty, enumerable section, so indexing into it
            // gives null instead of throwing.
            Assert.Empty(IniConfig.FormStrings["NoSuchSection"]);
        }
    }
}
