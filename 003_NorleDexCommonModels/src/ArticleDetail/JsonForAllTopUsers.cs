/*
 * Data contract wrapper that pairs an observable list of TopUsersModel entries under key items
 * with a Pager under key page.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace NorleDex.Common.Models.ArticleDetail
{

    [DataContract]
    public class JsonForAllTopUsers
    {

        [DataMember(Name = "items")]
        public ObservableCollection<TopUsersModel> items { get; set; }
        [DataMember(Name = "page")]
        public Pager page { get; set; }

    }
}
