/*
 * Displays one wallpaper thumbnail tile whose look is driven by three dependency properties: the
 * image, an add-placeholder mode and a selected mark. Each property's change callback updates the
 * named XAML elements, and the CLR property setters repeat the same updates directly and store
 * into the dependency property. Clicking the delete image or the set-wallpaper button
 * raises WallPaperEvent with the matching event type and the tile's Tag, so listeners tell tiles
 * apart by their Tag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using NorleDex.Common;

namespace NorleDex.Controls
{
    /// <summary>
    /// WallPaperImageControl.xaml 的交互逻辑
    /// </summary>
    public partial class WallPaperImageControl : UserControl
    {
        public delegate void WallPaperEventHandler(WallPaperImageControl sender, WallPaperEventArgs e);

        public event WallPaperEventHandler WallPaperEvent;

        /// <summary>
        /// Static, so one field is shared by every tile: it holds the last non-null image set on
        /// any instance; the WallPaperImage getter returns the tile's own image instead.
        /// </summary>
        public static BitmapSource file;

        /// <summary>
        /// Registered under the name WallPaperImage; the null default means a new tile shows no
        /// picture until a source is assigned.
        /// </summary>
        public static readonly DependencyProperty ImageFileProperty =
            DependencyProperty.Register("WallPaperImage", typeof(BitmapSource), typeof(WallPaperImageControl), new PropertyMetadata(null, OnImageChanged));

        public static readonly DependencyProperty IsAddProperty =
            DependencyProperty.Register("IsAdd", typeof(bool), typeof(WallPaperImageControl), new PropertyMetadata(false, OnIsAddChanged));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(WallPaperImageControl), new PropertyMetadata(false, OnIsSelectedChanged));

        public BitmapSource WallPaperImage
        {
            get
            {
                return (BitmapSource)GetValue(ImageFileProperty);
            }
            set
            {
                // A null value is ignored, leaving the shared field, the tile's image and the
                // displayed picture unchanged.
                if (value != null)
                {
                    SetValue(ImageFileProperty, value);
                    file = value;
                    SetImageFeedResult(value);
                }
            }
        }
        private static void OnImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d != null && d is WallPaperImageControl)
            {
                BitmapSource imageSrouce = null;
                // A null new value clears the displayed picture but leaves the shared field as it
                // was.
                BitmapSource per_File = e.NewValue as BitmapSource;
                if (per_File != null)
                {
                    file = per_File;
                    imageSrouce = per_File;
                }
                (d as WallPaperImageControl).img_WallPaperImage.Source = imageSrouce;
            }
        }


        public bool IsAdd
        {
            get
            {

                // Reads the dependency property value, which the setter below writes as well.
                return (bool)GetValue(IsAddProperty);
            }
            set
            {
                SetValue(IsAddProperty, value);
                // Add mode hides the picture and shows the add border, and disables, rather than
                // hides, the delete and set controls and the selected mark so they ignore input.
                if (value)
                {
                    SelectedBorder.IsEnabled = false;
                    img_WallPaperImage.Visibility = Visibility.Hidden;
                    AddImageBorder.Visibility = Visibility.Visible;
                    img_IsSelected.IsEnabled = false;
                }
                else
                {
                    SelectedBorder.IsEnabled = true;
                    img_WallPaperImage.Visibility = Visibility.Visible;
                    AddImageBorder.Visibility = Visibility.Hidden;
                    img_IsSelected.IsEnabled = true;
                }
            }
        }
        /// <summary>
        /// Runs only when the value actually changes, so a tile that leaves IsAdd at its false
        /// default keeps the XAML layout untouched.
        /// </summary>
        private static void OnIsAddChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d != null && d is WallPaperImageControl)
            {
                bool isAdd = (bool)e.NewValue;
                if (isAdd == true)
                {
                    (d as WallPaperImageControl).SelectedBorder.IsEnabled = false;
                    (d as WallPaperImageControl).img_WallPaperImage.Visibility = Visibility.Hidden;
                    (d as WallPaperImageControl).AddImageBorder.Visibility = Visibility.Visible;
                    (d as WallPaperImageControl).img_IsSelected.IsEnabled = false;
                }
                else
                {
                    (d as WallPaperImageControl).SelectedBorder.IsEnabled = true;
                    (d as WallPaperImageControl).img_WallPaperImage.Visibility = Visibility.Visible;
                    (d as WallPaperImageControl).AddImageBorder.Visibility = Visibility.Hidden;
                    (d as WallPaperImageControl).img_IsSelected.IsEnabled = true;
                }
            }
        }


        public bool IsSelected
        {
            get
            {

                return (bool)GetValue(IsSelectedProperty);
            }
            set
            {
                SetValue(IsSelectedProperty, value);
                if (value)
                {
                    img_IsSelected.Visibility = Visibility.Visible;
                }
                else
                {
                    img_IsSelected.Visibility = Visibility.Hidden;
                }
            }
        }
        /// <summary>
        /// Mirrors the IsSelected setter for values set through the dependency property, such as by
        /// binding.
        /// </summary>
        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d != null && d is WallPaperImageControl)
            {
                bool isSelected = (bool)e.NewValue;
                if (isSelected == true)
                {
                    (d as WallPaperImageControl).img_IsSelected.Visibility = Visibility.Visible;
                }
                else
                {
                    (d as WallPaperImageControl).img_IsSelected.Visibility = Visibility.Hidden;
                }
            }
        }


        public WallPaperImageControl()
        {
            InitializeComponent();
        }


        /// <summary>
        /// 生成结果显示
        /// </summary>
        /// <param name="imageFile"></param>
        private void SetImageFeedResult(BitmapSource imageFile)
        {
            img_WallPaperImage.Source = imageFile;
        }

        private void BtnForImageDelete_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DebugHelper.PrintMsgInConsole("删除点击");
            // Listeners get the tile's Tag rather than the image, so they can tell which tile was
            // clicked.
            WallPaperEvent?.Invoke(this, new WallPaperEventArgs(WallPaperEventType.ImageDelete, this.Tag));
            // Marking the event handled keeps it from bubbling to this control's ancestors.
            e.Handled = true;
        }

        private void btn_SetWallPaper_Click(object sender, RoutedEventArgs e)
        {
            DebugHelper.PrintMsgInConsole("设置壁纸点击");
            // Same pattern as delete, with the SetWallPaper type; handling the Click stops it from
            // reaching ancestor handlers.
            WallPaperEvent?.Invoke(this, new WallPaperEventArgs(WallPaperEventType.SetWallPaper, this.Tag));
            e.Handled = true;
        }
    }
}
