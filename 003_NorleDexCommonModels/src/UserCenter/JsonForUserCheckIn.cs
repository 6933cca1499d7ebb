/*
 * Envelope whose code is a string rather than an int, holding check-in days and sort as ints.
 */
namespace NorleDex.Common.Models.UserCenter
{
    public class JsonForUserCheckIn
    {
        public string code { get; set; }
        public string msg { get; set; }
        public UserCheckInInfo data { get; set; }
    }
    public class UserCheckInInfo
    {
        public int checkdays { get; set; }
        public int sort { get; set; }
    }
}
