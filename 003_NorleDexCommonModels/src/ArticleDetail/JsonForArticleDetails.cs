/*
 * Data contract for an article: its base record, the users listed under top_users and their count
 * as an int.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace NorleDex.Common.Models.ArticleDetail
{
    [DataContract]
    public class JsonForArticleDetails
    {
        /// <summary>
        /// The key base binds to the property named detail.
        /// </summary>
        [DataMember(Name = "base")]
        public ArticleDetailModel detail { get; set; }
        [DataMember(Name = "top_users")]
        public ObservableCollection<TopUsersModel> top_users { get; set; }
        [DataMember(Name = "top_users_count")]
        public int top_users_count { get; set; }  //点赞数
    }
}
