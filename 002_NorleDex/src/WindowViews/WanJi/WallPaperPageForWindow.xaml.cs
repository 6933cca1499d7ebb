/*
 * Shows the image files in the wallpaper folder as tiles and lets the user import, select,
 * bulk-delete or apply them; it also edits the auto-change mode and interval settings. On load,
 * every top-level .jpg and .png in PublicStatic.WallPaperPath is decoded into a
 * WallPaperImageItem, and one add tile (IsAdd true) is appended after them. Imports are inserted
 * at index 0, so the add tile stays last. Per-tile delete and set-wallpaper requests go through
 * WallPaperCommand, which works on the same collection. Mode and interval are kept as a saved pair
 * and a pending pair; the save button is enabled only while the two differ, and saving writes both
 * and restarts automatic changing.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using NorleDex.Common;
using NorleDex.Controls;
using NorleDex.Expand;
using NorleDex.Models;

namespace NorleDex.WindowViews.WanJi
{
    /// <summary>
    /// WallPaperPageForWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WallPaperPageForWindow : BasePage
    {
        /// <summary>
        /// Built in the constructor on imageList and handed to every file tile, so their delete and
        /// set-wallpaper requests reach one handler.
        /// </summary>
        WallPaperCommand wallPaperCommand;
        /// <summary>
        /// Bound list of tiles. After loading, its last entry is the add tile, which is why the
        /// select-all and bulk-delete loops stop at Count - 1.
        /// </summary>
        public ObservableCollection<WallPaperImageItem> ImageList
        {
            get
            {
                return imageList;
            }
            set
            {
                imageList = value;
                // Notifies the binding of a replaced collection. WallPaperCommand keeps its
                // reference to the instance it was given and does not follow a replacement.
                this.OnNotifyPropertyChanged("ImageList");
            }
        }

        private ObservableCollection<WallPaperImageItem> imageList = new ObservableCollection<WallPaperImageItem>();

        /// <summary>
        /// Passes the tile's event arguments to the shared command, which acts on the delete and
        /// set-wallpaper event types.
        /// </summary>
        private void WallPaperImageControl_WallPaperEvent(WallPaperImageControl sender, WallPaperEventArgs e)
        {
            wallPaperCommand.Execute(e);
        }

        public WallPaperPageForWindow()
        {
            InitializeComponent();
            PublicStatic.CurrentPageKey = "WanJiWallPaper";
            // Passing the field gives the command and ImageList the same collection instance. This
            // must run before Loaded builds tiles that carry the command.
            wallPaperCommand = new WallPaperCommand(ref imageList);
            this.Loaded += WallPaperPageForWindow_Loaded;
        }

        /// <summary>
        /// The saved values and their pending ...New copies chosen in the UI. Comparing each pair
        /// decides whether btn_SaveSetting is enabled.
        /// </summary>
        string WallPaperChangeMode;         //壁纸间隔更换的方式
        string WallPaperChangeTime;         //壁纸自动更换的间隔
        string WallPaperChangeModeNew;
        string WallPaperChangeTimeNew;
        /// <summary>
        /// Reads both settings, fills in defaults when they are empty, copies them into the pending
        /// fields and checks the matching controls. Example: an empty ChangedWallPaperMode becomes
        /// 3 and checks rb_Close, and a stored interval of 30 selects combo index 1. A value
        /// outside the listed cases leaves that control unchanged.
        /// </summary>
        private void LoadWallPaperData()
        {
            WallPaperChangeMode = ExpandForSetting.GetValue("ChangedWallPaperMode");
            if (string.IsNullOrEmpty(WallPaperChangeMode))
            {
                WallPaperChangeMode = "3";
            }
            // The pending copy is set before the radio is checked, so the Checked handler finds
            // equal pairs and leaves the save button disabled.
            WallPaperChangeModeNew = WallPaperChangeMode;
            switch (WallPaperChangeMode)
            {
                case "1":
                    rb_Random.IsChecked = true;
                    break;
                case "2":
                    rb_Order.IsChecked = true;
                    break;
                case "3":
                    rb_Close.IsChecked = true;
                    break;
            }

            WallPaperChangeTime = ExpandForSetting.GetValue("IntervalToChangeWallPaper");
            if (string.IsNullOrEmpty(WallPaperChangeTime))
            {
                WallPaperChangeTime = "10";
            }
            WallPaperChangeTimeNew = WallPaperChangeTime;
            switch (WallPaperChangeTime)
            {
                case "10":
                    combo_ChangeTime.SelectedIndex = 0;
                    break;
                case "30":
                    combo_ChangeTime.SelectedIndex = 1;
                    break;
                case "60":
                    combo_ChangeTime.SelectedIndex = 2;
                    break;
                case "120":
                    combo_ChangeTime.SelectedIndex = 3;
                    break;
            }
        }
        /// <summary>
        /// Creates the folder if it is missing, then decodes the images one at a time, awaiting
        /// each. Tiles therefore appear as all jpg files, then all png files, then the add tile.
        /// Settings are loaded afterwards and automatic changing is started.
        /// </summary>
        private async void WallPaperPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (!System.IO.Directory.Exists(PublicStatic.WallPaperPath))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(PublicStatic.WallPaperPath);
                }
                catch (Exception ex)
                {
                    // A failure to create the folder is only written to the console and is not
                    // rethrown.
                    DebugHelper.PrintMsgInConsole(ex.Message);
                }
            }
            string[] filePathJpg = System.IO.Directory.GetFiles(PublicStatic.WallPaperPath, "*.jpg", System.IO.SearchOption.TopDirectoryOnly);
            string[] filePathPng = System.IO.Directory.GetFiles(PublicStatic.WallPaperPath, "*.png", System.IO.SearchOption.TopDirectoryOnly);
            for (int i = 0; i < filePathJpg.Length; i++)
            {
                BitmapImage bitmapImage = await CommonHelper.CreateMemoryBitmapImage(new Uri(filePathJpg[i], UriKind.Absolute));
                BitmapSource wallpaperPicture = bitmapImage;
                WallPaperImageItem wallPaperImageItem = new WallPaperImageItem(false, wallpaperPicture, filePathJpg[i], this.wallPaperCommand);
                ImageList.Add(wallPaperImageItem);
            }
            for (int i = 0; i < filePathPng.Length; i++)
            {
                BitmapImage bitmapImage = await CommonHelper.CreateMemoryBitmapImage(new Uri(filePathPng[i], UriKind.Absolute));
                BitmapSource wallpaperPicture = bitmapImage;
                WallPaperImageItem wallPaperImageItem = new WallPaperImageItem(false, wallpaperPicture, filePathPng[i], this.wallPaperCommand);
                ImageList.Add(wallPaperImageItem);
            }
            // The add tile has no image, an empty path and no command. It has to stay last for the
            // Count - 1 loops.
            ImageList.Add(new WallPaperImageItem(true, null, string.Empty, null));
            LoadWallPaperData();
            WallPaperHelper.StartAutoWallPaperChanging();
        }
        /// <summary>
        /// Treats a selection as a click on a tile. The add tile opens a multi-select picker and
        /// imports the chosen files, and any other tile toggles its IsSelected flag. The selection
        /// is then cleared so the same tile can be clicked again, and the bulk-delete button state
        /// is refreshed.
        /// </summary>
        private async void lv_WallPaperImage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            WallPaperImageItem item = lv_WallPaperImage.SelectedItem as WallPaperImageItem;
            int index = lv_WallPaperImage.SelectedIndex;
            if (item != null)
            {
                if (item.IsAdd)
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonPictures);
                    openFileDialog.Filter = "图片(*.JPG;*.PNG)|*.JPG;*.PNG";
                    openFileDialog.Multiselect = true;
                    openFileDialog.RestoreDirectory = true;
                    if ((bool)openFileDialog.ShowDialog())
                    {
                        // The busy overlay stays visible during the copies and is hidden in
                        // finally, even when a copy throws.
                        BusyForGet.Visibility = Visibility.Visible;
                        try
                        {
                            for (int i = 0; i < openFileDialog.FileNames.Length; i++)
                            {
                                DebugHelper.PrintMsgInConsole(openFileDialog.FileNames[i]);
                                // Keeps only the part after the last backslash. For example,
                                // C:\Pics\a.jpg is copied to WallPaperPath\a.jpg.
                                string[] strarray = openFileDialog.FileNames[i].Split('\\');
                                string destFile = PublicStatic.WallPaperPath + "\\" + strarray[strarray.Length - 1];
                                if (System.IO.File.Exists(destFile))
                                {
                                    // When the name already exists, the user is asked for each
                                    // such file. On Yes the file is overwritten, but no tile is
                                    // added or reloaded.
                                    if (System.Windows.MessageBoxResult.Yes == System.Windows.MessageBox.Show("文件已存在,是否覆盖?", "覆盖确认", System.Windows.MessageBoxButton.YesNo))
                                    {
                                        System.IO.File.Copy(openFileDialog.FileNames[i], destFile, true);
                                    }
                                }
                                else
                                {
                                    System.IO.File.Copy(openFileDialog.FileNames[i], destFile, false);
                                    // A newly copied file is decoded and inserted at index 0,
                                    // which keeps the add tile at the end.
                                    BitmapImage bitmapImage = await CommonHelper.CreateMemoryBitmapImage(new Uri(destFile, UriKind.Absolute));
                                    BitmapSource wallpaperPicture = bitmapImage;
                                    WallPaperImageItem wallPaperImageItem = new WallPaperImageItem(false, wallpaperPicture, destFile, this.wallPaperCommand);
                                    ImageList.Insert(0, wallPaperImageItem);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception leaves the loop, so files after the failing one are
                            // not copied. The message is shown as a desktop toast.
                            ToastHelp.ShowDesktopToast("文件打开错误,error:" + ex.Message, 2);
                        }
                        finally
                        {
                            BusyForGet.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                else
                {
                    // Checks the captured index against the list before toggling that item's
                    // selection flag.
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
            // Setting -1 raises SelectionChanged again with a null item. That second call only
            // reruns CheckImageListStatus.
            lv_WallPaperImage.SelectedIndex = -1;
            CheckImageListStatus();
        }
        /// <summary>
        /// Maps combo index 0 to 3 to 10, 30, 60 and 120 as the pending interval, then enables
        /// saving only if mode or interval differs from the saved pair. Example: saved 10 with
        /// index 1 gives 30, which enables the button.
        /// </summary>
        private void combo_ChangeTime_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (combo_ChangeTime.SelectedIndex)
            {
                case 0:
                    WallPaperChangeTimeNew = "10";
                    break;
                case 1:
                    WallPaperChangeTimeNew = "30";
                    break;
                case 2:
                    WallPaperChangeTimeNew = "60";
                    break;
                case 3:
                    WallPaperChangeTimeNew = "120";
                    break;
            }
            // Before LoadWallPaperData has run, the saved values are null, so the button state is
            // left as it is.
            if (!string.IsNullOrEmpty(WallPaperChangeTime) && !string.IsNullOrEmpty(WallPaperChangeMode))
            {
                if (WallPaperChangeMode != WallPaperChangeModeNew || WallPaperChangeTime != WallPaperChangeTimeNew)
                {
                    btn_SaveSetting.IsEnabled = true;
                }
                else
                {
                    btn_SaveSetting.IsEnabled = false;
                }
            }
        }
        /// <summary>
        /// Maps the checked radio by its Name: rb_Random to 1, rb_Order to 2 and rb_Close to 3. It
        /// then applies the same enable rule as the interval combo.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            switch ((sender as RadioButton).Name)
            {
                case "rb_Random":
                    WallPaperChangeModeNew = "1";
                    break;
                case "rb_Order":
                    WallPaperChangeModeNew = "2";
                    break;
                case "rb_Close":
                    WallPaperChangeModeNew = "3";
                    break;
            }
            if (!string.IsNullOrEmpty(WallPaperChangeTime) && !string.IsNullOrEmpty(WallPaperChangeMode))
            {
                if (WallPaperChangeMode != WallPaperChangeModeNew || WallPaperChangeTime != WallPaperChangeTimeNew)
                {
                    btn_SaveSetting.IsEnabled = true;
                }
                else
                {
                    btn_SaveSetting.IsEnabled = false;
                }
            }
        }
        /// <summary>
        /// Makes the pending values the saved ones and persists both keys. It then disables the
        /// button, shows a toast and restarts automatic changing.
        /// </summary>
        private void btn_SaveSetting_Click(object sender, RoutedEventArgs e)
        {
            WallPaperChangeTime = WallPaperChangeTimeNew;
            WallPaperChangeMode = WallPaperChangeModeNew;
            try
            {
                ExpandForSetting.SetValue("IntervalToChangeWallPaper", WallPaperChangeTimeNew);
                ExpandForSetting.SetValue("ChangedWallPaperMode", WallPaperChangeModeNew);
            }
            catch
            {

            }
            btn_SaveSetting.IsEnabled = false;
            ToastHelp.ShowPadToast("保存成功", 2);
            WallPaperHelper.StartAutoWallPaperChanging();
        }
        /// <summary>
        /// Selects every tile except the trailing add tile and enables bulk delete.
        /// </summary>
        private void cb_SelectAll_Checked(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < ImageList.Count - 1; i++)
            {
                ImageList[i].IsSelected = true;
            }
            btn_DeleteAll.IsEnabled = true;
        }

        /// <summary>
        /// Clears the selection of every tile except the add tile and disables bulk delete.
        /// </summary>
        private void cb_SelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < ImageList.Count - 1; i++)
            {
                ImageList[i].IsSelected = false;
            }
            btn_DeleteAll.IsEnabled = false;
        }
        /// <summary>
        /// Enables bulk delete as soon as one selected tile is found. With no selected tile, or an
        /// empty list, it disables the button.
        /// </summary>
        private void CheckImageListStatus()
        {
            foreach (WallPaperImageItem image in ImageList)
            {
                if (image.IsSelected)
                {
                    btn_DeleteAll.IsEnabled = true;
                    return;
                }
            }
            btn_DeleteAll.IsEnabled = false;
        }
        /// <summary>
        /// After confirmation, collects the selected file tiles first and removes them in a second
        /// pass, so removal never shifts the indices being scanned. Each removed tile's file is
        /// deleted if it exists, and delete errors are ignored.
        /// </summary>
        private void btn_DeleteAll_Click(object sender, RoutedEventArgs e)
        {
            DialogWithResultWindow confirmWindow = new DialogWithResultWindow("批量删除确认", "删除后不可恢复，确认要删除选中项？");
            if (confirmWindow.ShowDialog().Value)
            {
                ObservableCollection<WallPaperImageItem> removeItems = new ObservableCollection<WallPaperImageItem>();
                for (int i = 0; i < ImageList.Count - 1; i++)
                {
                    if (ImageList[i].IsSelected)
                    {
                        removeItems.Add(ImageList[i]);
                    }
                }
                foreach (WallPaperImageItem tempItem in removeItems)
                {
                    // The tile is removed before its file is deleted, so it stays removed even if
                    // the delete fails.
                    ImageList.Remove(tempItem);
                    if (System.IO.File.Exists(tempItem.ImagePath))
                    {
                        try
                        {
                            System.IO.File.Delete(tempItem.ImagePath);
                        }
                        catch
                        { }
                    }
                }
                CheckImageListStatus();
                ToastHelp.ShowPadToast("批量删除成功", 2);
            }
        }
        /// <summary>
        /// Runs the same import-or-toggle logic on mouse up. It returns at once when nothing is
        /// selected, as is the case after SelectionChanged has reset the index to -1.
        /// </summary>
        private async void lv_WallPaperImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            int index = lv_WallPaperImage.SelectedIndex;
            if (index == -1)
            {
                return;
            }
            WallPaperImageItem item = lv_WallPaperImage.SelectedItem as WallPaperImageItem;
            if (item != null)
            {
                if (item.IsAdd)
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonPictures);
                    openFileDialog.Filter = "图片(*.JPG;*.PNG)|*.JPG;*.PNG";
                    openFileDialog.Multiselect = true;
                    openFileDialog.RestoreDirectory = true;
                    if ((bool)openFileDialog.ShowDialog())
                    {
                        BusyForGet.Visibility = Visibility.Visible;
                        try
                        {
                            for (int i = 0; i < openFileDialog.FileNames.Length; i++)
                            {
                                DebugHelper.PrintMsgInConsole(openFileDialog.FileNames[i]);
                                string[] strarray = openFileDialog.FileNames[i].Split('\\');
                                string destFile = PublicStatic.WallPaperPath + "\\" + strarray[strarray.Length - 1];
                                if (System.IO.File.Exists(destFile))
                                {
                                    if (System.Windows.MessageBoxResult.Yes == System.Windows.MessageBox.Show("文件已存在,是否覆盖?", "覆盖确认", System.Windows.MessageBoxButton.YesNo))
                                    {
                                        System.IO.File.Copy(openFileDialog.FileNames[i], destFile, true);
                                    }
                                }
                                else
                                {
                                    System.IO.File.Copy(openFileDialog.FileNames[i], destFile, false);
                                    BitmapImage bitmapImage = await CommonHelper.CreateMemoryBitmapImage(new Uri(destFile, UriKind.Absolute));
                                    BitmapSource wallpaperPicture = bitmapImage;
                                    WallPaperImageItem wallPaperImageItem = new WallPaperImageItem(false, wallpaperPicture, destFile, this.wallPaperCommand);
                                    ImageList.Insert(0, wallPaperImageItem);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ToastHelp.ShowDesktopToast("文件打开错误,error:" + ex.Message, 2);
                        }
                        finally
                        {
                            BusyForGet.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                else
                {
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
            // Unlike the selection handler, this path does not clear the selection; it only
            // refreshes the bulk-delete button.
            CheckImageListStatus();
        }
    }

    /// <summary>
    /// Acts on requests from individual tiles against the shared collection. Delete asks for
    /// confirmation, removes the tile and deletes its file. Set-wallpaper calls
    /// WallPaperHelper.SetWallPaper on a task, off the UI thread. CanExecute always returns true,
    /// and CanExecuteChanged is never raised.
    /// </summary>
    public class WallPaperCommand : ICommand
    {
        private ObservableCollection<WallPaperImageItem> imageList = new ObservableCollection<WallPaperImageItem>();
        /// <summary>
        /// Stores the caller's collection instance, so removals made here update the page's bound
        /// list.
        /// </summary>
        public WallPaperCommand(ref ObservableCollection<WallPaperImageItem> imageList)
        {
            this.imageList = imageList;
        }
        public bool CanExecute(object parameter)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // A parameter that is not WallPaperEventArgs, or whose item is not a
            // WallPaperImageItem, is ignored.
            WallPaperEventArgs eventArgs = parameter as WallPaperEventArgs;
            if (eventArgs != null)
            {
                WallPaperImageItem item = eventArgs.WallPaperItem as WallPaperImageItem;
                if (item != null)
                {
                    switch (eventArgs.EventType)
                    {
                        case WallPaperEventType.ImageDelete:
                            if (System.Windows.MessageBoxResult.Yes == System.Windows.MessageBox.Show("删除后不可恢复，确认删除？", "删除确认", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning))
                            {
                                // The tile is removed first; a failed file delete is swallowed and
                                // the tile stays removed.
                                imageList.Remove(item);
                                if (System.IO.File.Exists(item.ImagePath))
                                {
                                    try
                                    {
                                        System.IO.File.Delete(item.ImagePath);
                                    }
                                    catch
                                    { }
                                }
                            }
                            break;
                        case WallPaperEventType.SetWallPaper:
                            // The task is started and not awaited, so Execute returns before the
                            // wallpaper has been applied.
                            Task.Factory.StartNew(() =>
                            {
                                WallPaperHelper.SetWallPaper(item.ImagePath);
                            });
                            break;
                    }
                }
            }
        }
    }
}
