/*
 * A JSON reply whose groupList array gives each device group's id, the id of its project and its
 * title.
 */
using Newtonsoft.Json;

namespace CyroTo.Models.APIResult
{
    public class GetDevGroupsResult
    {
        [JsonProperty("groupList")]
        public GroupList[] GroupList { get; set; }
    }

    public class GroupList
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("projectId")]
        public long ProjectId { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }
    }
}
