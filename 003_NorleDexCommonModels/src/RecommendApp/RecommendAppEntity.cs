/*
 * Two keyed maps: one of file parts as PostFile values and one of plain text parameters.
 */
using System.Collections.Generic;

namespace NorleDex.Common.Models.RecommendApp
{
    public class RecommendAppEntity
    {
        public Dictionary<string, PostFile> ImageFiles { get; set; }
        public Dictionary<string, string> NowTextParams { get; set; }
    }
}
