/*
 * Wraps HttpClient for one-shot GET and multipart POST calls, each building its own handler and
 * client with redirects and GZip decompression on. Most methods send a user agent passed through
 * ToUrlEncodeByBase64 and replay cookies kept in PublicStatic: GetString, PostParams and PostFile
 * use NowCommonInfo, GetCookie uses NowAppCommonInfo, and GetStringForQQ sends neither. After a
 * successful POST or GetCookie request, the handler's cookies for that URL replace the stored
 * collection, so later calls carry whatever session that response set. Every public method returns
 * a string: the body on success, null when url.ToUri() yields null or a POST/GetCookie status is
 * not a success, and the exception's ToString() text on failure, so an error text and a body share
 * one return type.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Models;

namespace NorleDex.Common
{
    public class HttpHelp
    {
        /// <summary>
        /// 获取字符串
        /// </summary>
        /// <param name="url">url</param>
        /// <returns>字符串</returns>
        public async static Task<string> GetStringForQQ(string url)
        {
            // No failure reaches the caller: both the inner and the outer catch turn it into the
            // exception text.
            try
            {
                var httpClientHandler = new HttpClientHandler()
                {
                    AllowAutoRedirect = true,
                    AutomaticDecompression = DecompressionMethods.GZip,
                    UseDefaultCredentials = false,
                };
                HttpClient httpClient = new HttpClient(httpClientHandler);
                // Uses a 30-second timeout and adds no cookies or user-agent header, unlike
                // GetString.
                httpClient.Timeout = TimeSpan.FromSeconds(30);
                Uri httpUrl = url.ToUri();
                // When url.ToUri() gives null, no request is made and the method returns null.
                if (httpUrl != null)
                {
                    try
                    {
                        // GetStringAsync throws HttpRequestException on a non-success status, so a
                        // 404 comes back as exception text, not null.
                        string htmlResult = await httpClient.GetStringAsync(httpUrl);
                        return htmlResult;
                    }
                    catch (Exception ex)
                    {
                        return ex.ToString();
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }

        /// <summary>
        /// 获取字符串
        /// </summary>
        /// <param name="url">url</param>
        /// <returns>字符串</returns>
        public async static Task<string> GetString(string url)
        {
            try
            {
                var httpClientHandler = new HttpClientHandler()
                {
                    AllowAutoRedirect = true,
                    AutomaticDecompression = DecompressionMethods.GZip,
                    UseDefaultCredentials = false,
                };

                HttpClient httpClient = new HttpClient(httpClientHandler);

                // A 100-second timeout, the longest in this class.
                httpClient.Timeout = TimeSpan.FromSeconds(100);
                // Stored cookies go into a fresh container scoped to the request URL; GetString
                // reads the shared collection but never writes cookies back.
                if (PublicStatic.NowCommonInfo.CookeiCollection != null)
                {
                    var cookie = new CookieContainer();
                    cookie.Add(url.ToUri(), PublicStatic.NowCommonInfo.CookeiCollection);
                    httpClientHandler.CookieContainer = cookie;
                }
                // The header value is the stored user agent after ToUrlEncodeByBase64; if the
                // header parser rejects it, Add throws and the outer catch returns that text.
                httpClient.DefaultRequestHeaders.Add("user-agent", PublicStatic.NowCommonInfo.UserAgent.ToUrlEncodeByBase64());
                Uri httpUrl = url.ToUri();
                if (httpUrl != null)
                {
                    try
                    {
                        string htmlResult = await httpClient.GetStringAsync(httpUrl);
                        return htmlResult;
                    }
                    catch (Exception ex)
                    {
                        return ex.ToString();
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }

        /// <summary>
        /// post参数
        /// </summary>
        /// <param name="url">url</param>
        /// <param name="postParams">多个参数</param>
        /// <returns></returns>
        public async static Task<string> PostParams(string url, Dictionary<string, string> postParams)
        {
            try
            {
                var handler = new HttpClientHandler()
                {
                    AllowAutoRedirect = true,
                    UseDefaultCredentials = false,
                    AutomaticDecompression = DecompressionMethods.GZip
                };
                // With no stored cookies, the handler keeps its own default container, which is
                // what gets read back after the response.
                if (PublicStatic.NowCommonInfo.CookeiCollection != null)
                {
                    var cookie = new CookieContainer();
                    cookie.Add(url.ToUri(), PublicStatic.NowCommonInfo.CookeiCollection);
                    handler.CookieContainer = cookie;
                }
                HttpClient httpClient = new HttpClient(handler);
                // Only 10 seconds for the whole POST.
                httpClient.Timeout = TimeSpan.FromSeconds(10);
                httpClient.DefaultRequestHeaders.Add("user-agent", PublicStatic.NowCommonInfo.UserAgent.ToUrlEncodeByBase64());
                Uri httpUrl = url.ToUri();
                if (httpUrl != null)
                {
                    try
                    {
                        using (MultipartFormDataContent multipartFormDataContent = new MultipartFormDataContent())
                        {
                            // A null or empty postParams still posts an empty multipart body.
                            if (postParams != null && postParams.Count > 0)
                            {
                                foreach (KeyValuePair<string, string> par in postParams)
                                {
                                    // Pairs whose key or value fails IsNotNullOrEmpty are skipped,
                                    // so an empty-valued field is not sent at all.
                                    if (par.Key.IsNotNullOrEmpty() && par.Value.IsNotNullOrEmpty())
                                    {
                                        // The field name is wrapped in double quotes, e.g. key
                                        // token becomes the part name "token" in
                                        // Content-Disposition.
                                        multipartFormDataContent.Add(new StringContent(par.Value), string.Format("\"{0}\"", par.Key));
                                    }
                                }
                            }
                            var re = await httpClient.PostAsync(httpUrl, multipartFormDataContent);
                            // A non-success status falls through to return null and leaves the
                            // stored cookies untouched.
                            if (re != null && re.IsSuccessStatusCode)
                            {
                                if (handler.CookieContainer.GetCookies(httpUrl) != null)
                                {
                                    // Replaces rather than merges the shared collection with the
                                    // cookies the container holds for this URL, including any the
                                    // server just set; later GetString, PostParams and PostFile
                                    // calls send these.
                                    PublicStatic.NowCommonInfo.CookeiCollection = handler.CookieContainer.GetCookies(httpUrl);
                                }
                                var HtmlResult = await re.Content.ReadAsStringAsync();
                                return HtmlResult;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        return ex.ToString();
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }

        /// <summary>
        /// 获取Cookie
        /// </summary>
        /// <param name="url">url</param>
        /// <returns></returns>
        public async static Task<string> GetCookie(string url)
        {
            try
            {
                HttpClientHandler handler = new HttpClientHandler()
                {
                    AllowAutoRedirect = true,
                    AutomaticDecompression = DecompressionMethods.GZip,
                    UseDefaultCredentials = false
                };
                HttpClient httpClient = new HttpClient(handler);
                httpClient.Timeout = TimeSpan.FromSeconds(10);
                // Reads NowAppCommonInfo, a cookie and user-agent set kept apart from the
                // NowCommonInfo used by the other methods.
                if (PublicStatic.NowAppCommonInfo.CookeiCollection != null)
                {
                    var cookie = new CookieContainer();
                    cookie.Add(url.ToUri(), PublicStatic.NowAppCommonInfo.CookeiCollection);
                    handler.CookieContainer = cookie;
                }
                httpClient.DefaultRequestHeaders.Add("user-agent", PublicStatic.NowAppCommonInfo.UserAgent.ToUrlEncodeByBase64());
                Uri httpUrl = url.ToUri();
                if (httpUrl != null)
                {
                    try
                    {
                        // A plain GET. On success the body is returned and the cookies the
                        // response set are saved to NowAppCommonInfo.
                        var re = await httpClient.GetAsync(httpUrl);
                        if (re != null && re.IsSuccessStatusCode)
                        {
                            if (handler.CookieContainer.GetCookies(httpUrl) != null)
                            {
                                PublicStatic.NowAppCommonInfo.CookeiCollection = handler.CookieContainer.GetCookies(httpUrl);
                            }
                            var HtmlResult = await re.Content.ReadAsStringAsync();
                            return HtmlResult;
                        }
                    }
                    catch (Exception ex)
                    {
                        return ex.ToString();
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }


        /// <summary>
        /// Writes the text to the registered Trace listeners, such as a debugger's output window.
        /// </summary>
        private static void OutPutDebugLog(string str)
        {
            System.Diagnostics.Trace.WriteLine(str);
        }

        /// <summary>
        /// post文件
        /// </summary>
        /// <param name="url">url</param>
        /// <param name="postFiles">多个文件</param>
        /// <param name="postParams">多个参数</param>
        /// <returns></returns>
        public async static Task<string> PostFile(string url, Dictionary<string, PostFile> postFiles, Dictionary<string, string> postParams)
        {
            try
            {
                var handler = new HttpClientHandler()
                {
                    AllowAutoRedirect = true,
                    UseDefaultCredentials = false,
                    AutomaticDecompression = DecompressionMethods.GZip
                };
                if (PublicStatic.NowCommonInfo.CookeiCollection != null)
                {
                    var cookie = new CookieContainer();
                    cookie.Add(url.ToUri(), PublicStatic.NowCommonInfo.CookeiCollection);
                    handler.CookieContainer = cookie;
                }
                HttpClient httpClient = new HttpClient(handler);
                // 60 seconds, six times the PostParams limit, as the body may carry file bytes.
                httpClient.Timeout = TimeSpan.FromSeconds(60);
                httpClient.DefaultRequestHeaders.Add("user-agent", PublicStatic.NowCommonInfo.UserAgent.ToUrlEncodeByBase64());
                Uri httpUrl = url.ToUri();
                if (httpUrl != null)
                {
                    try
                    {
                        using (MultipartFormDataContent multipartFormDataContent = new MultipartFormDataContent())
                        {
                            // Text fields are added before files, with the same skip and quoting
                            // rules as PostParams.
                            if (postParams != null && postParams.Count > 0)
                            {
                                foreach (KeyValuePair<string, string> par in postParams)
                                {
                                    if (par.Key.IsNotNullOrEmpty() && par.Value.IsNotNullOrEmpty())
                                    {
                                        multipartFormDataContent.Add(new StringContent(par.Value), string.Format("\"{0}\"", par.Key));
                                    }
                                }
                            }
                            if (postFiles != null && postFiles.Count > 0)
                            {
                                foreach (KeyValuePair<string, PostFile> fil in postFiles)
                                {
                                    // Entries with an empty key or a null PostFile are skipped;
                                    // FileBytes goes to ByteArrayContent as given.
                                    if (fil.Key.IsNotNullOrEmpty() && fil.Value != null)
                                    {
                                        var byteContent = new ByteArrayContent(fil.Value.FileBytes);
                                        if (fil.Value.ContentType.IsNotNullOrEmpty())
                                        {
                                            // Parse throws FormatException on a malformed media
                                            // type, which the inner catch returns as text.
                                            byteContent.Headers.ContentType = MediaTypeHeaderValue.Parse(fil.Value.ContentType);
                                        }
                                        // The part name is the key, and the file name is the key
                                        // plus FileName, e.g. key avatar and FileName 1.png give
                                        // avatar1.png.
                                        multipartFormDataContent.Add(byteContent, fil.Key, fil.Key + fil.Value.FileName);
                                    }
                                }
                            }

                            var re = await httpClient.PostAsync(httpUrl, multipartFormDataContent);
                            if (re != null && re.IsSuccessStatusCode)
                            {
                                // Unlike PostParams, cookies are stored without a null check,
                                // replacing the shared collection after each successful upload.
                                PublicStatic.NowCommonInfo.CookeiCollection = handler.CookieContainer.GetCookies(httpUrl);
                                var HtmlResult = await re.Content.ReadAsStringAsync();
                                return HtmlResult;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        return ex.ToString();
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }
    }
}
