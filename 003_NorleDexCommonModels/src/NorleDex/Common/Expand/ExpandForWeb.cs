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
			// Expects only the query part, as in "a=1&b=2"; the path and any leading "?" are not
			// stripped.
			foreach (var paramItem in url.Split('&'))
			{
				// A piece with no "=" throws on the index, and a repeated name throws on Add.
				paramDictionary.Add(paramItem.Split('=')[0], paramItem.Split('=')[1]);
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
