using System.Text.RegularExpressions;

namespace NordVPN_IP_API
{
    public class NordVPNResult
    {
        private string _json = "";
        public string Latitude { get; set; } = "Unknown";
        public string Longitude { get; set; } = "Unknown";
        public string IP { get; set; } = "Unknown";
        public string ISP { get; set; } = "Unknown";
        public string Domain { get; set; } = "Unknown";
        public string IPAddr { get; set; } = "Unknown";
        public string Status { get; set; } = "Unknown";
        public string Country { get; set; } = "Unknown";
        public string Region { get; set; } = "Unknown";
        public string City { get; set; } = "Unknown";
        public string Location { get; set; } = "Unknown";
        public string AreaCode { get; set; } = "Unknown";
        public string CountryCode { get; set; } = "Unknown";
        /// <summary>
        /// Each field is read with a regex instead of a JSON parser. An empty string leaves every
        /// field empty.
        /// </summary>
        public NordVPNResult(string JSON)
        {
            _json = JSON;
            Latitude = GetValue("latitude");
            Longitude = GetValue("longitude");
            // The key "ip" is matched with a closing quote, so it does not pick up "ip_address".
            IP = GetValue("ip");
            ISP = GetValue("isp");
            Domain = GetValue("domain");
            IPAddr = GetValue("ip_address");
            Status = GetValue("status");
            Country = GetValue("country");
            Region = GetValue("region");
            City = GetValue("city");
            Location = GetValue("location");
            AreaCode = GetValue("area_code");
            CountryCode = GetValue("country_code");
        }

        private string GetValue(string key)
        {
            try
            {
                // The pattern takes the quoted string after the key, or else the text up to the first
                // comma or closing brace, then strips quotes and colons, so colons inside a value
                // are lost. A missing key yields an empty string, not "Unknown"; only a regex
                // exception gives "Unknown".
                return Regex.Match(_json, "\"" + key + "\\s?\"\\s?(:\\s?\"[^\"]*\"|.*?)(,|})").Groups[1].Value.Replace("\"", "").Replace(":", "");
            }
            catch
            {
                return "Unknown";
            }
        }
    }
}
