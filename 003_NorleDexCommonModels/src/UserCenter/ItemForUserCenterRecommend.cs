/*
 * Data contract record whose DataMember attributes carry no Name, so each key is the property name
 * itself. The counts and addtime stay strings.
 */
using System.Runtime.Serialization;

namespace NorleDex.Common.Models.UserCenter
{
    [DataContract]
    public class ItemForUserCenterRecommend
    {
        [DataMember]
        public string id { get; set; }
        [DataMember]
        public string title { get; set; }
        [DataMember]
        public string note { get; set; }
        [DataMember]
        public string top_count { get; set; }
        [DataMember]
        public string reply_count { get; set; }
        [DataMember]
        public string logo { get; set; }
        [DataMember]
        public string cover_img { get; set; }
        [DataMember]
        public string addtime { get; set; }
    }
}
