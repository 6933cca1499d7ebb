/*
 * Extension helpers that turn strings into ints, URIs and booleans, encode text as URL-friendly
 * Base64, and move objects to and from JSON with the DataContract JSON serializer. Most helpers
 * report failure with a marker value (-1, null or false) instead of throwing; both Deserialize
 * overloads let serializer errors propagate.
 */
#region 变换的类扩展
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace NorleDex.Common.Expand
{
	public static class ExpandForConvert
	{
		/// <summary>
		/// ToInt
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static int ToInt32(this string s)
		{
			int result;
			// A failed parse gives -1, the same as parsing "-1", so callers cannot tell the two
			// apart.
			return int.TryParse(s, out result) ? result : -1;
		}

		/// <summary>
		/// ToUri
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static Uri ToUri(this string str)
		{
			try
			{
				// Text with these scheme prefixes becomes an absolute Uri; anything else, such as
				// "/Assets/a.png", may be relative. A null or malformed string falls to the catch
				// and yields null.
				if (str.StartsWith("http://") || str.StartsWith("https://") || str.StartsWith("ms-appx:"))
				{
					return new Uri(str);
				}
				else
				{
					return new Uri(str, UriKind.RelativeOrAbsolute);
				}
			}
			catch
			{
				return null;
			}
		}


		/// <summary>
		/// Serialize
		/// </summary>
		/// <param name="objectEntry"></param>
		/// <returns></returns>
		public static string Serialize(this object objectEntry)
		{
			if (objectEntry != null)
			{
				using (var serializeStream = new MemoryStream())
				{
					var jsonSerializer = new DataContractJsonSerializer(objectEntry.GetType());
					jsonSerializer.WriteObject(serializeStream, objectEntry);
					// The writer leaves the stream at its end, so it must be rewound or ReadToEnd
					// would return an empty string.
					serializeStream.Position = 0;
					using (var streamReader = new StreamReader(serializeStream))
					{
						return streamReader.ReadToEnd();
					}
				}
			}
			return null;
		}



		/// <summary>
		/// Deserialize
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="str"></param>
		/// <returns></returns>
		public static T Deserialize<T>(this string str)
		{
			// The JSON text is read as UTF-8 bytes; a null string throws here.
			using (var serializeStream = new MemoryStream(Encoding.UTF8.GetBytes(str)))
			{
				var jsonSerializer = new DataContractJsonSerializer(typeof(T));
				return (T)jsonSerializer.ReadObject(serializeStream);
			}
		}


		/// <summary>
		/// Deserialize
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="jsonStream"></param>
		/// <returns></returns>
		public static T Deserialize<T>(this Stream jsonStream)
		{
			var jsonSerializer = new DataContractJsonSerializer(typeof(T));
			// Reading starts at the stream's current position, and the stream is left open for the
			// caller to dispose.
			return (T)jsonSerializer.ReadObject(jsonStream);
		}


		/// <summary>
		/// ToUrlEncodeByBase64
		/// </summary>
		/// <param name="normalString"></param>
		/// <returns></returns>
		public static string ToUrlEncodeByBase64(this string normalString)
		{
			try
			{
				// Base64 '+', '/' and '=' are swapped for '*', '-' and '.', so "a" becomes "YQ=="
				// and then "YQ..". A null input is caught and yields null.
				return Convert.ToBase64String(Encoding.UTF8.GetBytes(normalString)).Replace('+', '*').Replace('/', '-').Replace('=', '.');
			}
			catch
			{
				return null;
			}
		}


		/// <summary>
		/// ToBool
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static bool ToBool(this string str)
		{
			// Only the exact string "1" is true; "true", "01" and null are all false.
			return str == "1";
		}
	}
}
#endregion
