/*
 * Bottom navigation bar whose four buttons share one click handler. Each button's Name must equal
 * a MenuType member name: the handler parses the name into the enum, and SetMenuType compares
 * names to decide which button is highlighted.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NorleDex.Controls
{
    /// <summary>
    /// 平板模式底部导航栏
    /// </summary>
    public partial class NavControlForPage : UserControl
    {
        public enum MenuType
        {
            BtnForRecommend,
            BtnForWanji,
            BtnForCommunity,
            BtnForUserCenter
        }

        public class NavEventArgs : EventArgs
        {
            public NavEventArgs(MenuType menuType)
            {
                MenuType = menuType;
            }

            public MenuType MenuType { get; private set; }
        }

        public event EventHandler<NavEventArgs> NavigationClick;

        public NavControlForPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 标记当前栏目
        /// </summary>
        public void SetMenuType(MenuType menuType)
        {
            foreach (Button button in new[] { BtnForRecommend, BtnForWanji, BtnForCommunity, BtnForUserCenter })
            {
                // Example: SetMenuType(BtnForWanji) sets that button's opacity to 1 and the other
                // three buttons' opacity to 0.5.
                button.Opacity = button.Name == menuType.ToString() ? 1 : 0.5;
            }
        }

        private void BtnForMenu_Click(object sender, RoutedEventArgs e)
        {
            // Enum.Parse throws ArgumentException for a button whose name matches no member.
            var menuType = (MenuType)Enum.Parse(typeof(MenuType), (sender as Button).Name);
            SetMenuType(menuType);
            if (NavigationClick != null)
            {
                NavigationClick(this, new NavEventArgs(menuType));
            }
        }
    }
}
