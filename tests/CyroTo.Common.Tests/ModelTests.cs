/*
 * Checks that the model types turn raw input into the values the rest of the code reads.
 * DiscoveredDevice cleans its MAC and rejects missing fields, and the cloud result classes map
 * their JSON names onto ILoggedUser and device lists. Dev splits its devid into a group and a port
 * name, and FenrinixInternalConfig derives its two flags from the sections present. Every case
 * goes through JsonConvert or a constructor, so the JSON property names are part of what is
 * tested.
 */
using System;
using System.Linq;
using System.Net;
using CyroTo.Abstractions;
using CyroTo.Configurations;
using CyroTo.Models;
using CyroTo.Models.APIResult;
using Newtonsoft.Json;
using Xunit;

namespace CyroTo.Common.Tests
{
    public class ModelTests
    {
        // Job 24
        [Fact]
        public void Models_ValidateTheDevice_AndReadTheCloudAnswersFromTheirJsonNames()
        {
            // The dashed lowercase MAC comes back as twelve uppercase hex digits without
            // separators, and Id is taken from the serial number argument.
            var dev = new DiscoveredDevice(IPAddress.Loopback, "a4-5e-60-c1-d2-0f", "SN1", "name", "V1");
            Assert.Equal("A45E60C1D20F", dev.MAC);
            Assert.Equal("SN1", dev.Id);

            // AllDevs joins the "dev" list and then the "virtuaDevices" list, so the order d1, d2
            // is part of the check.
            var devs = JsonConvert.DeserializeObject<GetDevsResult>(
                "{\"dev\":[{\"devid\":\"d1\",\"name\":\"one\"}],\"virtuaDevices\":[{\"devid\":\"d2\"}]}");
            Assert.Equal(new[] { "d1", "d2" }, devs.AllDevs.Select(d => d.Devid));

            ILoggedUser byPassword = JsonConvert.DeserializeObject<LoginByPasswordResult>(
                "{\"uid\":7,\"utoken\":\"t\",\"tel\":\"1\",\"email\":\"e\"}");
            Assert.Equal((LoggedType.Cert, 7L, "t", "1", "e"),
                (byPassword.LoggedType, byPassword.Uid, byPassword.UToken, byPassword.Tel, byPassword.Email));
            // A password login carries no password, and reading it throws instead of returning
            // null.
            Assert.Throws<NotSupportedException>(() => byPassword.Password);
            ILoggedUser byVercode = JsonConvert.DeserializeObject<LoginByVercodeResult>("{\"uid\":9,\"utoken\":\"v\"}");
            Assert.Equal((LoggedType.Cert, 9L, "v"), (byVercode.LoggedType, byVercode.Uid, byVercode.UToken));

            // The cloud-configuration login reads its token from "token" rather than "utoken". Tel
            // comes back as an empty string when the JSON has no "tel".
            ILoggedUser byCcUser = JsonConvert.DeserializeObject<LoginByCcUserResult>("{\"uid\":8,\"token\":\"c\",\"account\":\"a\"}");
            Assert.Equal((LoggedType.CloudConfiguration, 8L, "c", "a", ""),
                (byCcUser.LoggedType, byCcUser.Uid, byCcUser.UToken, byCcUser.Account, byCcUser.Tel));

            var config = JsonConvert.DeserializeObject<FenrinixInternalConfig>(
                "{\"Lang\":\"en\",\"Proxy\":{\"Enable\":true,\"Http\":\"http://127.0.0.1:8080\"},\"ApiUrls\":{\"CloudAPI\":\"c\"}}");
            // Both flags are true because the Proxy section has Enable true and the ApiUrls
            // section is present.
            Assert.True(config.ProxyEnable && config.ApiUrlsEnable);
        }

        /// <summary>
        /// A five-byte MAC is not an error: the device is built with an empty MAC. An empty MAC, an
        /// empty serial or a null address throw.
        /// </summary>
        [Theory]
        [InlineData(true, "a4:5e:60:c1:d2", "SN1", null)]
        [InlineData(true, "", "SN1", typeof(ArgumentException))]
        [InlineData(true, "a45e60c1d20f", "", typeof(ArgumentException))]
        [InlineData(false, "a45e60c1d20f", "SN1", typeof(ArgumentNullException))]
        public void DiscoveredDevice_LeavesAnUnwashableMacEmpty_AndRefusesMissingFields(bool withIp, string mac, string sn, Type error)
        {
            IPAddress ip = withIp ? IPAddress.Loopback : null;
            if (error is null)
            {
                Assert.Equal("", new DiscoveredDevice(ip, mac, sn, "name", "V1").MAC);
            }
            else
            {
                Assert.Throws(error, () => new DiscoveredDevice(ip, mac, sn, "name", "V1"));
            }
        }

        [Theory]
        [InlineData("123456789012345678901-2", "12345678901234567890", "SP2")]
        [InlineData("1234-U1", "1234-U1", "USB1")]
        [InlineData("1234-U2", "1234-U2", "USB2")]
        [InlineData("1234-U3", "1234-U3", "dev")]
        public void Dev_GroupsBySnPrefix_AndNamesTheSubPort(string devid, string snGroup, string displayName)
        {
            // In the first case the 23-character id gives its first 20 characters as the group and
            // "SP2" from the "-2" suffix. "-U1" and "-U2" keep the whole id as the group and
            // become USB1 and USB2, while "-U3" falls back to the name field.
            var dev = JsonConvert.DeserializeObject<Dev>($"{{\"devid\":\"{devid}\",\"name\":\"dev\"}}");

            Assert.Equal((snGroup, displayName), (dev.SnGroup, dev.DisplayName));
        }

        /// <summary>
        /// ProxyEnable follows the Enable value inside Proxy, while ApiUrlsEnable is true as soon
        /// as ApiUrls exists, even when it is empty; with no sections both are false.
        /// </summary>
        [Theory]
        [InlineData("{}", false, false)]
        [InlineData("{\"Proxy\":{\"Enable\":false},\"ApiUrls\":{}}", false, true)]
        public void FenrinixInternalConfig_FlagsFollowTheSections(string json, bool proxyEnable, bool apiUrlsEnable)
        {
            var config = JsonConvert.DeserializeObject<FenrinixInternalConfig>(json);

            Assert.Equal((proxyEnable, apiUrlsEnable), (config.ProxyEnable, config.ApiUrlsEnable));
        }
    }
}
