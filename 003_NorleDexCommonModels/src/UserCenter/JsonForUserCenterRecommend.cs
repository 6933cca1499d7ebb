/*
 * Data contract wrapper keyed by property names: a list of recommend items plus a Pager.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NorleDex.Common.Models.UserCenter
{
    [DataContract]
    public class JsonForUserCenterRecommend
    {
        [DataMember]
        public List<ItemForUserCenterRecommend> items { get; set; }
        [DataMember]
        public Pager page { get; set; }
    }
}
