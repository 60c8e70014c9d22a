/*
 * Converts an inclusive IPv4 range into the aligned blocks that cover it, and an address and mask
 * back into a range, all on 32-bit values with the first octet in the high byte. Range2Subnet
 * calls CommonMSBits once, then ZeroLSBits for each block, with OverflowCap keeping block ends
 * from wrapping.
 */
using System;
using System.Collections;

namespace ZaldeRia.RulesWizard
{
    internal class CIPConvert
    {
        public static UInt32 CommonMSBits(UInt32 uIP1, UInt32 uIP2, ref UInt32 uWidth)
        {
            UInt32 uMask = uIP1 ^ uIP2;
            UInt32 uPrefix = 0;
            UInt32 uLSB = 1u << 31;
            uWidth = 32;

            while (uPrefix != 0xFFFFFFFF)
            {
                if ((uMask & uLSB) != 0)
                    break;
                uWidth--;
                uPrefix = uLSB;
                uLSB |= uLSB >> 1;
            }
            return uPrefix;
        }
        /// <summary>
        /// Returns a mask over the trailing zero bits of uIP and sets uWidth to their count. For
        /// example, 0x0A000000 gives 0x01FFFFFF and 25, and zero gives 0xFFFFFFFF and 32.
        /// </summary>
        public static UInt32 ZeroLSBits(UInt32 uIP, ref UInt32 uWidth)
        {
            UInt32 uLSBit = 0;
            UInt32 uLSBmask = 1;
            uWidth = 0;

            while (((uIP & uLSBmask) == 0) && (uWidth < 32))
            {
                uWidth++;
                uLSBit = uLSBmask;
                uLSBmask |= (uLSBmask << 1);
            }
            return uLSBit;
        }
        private static UInt32 OverflowCap(UInt64 uIn)
        {
            // Don't cross IP boundaries.
            return (uIn <= 0xFFFFFFFF ? (UInt32)uIn : 0xFFFFFFFF);
        }

        public static bool Range2Subnet(UInt32 uIP1, UInt32 uIP2, ref System.Collections.ArrayList listSubnets)
        {
            UInt32 uCommonPrefix = 0, uCommonWidth = 0, uSubnet = 0, uLsbWidth = 0;
            UInt32 uLsb2Msb = 0;

            listSubnets.Clear();

            if (uIP1 > uIP2)
                return false;

            uCommonPrefix = CommonMSBits(uIP1, uIP2, ref uCommonWidth);

            for (uLsb2Msb = uIP1; uLsb2Msb <= uIP2; )
            {
                // ORing in the shared-prefix mask caps the block at 2^uCommonWidth addresses.
                uSubnet = ZeroLSBits(uLsb2Msb | uCommonPrefix, ref uLsbWidth);

                // Shrink the block one bit at a time until it ends within the range.
                while (uLsbWidth > 0)
                {
                    UInt32 uEndIRange = OverflowCap(uLsb2Msb + (UInt64)Math.Pow(2, uLsbWidth) - 1);

                    if (uEndIRange <= uIP2)
                        break;

                    uSubnet >>= 1;

                    uLsbWidth--;
                }

                listSubnets.Add((((UInt64)~uSubnet) << 32 | uLsb2Msb));

                // Initialize the next subnet
                UInt32 uEndRange = OverflowCap(uLsb2Msb + (UInt64)Math.Pow(2, uLsbWidth) - 1);

                // Stops at the last IPv4 address, where adding one would wrap to zero.
                if (uEndRange == 0xFFFFFFFF)
                    break;

                uLsb2Msb = uEndRange + 1;
            }
            return true;
        }
        public static bool Subnet2Range(UInt32 uIP, UInt32 uSubnet, ref ulong uComposite)
        {
            UInt32 uIPRangeLow = uIP & uSubnet;
            UInt32 uIPRangeHigh = uIPRangeLow | ~uSubnet;
            UInt32 uWidth = 0;
            UInt32 uSubnetZerosOnlyBit = ZeroLSBits(uSubnet, ref uWidth);

            uComposite = 0;
            // The mask passes only if its zero bits are all trailing. The composite holds the
            // range end high and the start low.
            if ((uSubnet | uSubnetZerosOnlyBit) != 0xFFFFFFFF)
                return false;

            uComposite = (((UInt64)uIPRangeHigh) << 32 | uIPRangeLow);

            return true;
        }
    }
}
