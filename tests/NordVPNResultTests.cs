/*
 * Checks that NordVPNResult, built from a reply string, returns the reply's values as strings
 * through its properties. The first test uses a full reply with nested coordinates. The second
 * changes the key order, puts a comma inside a value and leaves keys out.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace NordVPN_IP_API.Tests
{
    public class NordVPNResultTests
    {
        [Fact]
        public void LookupReplyFillsTheTwelveShownFields()
        {
            // Shaped like the lookup service's reply, read the way Client_DownloadStringCompleted reads it.
            var reply = "{\"coordinates\":{\"latitude\":50.9333,\"longitude\":6.95},\"ip\":\"198.51.100.7\","
                + "\"ip_address\":\"198.51.100.7\",\"isp\":\"Example Net\",\"domain\":\"example.net\",\"status\":true,"
                + "\"country\":\"Germany\",\"region\":\"Nordrhein-Westfalen\",\"city\":\"K\\u00f6ln\","
                + "\"area_code\":\"0221\",\"country_code\":\"DE\"}";

            var result = new NordVPNResult(Regex.Unescape(reply));

            Assert.Equal("50.9333", result.Latitude);
            Assert.Equal("6.95", result.Longitude);
            Assert.Equal("Germany", result.Country);
            Assert.Equal("Nordrhein-Westfalen", result.Region);
            Assert.Equal("Köln", result.City);
            Assert.Equal("0221", result.AreaCode);
            Assert.Equal("198.51.100.7", result.IP);
            Assert.Equal("Example Net", result.ISP);
            Assert.Equal("198.51.100.7", result.IPAddr);
            Assert.Equal("example.net", result.Domain);
            // The unquoted JSON true is expected back as the text "true".
            Assert.Equal("true", result.Status);
            Assert.Equal("DE", result.CountryCode);
        }

        [Fact]
        public void EachKeyTakesItsOwnValueAndAMissingKeyIsEmpty()
        {
            // ip_address comes before ip here, so reading ip must not pick up 203.0.113.2.
            var reply = "{\"ip_address\":\"203.0.113.2\",\"ip\":\"203.0.113.1\",\"country_code\":\"FR\",\"country\":\"France\","
                + "\"isp\":\"Example, Inc.\"}";

            var result = new NordVPNResult(reply);

            Assert.Equal("203.0.113.2", result.IPAddr);
            Assert.Equal("203.0.113.1", result.IP);
            Assert.Equal("FR", result.CountryCode);
            Assert.Equal("France", result.Country);
            Assert.Equal("Example, Inc.", result.ISP);
            // The reply has no city key, so City is expected to be the empty string, not null.
            Assert.Equal("", result.City);
        }
    }
}
