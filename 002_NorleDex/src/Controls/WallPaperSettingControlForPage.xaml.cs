/*
 * Loads and saves the automatic wallpaper change mode and interval through ExpandForSetting. After
 * saving it restarts the changer through WallPaperHelper, so new settings take effect at once.
 */
using System.Windows;
using System.Windows.Controls;
using NorleDex.Common;
using NorleDex.Expand;

namespace NorleDex.Controls
{
    /// <summary>
    /// 平板模式壁纸自动更换设置：方式 "1" 随机、"2" 顺序、"3" 关闭，间隔为分钟
    /// </summary>
    public partial class WallPaperSettingControlForPage : UserControl
    {
        public WallPaperSettingControlForPage()
        {
            InitializeComponent();
            switch (ExpandForSetting.GetValue("ChangedWallPaperMode"))
            {
                case "1":
                    rb_Random.IsChecked = true;
                    break;
                case "2":
                    rb_Order.IsChecked = true;
                    break;
                // Any other stored value, including none, shows the closed option.
                default:
                    rb_Close.IsChecked = true;
                    break;
            }
            string interval = ExpandForSetting.GetValue("IntervalToChangeWallPaper");
            // Falls back to the first interval when no item's Tag matches the stored value; each
            // item's Tag holds the string that gets stored.
            combo_ChangeTime.SelectedIndex = 0;
            foreach (ComboBoxItem item in combo_ChangeTime.Items)
            {
                if ((string)item.Tag == interval)
                {
                    combo_ChangeTime.SelectedItem = item;
                }
            }
        }

        private void btn_SaveSetting_Click(object sender, RoutedEventArgs e)
        {
            // Example: with Order checked the mode is "2"; with neither Random nor Order checked
            // it is "3".
            string mode = rb_Random.IsChecked == true ? "1" : rb_Order.IsChecked == true ? "2" : "3";
            try
            {
                ExpandForSetting.SetValue("IntervalToChangeWallPaper", (string)((ComboBoxItem)combo_ChangeTime.SelectedItem).Tag);
                ExpandForSetting.SetValue("ChangedWallPaperMode", mode);
            }
            catch
            {
            }
            // Exceptions from either write are swallowed, so the toast and the restart below run
            // even when saving failed.
            ToastHelp.ShowPadToast("保存成功", 2);
            WallPaperHelper.StartAutoWallPaperChanging();
        }
    }
}
