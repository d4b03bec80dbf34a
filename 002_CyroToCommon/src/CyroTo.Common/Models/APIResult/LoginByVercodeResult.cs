/*
 * A login reply with the same fields and the same Cert login type as the password login reply,
 * mapped onto ILoggedUser by explicit members.
 */
using System;
using Newtonsoft.Json;
using CyroTo.Abstractions;

namespace CyroTo.Models.APIResult
{
    public class LoginByVercodeResult : ILoggedUser
    {
        [JsonProperty("uid")]
        public long Uid { get; set; }

        [JsonProperty("tel")]
        public string Tel { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("wechat_unionid")]
        public string Wechat_Unionid { get; set; }

        [JsonProperty("account")]
        public string Account { get; set; }

        /// <summary>
        /// Read from the utoken JSON key and handed out as ILoggedUser.UToken.
        /// </summary>
        [JsonProperty("utoken")]
        public string UTtoken { get; set; }

        LoggedType ILoggedUser.LoggedType { get => LoggedType.Cert; }

        long ILoggedUser.Uid => this.Uid;

        string ILoggedUser.Account => this.Account;

        string ILoggedUser.UToken => this.UTtoken;

        string ILoggedUser.Tel => this.Tel;

        string ILoggedUser.Email => this.Email;

        /// <summary>
        /// Callers that hold this object as an ILoggedUser must not read Password, because it
        /// throws NotSupportedException.
        /// </summary>
        string ILoggedUser.Password => throw new NotSupportedException();
    }
}
