/*
 * Serializable shapes for one discussion entry and its ordered content pieces. Each DataMember
 * Name sets the key a data contract serializer reads and writes. Renaming a property leaves its
 * key unchanged, while editing the Name string changes the key.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using NorleDex.Common.Models.Bbs;
using NorleDex.Common.Models.UserCenter;

namespace NorleDex.Common.Models.ArticleDetail
{
    [DataContract]
    public class DiscussContent
    {
        [DataMember(Name = "id")]
        public string id { get; set; }
        /// <summary>
        /// The key and the property are both spelled floot; changing either spelling changes what
        /// binds.
        /// </summary>
        [DataMember(Name = "floot")]
        public string floot { get; set; }
        [DataMember(Name = "content")]
        public List<DiscussItemDetail> content { get; set; }
        [DataMember(Name = "addtime_date")]
        public string addtime_date { get; set; }
        [DataMember(Name = "face")]
        public string face { get; set; }
        [DataMember(Name = "uid")]
        public string uid { get; set; }
        [DataMember(Name = "username")]
        public string username { get; set; }
    }


    [DataContract]
    public class DiscussItemDetail
    {
        [DataMember(Name = "type")]
        public string type { get; set; }
        [DataMember(Name = "str")]
        public string str { get; set; }
        [DataMember(Name = "img")]
        public string img { get; set; }

        /// <summary>
        /// Sets all three members at once. No parameterless constructor is declared, so code that
        /// creates an item must supply every value, even if it is null.
        /// </summary>
        public DiscussItemDetail(string nowType, string nowStr, string nowImg)
        {
            type = nowType;
            str = nowStr;
            img = nowImg;
        }
    }
}
