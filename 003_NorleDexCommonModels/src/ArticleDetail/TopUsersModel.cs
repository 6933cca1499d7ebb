/*
 * String-only record for one user: uid, display name and face image value.
 */
namespace NorleDex.Common.Models.ArticleDetail
{
    public class TopUsersModel
    {
        public string face { get; set; }
        public string uid { get; set; }
        public string username { get; set; }
    }
}
