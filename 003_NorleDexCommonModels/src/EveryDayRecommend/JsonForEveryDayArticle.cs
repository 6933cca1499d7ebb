/*
 * Data contract wrapper: EveryDayArticle entries in an ObservableCollection under key items, and a
 * Pager under key page.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace NorleDex.Common.Models.EveryDayRecommend
{
    [DataContract]
    public class JsonForEveryDayArticle
    {
        [DataMember(Name = "items")]
        public ObservableCollection<EveryDayArticle> items { get; set; }
        [DataMember(Name = "page")]
        public Pager page { get; set; }
    }
}
