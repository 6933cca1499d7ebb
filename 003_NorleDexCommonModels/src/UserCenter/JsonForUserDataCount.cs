/*
 * Envelope with string code and msg holding four counters. Of these, feng is a string and the
 * other three are ints.
 */
namespace NorleDex.Common.Models.UserCenter
{
    public class JsonForUserDataCount
    {
        public string code { get; set; }
        public string msg { get; set; }
        public ItemForUserDataCount data { get; set; }
    }
    public class ItemForUserDataCount
    {
        public string feng { get; set; }
        public int following { get; set; }
        public int fans { get; set; }
        public int inbox { get; set; }
    }
}
