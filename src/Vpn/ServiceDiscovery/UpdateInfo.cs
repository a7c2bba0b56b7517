using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Foundation.Vpn.ServiceDiscovery
{
    /// <summary>
    /// The newest version offered, and where and what its installer is.
    /// </summary>
    [JsonObject]
    public class UpdateInfo
    {
        [JsonProperty, JsonConverter(typeof(VersionConverter))]
        public Version Version { get; set; }

        [JsonProperty]
        public Uri UpdateUrl { get; set; }

        [JsonProperty]
        public long FileSize { get; set; }

        /// <summary>
        /// SHA-256 of the installer, in hex.
        /// </summary>
        [JsonProperty]
        public string FileHash { get; set; }
    }
}
