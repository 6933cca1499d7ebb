/*
 * Shows the user's check-in status in a window laid over the main window and lets the user check
 * in. When the window loads, and again on each click of the check-in button, GetCheckInInfo makes
 * the same HTTP request and turns the JSON reply into a JsonForUserCheckIn. Any message in the
 * reply is shown as a toast. For codes 1, 95 and 97 the returned data goes to UpdateDisplay, which
 * fills grid_Main with 30 day cells built by GenerateSingleGrid, and the button is then disabled.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.UserCenter;
using NorleDex.Models;
using Newtonsoft.Json;

namespace NorleDex.PC_Pages.UserCenter
{
    /// <summary>
    /// UserCheckInWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserCheckInWindow : Window
    {
        /// <summary>
        /// The window is owned by the main window and copies its size and position, so it covers
        /// the main window exactly and stays above it without its own taskbar entry.
        /// </summary>
        public UserCheckInWindow()
        {
            this.InitializeComponent();
            Owner = PublicStatic.MainWindow;
            ShowInTaskbar = false;
            this.Height = PublicStatic.MainWindow.Height;
            this.Width = PublicStatic.MainWindow.Width;
            Left = PublicStatic.MainWindow.Left;
            Top = PublicStatic.MainWindow.Top;
            // The request is started from Loaded rather than here, so the named controls exist
            // before any result is written to them.
            this.Loaded += this.UserCheckInWindow_Loaded;
        }

        private async void UserCheckInWindow_Loaded(object sender, RoutedEventArgs e)
        {
            await GetCheckInInfo();
        }

        private async Task GetCheckInInfo()
        {
            // Any exception, such as a network failure or a null result from Deserialize being
            // read, is swallowed, and the window is left as it was with no message.
            try
            {
                var resultStr = await HttpHelp.GetString($"http://winapi.example/checkin/index");
                // An empty or null response skips everything, so the button keeps its current
                // state.
                if (resultStr.IsNotNullOrEmpty())
                {
                    var result = resultStr.Deserialize<JsonForUserCheckIn>();
                    // Code is compared as a string; the 95/97 branch below does exactly the same
                    // work, and every other code only shows its message.
                    if (result.code == "1")
                    {
                        if (!string.IsNullOrEmpty(result.msg))
                        {
                            ToastHelp.ShowPadToast(result.msg, 2);
                        }
                        if (result.data != null)
                        {
                            this.UpdateDisplay(result.data);
                        }
                        this.btn_CheckIn.Content = "已经签到";
                        this.btn_CheckIn.IsEnabled = false;
                    }
                    else if (result.code == "95" || result.code == "97")
                    {
                        if (!string.IsNullOrEmpty(result.msg))
                        {
                            ToastHelp.ShowPadToast(result.msg, 2);
                        }
                        if (result.data != null)
                        {
                            this.UpdateDisplay(result.data);
                        }
                        this.btn_CheckIn.Content = "已经签到";
                        this.btn_CheckIn.IsEnabled = false;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(result.msg))
                        {
                            ToastHelp.ShowPadToast(result.msg, 2);
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Writes the day count and rank, then appends one cell per day to grid_Main; the grid's
        /// rows and columns come from the XAML, and cells pick them by index.
        /// </summary>
        private void UpdateDisplay(UserCheckInInfo info)
        {
            this.run_CheckDays.Text = info.checkdays.ToString();
            this.run_CheckSort.Text = info.sort.ToString();
            // Only the outer border's left and top lines are drawn, because each cell draws its
            // own right and bottom line; together they form a single-width grid.
            this.border_Main.BorderThickness = new Thickness(1, 1, 0, 0);
            // Cell i counts as checked when i < checkdays; with checkdays = 5, cells 0 to 4 (days
            // 1 to 5) show the checked icon.
            for (int i = 0; i < 30; i++)
            {
                this.grid_Main.Children.Add(GenerateSingleGrid(i, (i < info.checkdays)));
            }
        }

        private Border GenerateSingleGrid(int index, bool isChecked)
        {
            var re = new Border();
            re.BorderBrush = new SolidColorBrush(Color.FromRgb(125, 125, 125));
            re.BorderThickness = new Thickness(0, 0, 1, 1);
            // Ten cells per row: index 23 goes to row 2, column 3, and index 29 to row 2, column
            // 9.
            re.SetValue(Grid.RowProperty, index / 10);
            re.SetValue(Grid.ColumnProperty, index % 10);

            // The last cell (day 30) shows one larger image in place of a day number and status
            // icon.
            if (index == 29)
            {
                var img = new Image();
                img.MaxHeight = 32;
                img.MaxWidth = 32;
                img.Source = new BitmapImage(new Uri("/Assets/UserCenter/checkin30.png", UriKind.Relative));
                img.HorizontalAlignment = HorizontalAlignment.Center;
                img.VerticalAlignment = VerticalAlignment.Center;
                re.Child = img;
            }
            else
            {
                var txtBlock = new TextBlock();
                txtBlock.Text = (index + 1).ToString();
                txtBlock.FontSize = 18;
                txtBlock.Foreground = new SolidColorBrush(Color.FromRgb(88, 150, 22));
                txtBlock.HorizontalAlignment = HorizontalAlignment.Center;

                var img = new Image();
                img.MaxHeight = 16;
                img.MaxWidth = 16;
                if (isChecked)
                {
                    img.Source = new BitmapImage(new Uri("/Assets/UserCenter/checkedin.png", UriKind.Relative));
                }
                else
                {
                    // The extra top margin applies only to the unchecked icon.
                    img.Margin = new Thickness(0, 8, 0, 0);
                    img.Source = new BitmapImage(new Uri("/Assets/UserCenter/checkin.png", UriKind.Relative));
                }
                var sp = new StackPanel();
                sp.HorizontalAlignment = HorizontalAlignment.Center;
                sp.VerticalAlignment = VerticalAlignment.Center;
                sp.Children.Add(txtBlock);
                sp.Children.Add(img);
                re.Child = sp;
            }
            return re;
        }

        private void UIElement_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Repeats the same request used on load, and the reply updates the button and the grid.
        /// </summary>
        private async void btn_CheckIn_Click(object sender, RoutedEventArgs e)
        {
            await GetCheckInInfo();
        }
    }
}
