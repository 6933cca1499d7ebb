/*
 * Three nested property bags: a root with two lists of id/title/count entries and a totals object.
 * Every count is kept as a string, not a number.
 */
using System.Collections.Generic;

namespace NorleDex.Common.Models.AppType
{
    public class JsonForAppType
    {
        public List<ItemForType> game { get; set; }
        public List<ItemForType> soft { get; set; }
        public TypeCount total { get; set; }
    }
    public class TypeCount
    {
        public string game { get; set; }
        public string soft { get; set; }
        public string everyday { get; set; }
        public string users { get; set; }
    }
    public class ItemForType
    {
        public string id { get; set; }
        public string title { get; set; }
        public string count { get; set; }
    }
}
