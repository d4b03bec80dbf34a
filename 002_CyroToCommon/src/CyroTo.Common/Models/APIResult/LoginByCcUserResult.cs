/*
 * A login reply exposed as an ILoggedUser of type CloudConfiguration, with empty Tel and Email.
 */
using Newtonsoft.Json;
using CyroTo.Abstractions;

namespace CyroTo.Models.APIResult
{
    public class LoginByCcUserResult : ILoggedUser
    {
        /// <summary>
        /// This token is what ILoggedUser.UToken returns.
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("uid")]
        public long Uid { get; set; }

        [JsonProperty("account")]
        public string Account { get; set; }

        /// <summary>
        /// Not read from JSON. The caller must set it after deserializing, because
        /// ILoggedUser.Password returns it.
        /// </summary>
        [JsonIgnore]
        public string PasswordMD5 { get; set; }

        LoggedType ILoggedUser.LoggedType { get => LoggedType.CloudConfiguration; }

        long ILoggedUser.Uid => this.Uid;

        string ILoggedUser.Account => this.Account;

        string ILoggedUser.UToken => this.Token;

        string ILoggedUser.Tel => string.Empty;

        string ILoggedUser.Email => string.Empty;

        string ILoggedUser.Password => this.PasswordMD5;
    }
}
