/*
 * JsonForBbsList pairs observable board items with a Pager. JsonForMyBbsList wraps it as data and
 * adds code and msg.
 */
using System.Collections.ObjectModel;

namespace NorleDex.Common.Models.Bbs
{
    public class JsonForBbsList
    {
        public ObservableCollection<ItemForBbsList> items { get; set; }
        public Pager page { get; set; }
    }

    public class JsonForMyBbsList : BaseModelForJson
    {
        public JsonForBbsList data { get; set; }
    }
}
