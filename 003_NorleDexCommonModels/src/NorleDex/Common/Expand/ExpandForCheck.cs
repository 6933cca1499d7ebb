#region 检查类扩展
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace NorleDex.Common.Expand
{
	public static class ExpandForCheck
	{
		/// <summary>
		/// 对象是否非NULL非空
		/// </summary>
		/// <param name="list"></param>
		/// <returns></returns>
		public static bool IsNotEmptyList(this IList<object> list)
		{
			return list != null && list.Count > 0;
		}


		/// <summary>
		/// IsNotNullOrEmpty
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static bool IsNotNullOrEmpty(this string str)
		{
			// The literal text "null" also counts as empty, so a value that was written out as the
			// string null is rejected.
			return str != null && str != "null" && str.Length > 0;
		}

		/// <summary>
		/// IsEmail
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static bool IsEmail(string str)
		{
			// Throws on a null argument rather than returning false; this is a plain static
			// method, not an extension.
			return Regex.IsMatch(str, @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$", RegexOptions.IgnoreCase);
		}
	}
}
#endregion
