/*
 * Shapes for two envelopes that share code, msg and data. The comment envelope's
 * DetailsCommentData holds DtaComtResult floors, each with DtaComtContent pieces and medals, plus
 * DtaComtPage paging. The praise envelope's DetailsData holds praise counts and DetailsUser
 * entries. ItemForBbsType describes one board entry. Several classes repeat the same id/name/note
 * or paging fields under different type names, so a change to one does not reach the others.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace NorleDex.Common.Models.Bbs
{
    public class BBSDetailsCommentDM
    {
        public int code { get; set; }
        public string msg { get; set; }
        public DetailsCommentData data { get; set; }
    }

    public class DetailsCommentData
    {
        public int reply_count { get; set; }
        /// <summary>
        /// ObservableCollection lets bound lists react when floors are added.
        /// </summary>
        public ObservableCollection<DtaComtResult> result { get; set; }

        public DtaComtPage page { get; set; }
    }

    public class DtaComtPage
    {
        public string next { get; set; }
        public int current { get; set; }
        public int totalRows { get; set; }
        public int totalPages { get; set; }
    }

    public class DtaComtResult
    {
        public string floor { get; set; }
        /// <summary>
        /// id is typed object, so whatever value type arrives is kept as it is, and callers must
        /// convert it before comparing.
        /// </summary>
        public object id { get; set; }
        public List<DtaComtContent> content { get; set; }

        public String addtime { get; set; }

        /// <summary>
        /// uid is an int here, whereas the other user records in these models keep uid as a string.
        /// </summary>
        public int uid { get; set; }

        public String username { get; set; }
        public int user_grade { get; set; } //用户等级

        public ObservableCollection<DtaComtUser_Medal> user_medal { get; set; }

        public String face { get; set; }
    }

    public class DtaComtContent
    {
        public string type { get; set; }
        public string str { get; set; }
        public string img { get; set; }
    }

    public class DtaComtUser_Medal
    {
        public int id { get; set; }
        public string name { get; set; }
        public string note { get; set; }
    }

    public class DetailsUser_Medal
    {
        public int id { get; set; }
        public string name { get; set; }
        public string note { get; set; }
    }

    public class DetailsContent
    {
        public string img { get; set; }
        /// <summary>
        /// The sizes are nullable and stay null when a piece has no size.
        /// </summary>
        public double? width { get; set; }
        public double? height { get; set; }
        public string type { get; set; }
        public string str { get; set; }
    }

    public class BBSDetailsPraisePeopleDM
    {
        public int code { get; set; }
        public string msg { get; set; }
        public DetailsData data { get; set; }
    }

    public class DetailsData
    {
        public int all_praise_count { get; set; }
        public int user_praise_count { get; set; }
        public ObservableCollection<DetailsUser> user { get; set; }
        /// <summary>
        /// page uses Page, which has no next field, unlike DtaComtPage and DetailsPage.
        /// </summary>
        public Page page { get; set; }
    }

    public class DetailsPage
    {
        public string next { get; set; }
        public int current { get; set; }
        public int totalRows { get; set; }
        public int totalPages { get; set; }
    }

    public class DetailsUser
    {
        public String face { get; set; }

        public String username { get; set; }
    }

    public class User_Medal
    {
        public int id { get; set; }
        public string name { get; set; }
        public string note { get; set; }
    }

    public class ItemForBbsType
    {
        public string id { get; set; }
        public string name { get; set; }
        public string slab_logo { get; set; }
        public string computer_logo { get; set; }
        public string count { get; set; }
    }
}
