#region 分页
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NorleDex.Common.Models.AppList
{
	#region 模型

	/// <summary>
	/// 用来从Windows Store返回的数据
	/// </summary>
	[DataContract]
	public class JsonForAppList
	{
		/// <summary>
		/// 返回数据
		/// </summary>		
		[DataMember(Name = "items")]
		public List<ItemForAppList> items { get; set; }

		/// <summary>
		/// 分页数据
		/// </summary>
		[DataMember(Name = "page")]
		public Pager page { get; set; }

	}
	#endregion
}
#endregion
