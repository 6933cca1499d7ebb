/*
 * Adds a list of users, each with uid, username and face strings, to the code and msg from
 * BaseModelForJson.
 */
using System.Collections.Generic;

namespace NorleDex.Common.Models.UserCenter
{
    public class JsonForUserFollow:BaseModelForJson
    {
        public List<ItemForUserFollow> data { get; set; }
    }
    public class ItemForUserFollow
    {
        public string uid { get; set; }
        public string username { get; set; }
        public string face { get; set; }
    }
}
