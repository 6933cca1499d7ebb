/*
 * ItemForDownLoad entries under list, with paging under page.
 */
using System.Collections.Generic;

namespace NorleDex.Common.Models.UserCenter
{
    public class JsonForDownLoad
    {
        public List<ItemForDownLoad> list { get; set; }
        public Pager page { get; set; }
    }
}
