/*
 * Plain list of collection items paired with a Pager.
 */
using System.Collections.Generic;

namespace NorleDex.Common.Models.UserCenter
{

    public class JsonForUserCenterCollection
    {
        public List<ItemForUserCenterCollection> items { get; set; }

        public Pager page { get; set; }
    }
}
