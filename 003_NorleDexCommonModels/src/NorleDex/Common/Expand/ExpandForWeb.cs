#region 两个项目
using System.Collections.Generic;

namespace NorleDex.Common.Expand
{
	public static class ExpandForWeb
	{
		/// <summary>
		/// 从URL中获取参数
		/// </summary>
		/// <param name="url"></param>
		/// <param name="paramName"></param>
		/// <returns></returns>
		public static string GetUrlParam(this string url, string paramName)
		{
			var paramDictionary = new Dictionary<string, string>();
			// Takes a whole URL or only the query part, as in "a=1&b=2"; everything up to the
			// first "?" is skipped.
			foreach (var paramItem in url.Substring(url.IndexOf('?') + 1).Split(new[] { '&' }, System.StringSplitOptions.RemoveEmptyEntries))
			{
				// A piece with no "=" has an empty value, and a repeated name keeps its last value.
				var pair = paramItem.Split(new[] { '=' }, 2);
				paramDictionary[pair[0]] = pair.Length > 1 ? pair[1] : "";
			}

			if (paramDictionary.ContainsKey(paramName))
			{
				return paramDictionary[paramName];
			}

			return null;
		}
	}
}
#endregion
