/*
 * Checks the encodings the wizard's rule items rely on: a 64-bit IP composite with the mask or
 * range end in the high 32 bits and the first address in the low 32, the conversions between
 * subnets and ranges, and how IP and numeric-range items are written to and read back from
 * WDBRecClass records.
 */
using System.Collections;
using System.Linq;
using System.Net;
using wdbnet20;
using Xunit;
using ZaldeRia.RulesWizard;

namespace RulesWizard.Tests
{
    /// <summary>The rules the wizard's items rest on: IP composites and numeric ranges.</summary>
    public class ItemRuleTests
    {
        [Fact]
        public void IPCompositesKeepTheFirstAddressLowAndConvertSubnetsAndRanges()
        {
            CWdbIP ip = new CWdbIP(IPAddress.Parse("10.0.0.0"), IPAddress.Parse("255.255.255.0"), WDBIPPair.WDB_IP_PAIR_IP_SUBNET);
            Assert.Equal(0xFFFFFF000A000000UL, ip.IPComposite);
            Assert.Equal("10.0.0.0 (255.255.255.0)", new CWdbIP(ip.IPComposite, WDBIPPair.wdbippClusterName).ToString());

            ulong range = 0;
            Assert.True(CIPConvert.Subnet2Range(0x0A000000, 0xFFFFFF00, ref range));
            Assert.Equal(0x0A0000FF0A000000UL, range);
            // A mask with a gap in its bits is not a prefix, so no range is made and false comes
            // back.
            Assert.False(CIPConvert.Subnet2Range(0x0A000000, 0xFF00FF00, ref range));

            ArrayList subnets = new ArrayList();
            Assert.True(CIPConvert.Range2Subnet(0x0A000001, 0x0A000006, ref subnets));
            Assert.Equal(new object[] { 0xFFFFFFFF0A000001UL, 0xFFFFFFFE0A000002UL, 0xFFFFFFFE0A000004UL, 0xFFFFFFFF0A000006UL },
                subnets.Cast<object>());
            Assert.False(CIPConvert.Range2Subnet(0x0A000006, 0x0A000001, ref subnets));
        }

        [Fact]
        public void IPItemReadsBackSubnetAndRangeListsAsTheirOwnType()
        {
            // The same item reads both the single-address type and the range type and must write
            // each back under the type it came with.
            foreach (string stype in new[] { "::IP::", "::IPRANGE::" })
            {
                WDBRecClass rec = new WDBRecClass();
                rec[WDBID.wdbidDataType] = stype;
                ((IWDBCollection)rec[WDBID.wdbidProps]).Add(0xFFFFFF000A000000UL);
                IPSubnetCLID clid = new IPSubnetCLID("Sending host matches %%IPs%%");
                Assert.True(clid.PopulateFromRecord(rec));

                WDBRecClass outrec = new WDBRecClass();
                Assert.True(clid.ToRecord(outrec));
                Assert.Equal(stype, outrec[WDBID.wdbidDataType]);
                // The condition follows the type: greater-or-equal for ::IP::, between for
                // ::IPRANGE::; the composite comes back as a decimal.
                Assert.Equal((int)(stype == "::IP::" ? WDBCondType.wdbcondGTE : WDBCondType.wdbcondBT), outrec[WDBID.wdbidCondition]);
                Assert.Equal((decimal)0xFFFFFF000A000000UL, ((IWDBCollection)outrec[WDBID.wdbidProps])[0]);
            }
            WDBRecClass other = new WDBRecClass();
            other[WDBID.wdbidDataType] = "::SCL::";
            Assert.False(new IPSubnetCLID("%%IPs%%").PopulateFromRecord(other));
        }

        [Fact]
        public void NumericRangesAreStoredInUnitsOfTheMultiplier()
        {
            NumericRangeCLID size = new NumericRangeCLID("Email size is %%within range%%") { HeaderID = "::EMLSIZE::" };
            size.RangeData.SizeEntityLabel = "KB";
            size.RangeData.Multiplier = 1024;
            size.RangeData.CondType = WDBCondType.WDB_COND_BT;
            size.RangeData.Value1 = 10;
            size.RangeData.Value2 = 20;
            WDBRecClass rec = new WDBRecClass();
            Assert.True(size.ToRecord(rec));
            // Values are multiplied on the way out, so 10 and 20 KB with a multiplier of 1024
            // store 10240 and 20480.
            Assert.Equal(new object[] { 10240m, 20480m }, ((IWDBCollection)rec[WDBID.wdbidProps]).Cast<object>());

            NumericRangeCLID back = new NumericRangeCLID("Email size is %%within range%%") { HeaderID = "::EMLSIZE::" };
            back.RangeData.SizeEntityLabel = "KB";
            back.RangeData.Multiplier = 1024;
            // Reading back divides by the multiplier, so the link text shows the entered 10 and 20
            // again.
            Assert.True(back.PopulateFromRecord(rec));
            Assert.Equal(WDBCondType.WDB_COND_BT, back.RangeData.CondType);
            Assert.Equal("between 10 and 20 KB", back.LinkText);

            // A value that is not a range stores one value only.
            back.RangeData.CondType = WDBCondType.WDB_COND_GE;
            WDBRecClass ge = new WDBRecClass();
            back.ToRecord(ge);
            Assert.Equal(1, ((IWDBCollection)ge[WDBID.wdbidProps]).Count);
            // The header id must match the record, so an item for ::SCL:: refuses this size
            // record.
            Assert.False(new NumericRangeCLID("x") { HeaderID = "::SCL::" }.PopulateFromRecord(rec));
        }
    }
}
