/*
 * A device list reply that holds real devices under dev and virtual ones under virtuaDevices, both
 * typed as Dev. Each Dev adds two computed names that are left out of JSON. SnGroup cuts Devid to
 * at most its first 20 characters. DisplayName maps known Devid suffixes to fixed labels and
 * otherwise falls back to Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace CyroTo.Models.APIResult
{
    public class GetDevsResult
    {
        /// <summary>
        /// Lazily yields each entry of Dev and then each entry of VirtuaDevices; the result is
        /// neither stored nor serialized.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<Dev> AllDevs { get => this.Dev.Concat(this.VirtuaDevices); }

        /// <summary>
        /// Ignoring nulls on read keeps the empty-array default when the JSON value is null, so
        /// AllDevs never gets a null array from JSON to concatenate.
        /// </summary>
        [JsonProperty("dev", NullValueHandling = NullValueHandling.Ignore)]
        public Dev[] Dev { get; set; } = new Dev[] { };

        [JsonProperty("virtuaDevices", NullValueHandling = NullValueHandling.Ignore)]
        public Dev[] VirtuaDevices { get; set; } = new Dev[] { };
    }

    public class Dev
    {
        [JsonIgnore]
        public string SnGroup
        {
            get
            {
                // Example: a 24-character Devid gives its first 20 characters, while an
                // 8-character one comes back whole.
                if (this.Devid.Length < 20)
                {
                    return this.Devid;
                }

                return this.Devid.Substring(0, 20);
            }
        }

        [JsonProperty("deviceStatus")]
        public DeviceStatus DeviceStatus { get; set; }

        [JsonProperty("devid")]
        public string Devid { get; set; }

        [JsonProperty("groupId")]
        public long GroupId { get; set; }

        [JsonProperty("sn")]
        public string Sn { get; set; }

        [JsonProperty("groupName")]
        public string GroupName { get; set; }

        [JsonProperty("mac",NullValueHandling = NullValueHandling.Ignore)]
        public string Mac { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonIgnore]
        public string DisplayName
        {
            get
            {
                // Example: a Devid ending in -U1 shows USB1, and one with no listed suffix shows
                // Name.
                if (this.Devid.EndsWith("-2"))
                {
                    return "SP2";
                }
                else if (this.Devid.EndsWith("-U1"))
                {
                    return "USB1";
                }
                else if (this.Devid.EndsWith("-U2"))
                {
                    return "USB2";
                }

                return this.Name;
            }
        }

        [JsonProperty("onlineStatus")]
        public long OnlineStatus { get; set; }
    }

    public class DeviceStatus
    {
        [JsonProperty("onlineOffline")]
        public long OnlineOffline { get; set; }
    }
}
