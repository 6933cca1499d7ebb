/*
 * Checks the JSON models and the string extensions. This covers numbers read into string fields,
 * data-member names mapped to other property names, URI and query helpers, the URL-safe Base64
 * variant, and display properties computed from raw fields.
 */
using System;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Common.Models.ArticleDetail;
using NorleDex.Common.Models.EveryDayRecommend;
using NorleDex.Common.Models.MainPage;
using NorleDex.Common.Models.PersonRecommend;
using Xunit;

namespace NorleDex.Tests
{
    public class ModelsTests
    {
        [Fact]
        public void Deserialize_ReadsNumbersIntoStringFields()
        {
            // Numeric code 99 arrives as the string "99", and the extra error_code field does not
            // stop deserialization.
            var result = "{\"code\":99,\"name\":\"norle\",\"uid\":\"12\",\"error_code\":0}".Deserialize<HttpResult>();

            Assert.Equal("99", result.code);
            Assert.Equal("norle", result.name);
            Assert.Equal("12", result.uid);
        }

        [Fact]
        public void Deserialize_MapsDataMemberNames()
        {
            // The JSON key "base" fills the detail property, and the numeric reply_count 3 becomes
            // the string "3".
            var json = "{\"base\":{\"id\":\"7\",\"title\":\"T\",\"reply_count\":3,\"appinfo\":{\"ms_id\":\"9NBLGGH\"}},\"top_users\":[{}],\"top_users_count\":5}";

            var details = json.Deserialize<JsonForArticleDetails>();

            Assert.Equal("7", details.detail.id);
            Assert.Equal("3", details.detail.reply_count);
            Assert.Equal("9NBLGGH", details.detail.appinfo.ms_id);
            Assert.Single(details.top_users);
            Assert.Equal(5, details.top_users_count);
        }

        [Fact]
        public void ToUri_KeepsAbsoluteAndRelativeAndGivesNullOnBadInput()
        {
            Assert.True("http://host.example/a.png".ToUri().IsAbsoluteUri);
            Assert.False("../Assets/a.png".ToUri().IsAbsoluteUri);
            Assert.Null(((string)null).ToUri());
        }

        [Fact]
        public void ToUrlEncodeByBase64_SwapsUrlCharacters()
        {
            // Standard Base64 of "a" is "YQ==" and of "??>???" is "Pz8+Pz8/". The helper therefore
            // maps '=' to '.', '+' to '*' and '/' to '-', and null stays null.
            Assert.Equal("YQ..", "a".ToUrlEncodeByBase64());
            Assert.Equal("Pz8*Pz8-", "??>???".ToUrlEncodeByBase64());
            Assert.Null(((string)null).ToUrlEncodeByBase64());
        }

        [Fact]
        public void GetUrlParam_ReadsTheQueryOfAWholeUrl()
        {
            // For a repeated key the last value wins (id gives "9"). A key with no '=' gives "", a
            // value keeps any '=' after the first ("a=b"), the trailing '&' is ignored, and an
            // absent key gives null.
            string url = "http://winapi.example/app/detail?id=7&flag&id=9&name=a=b&";

            Assert.Equal("9", url.GetUrlParam("id"));
            Assert.Equal("", url.GetUrlParam("flag"));
            Assert.Equal("a=b", url.GetUrlParam("name"));
            Assert.Null(url.GetUrlParam("page"));
        }

        [Fact]
        public void IsNotNullOrEmpty_TreatsNullTextAsEmpty()
        {
            Assert.True("x".IsNotNullOrEmpty());
            Assert.False("null".IsNotNullOrEmpty());
            Assert.False("".IsNotNullOrEmpty());
            Assert.False(((string)null).IsNotNullOrEmpty());
        }

        [Fact]
        public void DisplayProperties_FollowTheirSourceFields()
        {
            // A price of "0.00" shows as 免费, and any other price gets a "￥ " prefix. addtime_week
            // 7 maps to 日, and 8 maps to an empty string.
            Assert.Equal("免费", new ItemForPersonRecommend { price = "0.00" }.localPrice);
            Assert.Equal("￥ 9.90", new EveryDayArticle { price = "9.90" }.localPrice);
            Assert.Equal("日", new EveryDayArticle { addtime_week = "7" }.week);
            Assert.Equal("", new EveryDayArticle { addtime_week = "8" }.week);

            var tile = new AppTypeModel { name = "大家推荐" };
            Assert.Equal("#f98863", tile.countColor);
            Assert.Equal("../Assets/MainPage/大家推荐.png", tile.imageUri);
            // An unknown tile name still gets the same count colour as 大家推荐.
            tile.name = "未知";
            Assert.Equal("#f98863", tile.countColor);
        }
    }
}
