/*
 * Data contract wrapper: DiscussContent entries under items, held in an ObservableCollection so
 * bound lists see additions, plus a Pager under page.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace NorleDex.Common.Models.ArticleDetail
{
    [DataContract]
    public class JsonForDiscussContent
    {
        [DataMember(Name = "items")]
        public ObservableCollection<DiscussContent> items { get; set; }
        [DataMember(Name = "page")]
        public Pager page { get; set; }
    }
}
