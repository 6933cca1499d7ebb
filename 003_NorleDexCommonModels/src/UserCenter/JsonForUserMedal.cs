/*
 * Medal list under data, on top of code and msg. have and is_apply are ints, while every other
 * field, id included, is a string.
 */
using System.Collections.Generic;

namespace NorleDex.Common.Models.UserCenter
{
    public class JsonForUserMedal : BaseModelForJson
    {
        public List<ItemForUserMedal> data { get; set; }
    }
    public class ItemForUserMedal
    {
        public string id { get; set; }
        public string name { get; set; }
        public string validity { get; set; }
        public string note { get; set; }
        public string now { get; set; }
        public string type { get; set; }
        public string logo { get; set; }
        public int have { get; set; }
        public int is_apply { get; set; }
    }
}
