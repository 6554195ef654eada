/*
 * Checks how keycode strings are parsed by describeKeycode and by
 * RegistryKeyData.calculateValuesFromKeycodeString. The tests use keycodes with a hex token, then
 * either '-' and a second hex token (Client) or ':' (Eval), then a YYYY-MM-DD expiry, a product id
 * from the supplied list, and a further part. Well-formed keycodes yield status, type, expiry and
 * product, and each listed format break yields INVALID_FORMAT.
 */
using System.Collections.Generic;
using KeycodeEditor;
using Xunit;

namespace LanroRen.Tests
{
    public class KeycodeEditorTests
    {
        /// <summary>
        /// These are the known product ids that a keycode's product must match.
        /// </summary>
        private static List<RegistryKeyInfo> Products()
        {
            return new List<RegistryKeyInfo> { new RegistryKeyInfo("KEY_VDBPC_2013"), new RegistryKeyInfo("KEY_VDP_ADVANCED") };
        }

        [Fact]
        public void ExpiredClientKeycodeGivesStatusTypeExpiryAndProduct()
        {
            // The surrounding quotes are part of the input, and the hex digits mix upper and lower
            // case.
            string line = KeycodeEditor.Program.describeKeycode("\"0x1a2b3c4d-0x5E6F7a8b:2014-01-10.KEY_VDBPC_2013.KEY_VDP_ADVANCED\"", Products());

            // EndsWith leaves the start of the line unchecked. The product reported is the one
            // right after the date, even though KEY_VDP_ADVANCED is also listed.
            Assert.EndsWith(": EXPIRED, Client, expires 2014-01-10, product KEY_VDBPC_2013", line);
        }

        [Theory]
        [InlineData("0x1a2b3c4d:2013-06-30.KEY_VDP_ADVANCED.X", "Eval")]
        [InlineData("0x1a2b3c4d-0x00000000:2013-06-30.KEY_VDP_ADVANCED.X", "Client")]
        public void TheSeparatorAfterTheFirstHexTokenDecidesEvalOrClient(string keycode, string type)
        {
            RegistryKeyData data = new RegistryKeyData { m_keycodeString = keycode };
            data.calculateValuesFromKeycodeString(Products());

            Assert.Equal(RegistryKeyData.KeycodeStatus.EXPIRED, data.m_status);
            Assert.Equal(type, data.m_type);
            // The expiry is the last second of the given day, 2013-06-30 23:59:59.
            Assert.Equal(new System.DateTime(2013, 6, 30, 23, 59, 59), data.m_expiryDate);
        }

        [Theory]
        [InlineData("0x1a2b3g4d:2014-01-10.KEY_VDBPC_2013.X")]            // bad hex digit in the first token
        [InlineData("0x1a2b3c4d-0x5e6f7z8b:2014-01-10.KEY_VDBPC_2013.X")] // bad hex digit in the client token
        [InlineData("0x1a2b3c4d/2014-01-10.KEY_VDBPC_2013.X")]            // neither '-' nor ':' after the first token
        [InlineData("0x1a2b3c4d:2014/01/10.KEY_VDBPC_2013.X")]            // date not in YYYY-MM-DD form
        [InlineData("0x1a2b3c4d:2014-01-10.KEY_UNKNOWN.X")]               // product id not in the list
        [InlineData("0x1a2b3c4d:2014-01-10.KEY_VDBPC_2013.")]             // nothing after the product
        [InlineData("0x1a2b3c4d:2014-01")]                                // too short
        public void MalformedKeycodesAreInvalidFormat(string keycode)
        {
            // The keycode is echoed exactly as given, followed by ": INVALID_FORMAT".
            Assert.Equal(keycode + ": INVALID_FORMAT", KeycodeEditor.Program.describeKeycode(keycode, Products()));
        }
    }
}
