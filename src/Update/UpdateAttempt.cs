/*
 * Records one update attempt as a JSON object; both version properties go through
 * VersionConverter, so they are written as version strings and read back as Version objects.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Foundation.Update
{
    [JsonObject]
    public class UpdateAttempt
    {
        [JsonProperty]
        public DateTime AttemptTime { get; set; }

        [JsonProperty]
        public int AttemptNo { get; set; }

        [JsonProperty]
        public UpdateError LastError { get; set; }

        [JsonProperty]
        public Uri UpdateUrl { get; set; }

        [JsonProperty, JsonConverter(typeof(VersionConverter))]
        public Version OldVersion { get; set; }

        [JsonProperty, JsonConverter(typeof(VersionConverter))]
        public Version UpdateVersion { get; set; }
    }
}
