/*
 * Manages a wallpaper library of image files in the folder at PublicStatic.WallPaperPath and shows
 * them through ImageList. On load it creates the folder if it is missing and adds an item for each
 * top-level .jpg, then each .png. It then appends one IsAdd item that works as the add button and
 * is kept last, and starts WallPaperHelper's automatic wallpaper changing. A click on the list
 * either imports files through an open-file dialog or toggles an item's selection. Select-all and
 * batch delete act on every item except the last, and CheckImageListStatus enables the delete
 * button only while some item is selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using NorleDex.Common;
using NorleDex.Controls;
using static NorleDex.Controls.NavControlForPage;
using NorleDex.Models;
using NorleDex.WindowViews.WanJi;

namespace NorleDex.PageViews.WanJi
{
    /// <summary>
    /// WallPaperPage.xaml 的交互逻辑
    /// </summary>
    public partial class WallPaperPage : BasePage
    {
        /// <summary>
        /// Built with a reference to imageList and handed to each loaded image item. Events from
        /// image controls are forwarded to its Execute method.
        /// </summary>
        private WallPaperCommand wallPaperCommand;
        private string WallPaperChangeMode;
        private string WallPaperChangeTime;
        private string WallPaperChangeModeNew;
        private string WallPaperChangeTimeNew;
        private WallPaperSettingControlForPage settingControl;
        /// <summary>
        /// Backing list for ImageList. The add item appended on load sits at the end, and imports
        /// insert at index 0 to keep it there.
        /// </summary>
        private ObservableCollection<WallPaperImageItem> imageList = new ObservableCollection<WallPaperImageItem>();

        private void WallPaperImageControl_WallPaperEvent(WallPaperImageControl sender, WallPaperEventArgs e)
        {
            wallPaperCommand.Execute(e);
        }
        public ObservableCollection<WallPaperImageItem> ImageList
        {
            get { return imageList; }
            // Replacing the collection raises a change notification through
            // OnNotifyPropertyChanged so bindings pick up the new list.
            set { imageList = value; OnNotifyPropertyChanged("ImageList"); }
        }

        public WallPaperPage()
        {
            InitializeComponent();
            //初始化主界面导航控制菜单
            PublicStatic.PadModeMainPage.SetNavControlMenuType(MenuType.BtnForWanji);
            PublicStatic.CurrentPageKey = "WanJiWallPaper";
            wallPaperCommand = new WallPaperCommand(ref imageList);
            this.Loaded += WallPaperPageForWindow_Loaded;
        }
        private async void WallPaperPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            #region 创建默认壁纸库文件夹
            // The folder is created first because Directory.GetFiles throws when the directory
            // does not exist, for example on first run.
            if (!Directory.Exists(PublicStatic.WallPaperPath))
            {
                Directory.CreateDirectory(PublicStatic.WallPaperPath);
            }
            #endregion
            #region 读取壁纸库文件夹的数据
            // Only the folder's top level is read, and every .jpg is added before any .png.
            String[] filePathJpg = Directory.GetFiles(PublicStatic.WallPaperPath, "*.jpg", SearchOption.TopDirectoryOnly);
            String[] filePathPng = Directory.GetFiles(PublicStatic.WallPaperPath, "*.png", SearchOption.TopDirectoryOnly);
            //加载文件夹图片
            for (int i = 0; i < filePathJpg.Length; i++)
            {
                // Each image is awaited one at a time, so the list fills in gradually while
                // loading.
                ImageList.Add(new WallPaperImageItem(false, await CommonHelper.CreateMemoryBitmapImage(new Uri(filePathJpg[i])), filePathJpg[i], wallPaperCommand));
            }
            //加载文件夹图片
            for (int i = 0; i < filePathPng.Length; i++)
            {
                ImageList.Add(new WallPaperImageItem(false, await CommonHelper.CreateMemoryBitmapImage(new Uri(filePathPng[i])), filePathPng[i], wallPaperCommand));
            }
            //最后设置添加的壁纸按钮
            ImageList.Add(new WallPaperImageItem(true,null, string.Empty, null));      
            #endregion
            //开始壁纸轮换后台线程
            WallPaperHelper.StartAutoWallPaperChanging();
        }

        private void cb_SelectAll_Checked(object sender, RoutedEventArgs e)
        {
            // The loop stops at Count - 1 so the trailing add item is never selected.
            for (int i = 0; i < ImageList.Count - 1; i++)
            {
                ImageList[i].IsSelected = true;
            }
            btn_DeleteAll.IsEnabled = true;
        }

        private void cb_SelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < ImageList.Count - 1; i++)
            {
                ImageList[i].IsSelected = false;
            }
            btn_DeleteAll.IsEnabled = false;
        }

        private void btn_DeleteAll_Click(object sender, RoutedEventArgs e)
        {
            var customDialog = new DialogWithResultWindow("批量删除确认", "删除后不可恢复，确认要删除选中项？");
            // Nothing is removed unless the confirmation dialog returns true.
            if (customDialog.ShowDialog() == true)
            {
                // Selected items are gathered first, because removing from ImageList inside the
                // index loop would shift the items still to be checked.
                ObservableCollection<WallPaperImageItem> tempList = new ObservableCollection<WallPaperImageItem>();
                //先找出所有的选中项
                for (int i = 0; i < ImageList.Count - 1; i++)
                {
                    if (ImageList[i].IsSelected)
                    {
                        tempList.Add(ImageList[i]);
                    }
                }
                //批量删除选中项
                foreach (var item in tempList)
                {
                    // The item leaves the list even if deleting its file fails, because file
                    // errors are swallowed below.
                    ImageList.Remove(item);
                    if (File.Exists(item.ImagePath))
                    {
                        //注意异常处理
                        try
                        {
                            File.Delete(item.ImagePath);
                        }
                        catch 
                        {
                        }
                    }
                }
                // Recomputes the delete button state after the removals.
                CheckImageListStatus();
                ToastHelp.ShowPadToast("批量删除成功",2);
            }

        }
        /// <summary>
        /// 检测图片列表的选中状态，改变批量删除按钮的状态
        /// </summary>
        private void CheckImageListStatus()
        {
            // Returns at the first selected item found. An empty list or no selection disables the
            // button.
            foreach (var item in this.ImageList)
            {
                if (item.IsSelected)
                {
                    btn_DeleteAll.IsEnabled = true;
                    return;
                }
            }
            btn_DeleteAll.IsEnabled = false;
        }
        private void LayoutGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //进行批量设置控件消失
            RemoveSettingControl();
        }

        private void btn_Setting_Click(object sender, RoutedEventArgs e)
        {
            // Only one settings panel can exist at a time, until RemoveSettingControl clears the
            // field.
            if (settingControl != null)
            {
                //不再产生新页面
                return;
            }
            settingControl = new WallPaperSettingControlForPage();

            settingControl.HorizontalAlignment = HorizontalAlignment.Right;
            // The panel is placed in column 1, spans two rows, is right-aligned and is 350 wide.
            settingControl.SetValue(Grid.RowSpanProperty, 2);
            settingControl.Width = 350;
            // This handler marks the click handled so it does not bubble up to LayoutGrid and
            // close the panel.
            settingControl.MouseLeftButtonUp += settingControl_MouseLeftButtonUp;
            settingControl.SetValue(Grid.ColumnProperty, 1);
            LayoutGrid.Children.Add(settingControl);
        }
        //壁纸批量设置控件
        private void settingControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //阻止父事件传递
            e.Handled = true;
        }
        /// <summary>
        /// 从主界面移除批量设置控件
        /// </summary>
        private void RemoveSettingControl()
        {
            if (settingControl != null)
            {
                LayoutGrid.Children.Remove(settingControl);
                // Clearing the field lets btn_Setting_Click open the panel again.
                settingControl = null;
            }
        }
        /// <summary>
        /// 在图片列表中新增
        /// </summary>
        private async void lv_WallPaperImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var index = lv_WallPaperImage.SelectedIndex;
            //如果双击了空白区域，直接返回
            if (index == -1)
            {
                return;
            }
            //如果点击事件的source是带有图片的Image，执行相应的添加或删除
            WallPaperImageItem curWallPaperImage = lv_WallPaperImage.SelectedItem as WallPaperImageItem;
            if (curWallPaperImage != null)
            {
                //如果是增加按钮
                if (curWallPaperImage.IsAdd)
                {
                    var dialog = new Microsoft.Win32.OpenFileDialog();
                    //设置默认文件路径
                    dialog.InitialDirectory = "%HOMEPATH%";
                    //设置文件过滤
                    dialog.Filter = "图片(*.JPG;*.PNG)|*.JPG;*.PNG";
                    //设置文件多选
                    dialog.Multiselect = true;
                    //保存对话框是否记忆上次打开的目录
                    dialog.RestoreDirectory = true;
                    var result = dialog.ShowDialog();
                    if (result == true)
                    {
                        //图片拷贝
                        try
                        {
                            for (int i = 0; i < dialog.FileNames.Length; i++)
                            {
                                DebugHelper.PrintMsgInConsole(dialog.FileNames[i]);
                                // The destination is the last backslash-separated segment of the
                                // chosen path, placed in the wallpaper folder.
                                String[] nameList = dialog.FileNames[i].Split('\\');
                                String destFile = PublicStatic.WallPaperPath + '\\' + nameList[nameList.Length - 1];
                                //批量导入提醒
                                if (File.Exists(destFile))
                                {
                                    // Overwriting copies the file but adds no new list item.
                                    // Declining skips the file.
                                    if (MessageBoxResult.Yes == MessageBox.Show("文件已存在,是否覆盖?", "覆盖确认", MessageBoxButton.YesNo))
                                    {
                                        File.Copy(dialog.FileNames[i], destFile, true);
                                    }
                                }
                                else
                                {
                                    File.Copy(dialog.FileNames[i], destFile);
                                    //新图片插入到最前，添加按钮保持在最后
                                    ImageList.Insert(0,new WallPaperImageItem(false, await CommonHelper.CreateMemoryBitmapImage(new Uri(destFile)), destFile, wallPaperCommand));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure stops the rest of the selected files; files already copied
                            // and listed remain.
                            ToastHelp.ShowDesktopToast("文件打开错误,error:" + ex.Message, 2);
                        }
                    }
                }
                else
                {
                    // Any item other than the add item has its selection toggled.
                    if (index >= 0 && index < ImageList.Count)
                    {
                        if (ImageList[index].IsSelected)
                        {
                            ImageList[index].IsSelected = false;
                        }
                        else
                        {
                            ImageList[index].IsSelected = true;
                        }
                    }
                }
            }
            // Runs after every handled click, imports included, to keep the delete button in step
            // with the selection.
            CheckImageListStatus();
        }
    }
}
