/*
 * A JSON reply whose list array names device templates, each by its numeric id and templateName.
 */
using Newtonsoft.Json;

namespace CyroTo.Models.APIResult
{
    public class GetDeviceTemplResult
    {
        [JsonProperty("list")]
        public TemplateList[] List { get; set; }
    }

    public class TemplateList
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("templateName")]
        public string TemplateName { get; set; }
    }
}
