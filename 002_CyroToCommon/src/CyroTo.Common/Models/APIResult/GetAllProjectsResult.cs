/*
 * A JSON reply whose list array carries projects, each reduced to its numeric id.
 */
using Newtonsoft.Json;

namespace CyroTo.Models.APIResult
{
    public class GetAllProjectsResult
    {
        [JsonProperty("list")]
        public Project[] List { get; set; }
    }

    public class Project
    {
        [JsonProperty("id")]
        public long Id { get; set; }
    }
}
