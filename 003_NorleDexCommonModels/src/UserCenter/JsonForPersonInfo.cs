/*
 * Envelope with code and msg from BaseModelForJson and one ItemForPersonInfo. That item carries a
 * list of Medal entries and an int follow value.
 */
using System.Collections.Generic;

namespace NorleDex.Common.Models.UserCenter
{
    public class JsonForPersonInfo:BaseModelForJson
    {
        public ItemForPersonInfo data { get; set; }
    }
    public class ItemForPersonInfo 
    {
        public string uid { get; set; }
        public string username { get; set; }
        public string face { get; set; }
        public List<Medal> medal { get; set; }
        public string reg_time { get; set; }
        public int follow { get; set; }
    }

    public class Medal 
    {
        public int id { get; set; }
        public string name { get; set; }
        public string note { get; set; }
    }
}
