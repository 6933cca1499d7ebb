/*
 * Shows a paged list of daily recommended articles and lets the user praise an article or open its
 * details. When the page loads it fetches page 1 if the list is empty, then hooks the list's
 * horizontal scrollbar so that scrolling near the end appends the next page. GetData shares three
 * fields with the scroll handler: nextPage, totalPages and the isLoad guard. Praise changes the
 * bound article in place, using the code the server returns.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using NorleDex.Models;
using NorleDex.Controls;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.EveryDayRecommend;

using Windows.Data.Json;
namespace NorleDex.PageViews
{
	/// <summary>
	/// EveryDayRecommendPage.xaml 的交互逻辑
	/// </summary>
	public partial class EveryDayRecommendPage:BasePage
	{
		public EveryDayRecommendPage()
		{
			this.InitializeComponent();
			// Marks the recommend button in the main page's navigation control and records this
			// page's key in the shared static state.
			PublicStatic.PadModeMainPage.SetNavControlMenuType(NavControlForPage.MenuType.BtnForRecommend);
			PublicStatic.CurrentPageKey = "AppEveryDayRecommend";

			// Both handlers ignore any command parameter that is not an EveryDayArticle.
			this.PraiseCommand = new DelegateCommand(this.Praise);
			this.ViewDetailsCommand = new DelegateCommand(this.ViewDetails);

			this.Loaded += EveryDayRecommendPage_Loaded;
		}

		/// <summary>
		/// 文章
		/// </summary>
		public ObservableCollection<EveryDayArticle> ListForArticle { get { return _listForArticle; } set { _listForArticle = value; OnNotifyPropertyChanged("ListForArticle"); } }
		/// <summary>
		/// GetData clears and refills this instance rather than replacing it.
		/// </summary>
		private ObservableCollection<EveryDayArticle> _listForArticle = new ObservableCollection<EveryDayArticle>();

		public DelegateCommand PraiseCommand { get; set; }
		public DelegateCommand ViewDetailsCommand { get; set; }

		private void ViewDetails(object obj)
		{
			var item = obj as EveryDayArticle;
			if (item != null)
			{
				// The id is stored in shared static state before the detail page is created and
				// navigated to.
				PublicStatic.NowSelectedArticleId = item.id;
				ArticleDetailPage nextPage = new ArticleDetailPage();
				PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(nextPage);
				// Clears the list selection once navigation has been requested.
				this.ListViewForArticle.SelectedItem = null;
			}
		}

		private async void Praise(object obj)
		{
			var item = obj as EveryDayArticle;
			if (item != null)
			{
				// Any failure in the request, the JSON parsing or the count conversion is
				// swallowed, so no toast appears for it.
				try
				{
					var json = await HttpHelp.GetString(string.Format("http://api.example/articleheat/addheat?id={0}", item.id));
					if (json.IsNotNullOrEmpty())
					{
						JsonObject result = JsonObject.Parse(json);
						// Code 1 means the praise was added: the flag is set and the count string
						// goes up by one, so "12" becomes "13". Code 2 means it was removed and
						// the count goes down by one. Any other code leaves the item as it is, but
						// the message is still shown.
						var value = result.GetNamedNumber("code");
						if (value == 1)
						{
							item.is_praise = 1;
							item.top_count = (Convert.ToInt32(item.top_count) + 1).ToString();
						}
						else if (value == 2)
						{
							item.is_praise = 0;
							item.top_count = (Convert.ToInt32(item.top_count) - 1).ToString();
						}
						ToastHelp.ShowPadToast(result.GetNamedString("msg"), 2);
					}
				}
				catch
				{
				}
			}
		}

		async void EveryDayRecommendPage_Loaded(object sender, RoutedEventArgs e)
		{
			// Page 1 is requested only while the list is empty, so a page instance that is shown
			// again keeps its loaded articles.
			if (ListForArticle.Count <= 0)
			{
				await GetData(true, nextPage);
			}

			// The scrollbar is looked up only after loading, because the list's visual tree exists
			// by then.
			ScrollBar scrollBar = VisualHelp.GetHorizontalScrollBar(this.ListViewForArticle);
			if (scrollBar != null)
			{
				scrollBar.ValueChanged += scrollBar_ValueChanged;
			}
		}

		/// <summary>
		/// 下一页的页码
		/// </summary>
		int nextPage = 1;
		/// <summary>
		/// Stays 0 until a response with a page block arrives, so scrolling before that triggers no
		/// fetch.
		/// </summary>
		private int totalPages = 0;

		/// <summary> 
		/// 滚动条移动
		/// </summary> 
		async void scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			ScrollBar scrollBar = sender as ScrollBar;
			if (scrollBar != null)
			{
				// A fetch starts when the thumb is within 2 of the maximum and the next page does
				// not pass the total. For example, after page 3 of 3, nextPage is 4, so loading
				// stops.
				if (e.NewValue >= (scrollBar.Maximum - 2) && nextPage <= totalPages)
				{
					await GetData(false, nextPage);
				}
			}
		}

		/// <summary>
		/// While a request is running, GetData returns at once, so repeated scroll events cannot
		/// start overlapping loads.
		/// </summary>
		private bool isLoad = false;

		/// <summary>
		/// 获取数据
		/// </summary>
		private async Task GetData(bool isRefresh, int pageIndex)
		{
			try
			{
				if (isLoad)
				{
					return;
				}
				isLoad = true;
				// Every exit path below clears isLoad and hides this busy indicator again.
				PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Visible;
				var json = await HttpHelp.GetString(string.Format("http://api.example/recommend/glist?page={0}&page_size=10", pageIndex));
				if (json.IsNotNullOrEmpty())
				{
					try
					{
						JsonForEveryDayArticle result = ExpandForConvert.Deserialize<JsonForEveryDayArticle>(json);
						if (result != null)
						{
							if (result.items != null && result.items.Count > 0)
							{
								// The list is cleared only after a non-empty batch arrives, so a
								// failed or empty refresh keeps the old articles.
								if (isRefresh)
								{
									ListForArticle.Clear();
								}
								if (result.page != null)
								{
									// Advances from the page the server reports, so current 2
									// makes the next request ask for page 3.
									nextPage = result.page.current + 1;
									totalPages = result.page.totalPages;
								}
								foreach (var item in result.items)
								{
									this.ListForArticle.Add(item);
								}
							}
						}
						isLoad = false;
						PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Hidden;
					}
					catch
					{
						isLoad = false;
						PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Hidden;
					}
				}
				else
				{
					isLoad = false;
					PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Hidden;
				}
			}
			catch
			{
				isLoad = false;
				PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Hidden;
			}

		}
	}
}
