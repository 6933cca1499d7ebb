/*
 * Runs the signed-in user's center page. It shows the user's info and fetched counts (inbox,
 * following, fans, points), and hosts an inner frame that a row of tab text blocks navigates to
 * sub-pages. The constructor publishes that frame through the static UCPadFrame. On Loaded the
 * page fetches the counts, restores the tab kept in the static currentSelected, and opens the
 * posts page only if the frame is still empty. The page also handles logout, which clears the
 * shared login state and returns to the app's main page, and opens modal medal and check-in
 * windows.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;

using NorleDex.Models;
using NorleDex.Controls;

using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.UserCenter;
using NorleDex.Pad_Pages.UserCenter;
using NorleDex.PC_Pages.UserCenter;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
namespace NorleDex.PageViews
{
	/// <summary>
	/// UserCenterPage.xaml 的交互逻辑
	/// </summary>
	public partial class UserCenterPage:BasePage
	{
		public UserCenterPage()
		{
			this.InitializeComponent();

			// Makes the XAML frame reachable through the static field; each new instance of the
			// page overwrites it.
			UCPadFrame = UCPadFramePage;//赋值

			PublicStatic.PadModeMainPage.SetNavControlMenuType(NavControlForPage.MenuType.BtnForUserCenter);
			PublicStatic.CurrentPageKey = "UserMain";

			this.Loaded += UserCenterPage_Loaded;
		}

		/// <summary>
		/// 当前选择的item
		/// </summary>
		public static string currentSelected = "TxtPost";

		/// <summary>
		/// 用户信息
		/// </summary>
		public Common.Models.HttpResult UserInfo { get { return _userInfo; } set { _userInfo = value; OnNotifyPropertyChanged("UserInfo"); } }
		/// <summary>
		/// Starts as an empty result and is replaced from the shared static user info on Loaded.
		/// </summary>
		private Common.Models.HttpResult _userInfo = new Common.Models.HttpResult();

		/// <summary>
		/// 中间的frame
		/// </summary>
		public static Frame UCPadFrame;

		async void UserCenterPage_Loaded(object sender, RoutedEventArgs e)
		{
			// The setter raises a change notification, so bindings pick up the user info taken
			// from shared static state.
			UserInfo = PublicStatic.NowUserInfo;

			// The counts are awaited before the tab highlight is restored.
			await GetUserInfoCount();

			// currentSelected is static, so the tab highlighted last time is restored when the
			// page is shown again.
			SetCurrentSelected(currentSelected);

			// Only navigate to the posts page the first time, and highlight its tab; a returning
			// instance keeps whatever page the frame already shows.
			if (UCPadFrame.NavigationService.Content == null)
			{
				SetCurrentSelected("TxtPost");
				UCPadFramePage.NavigationService.Navigate(new Uri("/Pad_Pages/UserCenter/PostManagerPage.xaml", UriKind.Relative));
			}
		}

		private bool isLoaded = false;

		private async Task GetUserInfoCount()
		{
			// Guards against overlapping requests while one is in flight, outside the try; the
			// running request resets the flag in finally, so a later load fetches again.
			if (isLoaded)
			{
				return;
			}
			isLoaded = true;
			try
			{
				string url = string.Format("http://api.example/usercenter/detail");
				var jsonStr = await HttpHelp.GetString(url);
				if (jsonStr.IsNotNullOrEmpty())
				{
					// Writes the raw response to the debug console before it is deserialized.
					DebugHelper.PrintMsgInConsole(jsonStr);

					JsonForUserDataCount obj = ExpandForConvert.Deserialize<JsonForUserDataCount>(jsonStr);

					// If the response or its data block is missing, the four text blocks keep
					// their previous values.
					if (obj != null && obj.data != null)
					{
						InboxCount.Text = obj.data.inbox.ToString();
						FollowCount.Text = obj.data.following.ToString();
						FansCount.Text = obj.data.fans.ToString();
						IntegralCount.Text = obj.data.feng.ToString();
						// The points count is also copied to a static on the window-mode user
						// center page, so both show the same value.
						WindowViews.UserCenter.UserCenterPageForWindow.UserFeng = IntegralCount.Text;
					}

				}
			}
			catch
			{

			}
			finally
			{
				isLoaded = false;
			}

		}

		/// <summary>
		/// 退出登录
		/// </summary>
		private async void BtnForQuit_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// The logout response is ignored. The local state is cleared once the awaited request
			// completes.
			await HttpHelp.GetString("http://user.example/userwin/logout");

			//退出应该清空内存中的值
			UserDataCacheHelper.ClearClientUsers();
			// The cached client users, the stored cookies, the login flag and the user info are
			// all cleared before the page navigates away.
			PublicStatic.NowCommonInfo.CookeiCollection = null;

			PublicStatic.NowCommonInfo.IsLogined = false;
			PublicStatic.NowUserInfo = null;//把用户信息置空

			// The back stack is cleared once AppMainPage is shown, so the user cannot navigate
			// back into signed-in pages after logout.
			AppMainPage page = new AppMainPage();
			PublicStatic.PadModeMainPage.clearBackStack = true;
			PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(page);
		}


		/// <summary>
		/// One handler serves every tab text block, and the sender's Name chooses the target. Most
		/// tabs map to a relative URI. Follow and fans build a UserFollowPage with "1" or "0" and
		/// navigate to it directly. An unknown name leaves every tab gray and navigates nowhere.
		/// </summary>
		private void UIElement_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			TextBlock tb = sender as TextBlock;
			if (tb != null)
			{
				InitTextBlockColor();
				SetCurrentSelected(tb.Name);
				Uri uri = null;
				switch (tb.Name)
				{
					case "TxtPost":
						uri = new Uri("/Pad_Pages/UserCenter/PostManagerPage.xaml", UriKind.Relative);
						break;
					case "TxtShared":
						uri = new Uri("/WindowViews/UserCenter/UserSharePageForWindow.xaml", UriKind.Relative);
						break;
					case "TxtDownload":
						uri = new Uri("/Pad_Pages/UserCenter/UserDownloadPage.xaml", UriKind.Relative);
						break;
					case "TxtCollection":
						uri = new Uri("/Pad_Pages/UserCenter/UserCollectionPage.xaml", UriKind.Relative);
						break;
					case "TxtInbox":
						uri = new Uri("/Pad_Pages/UserCenter/UserInBoxPage.xaml", UriKind.Relative);
						break;
					case "TxtFollow":
						UserFollowPage normalPage = new UserFollowPage("1");
						this.UCPadFramePage.NavigationService.Navigate(normalPage);
						break;
					case "TxtFans":
						var result = new UserFollowPage("0");
						this.UCPadFramePage.NavigationService.Navigate(result);
						break;
					case "TxtIntegral":
						uri = new Uri("/Pad_Pages/UserCenter/UserIntegralPage.xaml", UriKind.Relative);
						break;

				}

				// Navigation is skipped when the frame already shows the same URI, so clicking the
				// active tab does not reload it.
				if (uri != null && this.UCPadFramePage.NavigationService.CurrentSource != uri)
				{
					this.UCPadFramePage.NavigationService.Navigate(uri);
				}

				//清空
				CommonHelper.ClearFrameBackStack(ref UCPadFramePage);
			}
		}

		/// <summary>
		/// Resets all eight tabs to gray. SetCurrentSelected then colours one of them.
		/// </summary>
		private void InitTextBlockColor()
		{
			TxtPost.Foreground = new SolidColorBrush(Colors.Gray);
			TxtCollection.Foreground = new SolidColorBrush(Colors.Gray);
			TxtDownload.Foreground = new SolidColorBrush(Colors.Gray);
			TxtShared.Foreground = new SolidColorBrush(Colors.Gray);
			TxtInbox.Foreground = new SolidColorBrush(Colors.Gray);
			TxtFollow.Foreground = new SolidColorBrush(Colors.Gray);
			TxtFans.Foreground = new SolidColorBrush(Colors.Gray);
			TxtIntegral.Foreground = new SolidColorBrush(Colors.Gray);
		}

		/// <summary>
		/// Grays every tab, then gives the named tab the highlight colour and stores its name. An
		/// unrecognised name leaves all tabs gray and currentSelected unchanged.
		/// </summary>
		private void SetCurrentSelected(string name)
		{
			InitTextBlockColor();
			switch (name)
			{
				case "TxtPost":
					TxtPost.Foreground = new SolidColorBrush(Color.FromArgb(255, 88, 150, 22));
					currentSelected = "TxtPost";
					break;
				case "TxtShared":
					TxtShared.Foreground = new SolidColorBrush(Color.FromArgb(255, 88, 150, 22));
					currentSelected = "TxtShared";
					break;
				case "TxtDownload":
					TxtDownload.Foreground = new SolidColorBrush(Color.FromArgb(255, 88, 150, 22));
					currentSelected = "TxtDownload";
					break;
				case "TxtCollection":
					TxtCollection.Foreground = new SolidColorBrush(Color.FromArgb(255, 88, 150, 22));
					currentSelected = "TxtCollection";
					break;
				case "TxtInbox":
					TxtInbox.Foreground = new SolidColorBrush(Color.FromArgb(255, 88, 150, 22));
					currentSelected = "TxtInbox";
					break;
				case "TxtFollow":
					TxtFollow.Foreground = new SolidColorBrush(Color.FromArgb(255, 88, 150, 22));
					currentSelected = "TxtFollow";
					break;
				case "TxtFans":
					TxtFans.Foreground = new SolidColorBrush(Color.FromArgb(255, 88, 150, 22));
					currentSelected = "TxtFans";
					break;
				case "TxtIntegral":
					TxtIntegral.Foreground = new SolidColorBrush(Color.FromArgb(255, 88, 150, 22));
					currentSelected = "TxtIntegral";
					break;
			}
		}


		/// <summary>
		/// 勋章
		/// </summary>
		private void MedalBtn_Click(object sender, RoutedEventArgs e)
		{
			UserMedalWindow win = new UserMedalWindow();
			win.WindowState = System.Windows.WindowState.Maximized;
			// ShowDialog blocks this handler until the maximized medal window closes.
			win.ShowDialog();
		}

		/// <summary>
		/// 签到
		/// </summary>
		private void CheckInBtn_Click(object sender, RoutedEventArgs e)
		{
			UserCheckInWindow win = new UserCheckInWindow();
			win.WindowState = System.Windows.WindowState.Maximized;
			// Shown the same way as the medal window: maximized and modal.
			win.ShowDialog();
		}
	}
}
