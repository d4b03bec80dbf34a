/*
 * A configuration tree with a language, an optional proxy section and an optional API URL section.
 * Two flags, left out of JSON, report which sections are set.
 */
using System;
using Newtonsoft.Json;

namespace CyroTo.Configurations
{
    public class FenrinixInternalConfig
    {
        public string Lang { get; set; }

        public FenrinixInternalProxyConfig Proxy { get; set; }

        public FenrinixInternalApiUrlsConfig ApiUrls { get; set; }

        /// <summary>
        /// Reads false when Proxy is null, so a missing section counts as disabled.
        /// </summary>
        [JsonIgnore]
        public bool ProxyEnable { get => Proxy?.Enable ?? false; }

        [JsonIgnore]
        public bool ApiUrlsEnable { get => ApiUrls != null; }
    }

    public class FenrinixInternalProxyConfig
    {
        public bool Enable { get; set; }

        public Uri Http { get; set; }
    }

    public class FenrinixInternalApiUrlsConfig
    {
        public string CloudAPI { get; set; }

        public string CertAPI { get; set; }

        public string HubAPI { get; set; }
    }
}
