/*
 * Lists startup entries, grouped as user or machine and as enabled or disabled, and lets each one
 * be switched with a toggle. The constructor starts the SpeedUpPowerServiceForm process with
 * elevation if none is running. It then stores a callback in MainWindow.SPeedUpShowData that
 * parses a delimited string into listData and publishes it as PublicStatic.lists. The toggle
 * handlers find the toggled row in PublicStatic.lists. User entries are changed directly in the
 * current user's Run registry key through SetSelfStarting, and machine entries are sent as a text
 * message through TcpSocketHelper. GetIcon supplies each row's icon from the program file.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using NorleDex.Common;
using NorleDex.Models;


namespace NorleDex.Pad_Pages.WanJi
{
    public partial class SystemSpeedUpPage 
    {
        #region 测试加速模块

        public static string selectPath = string.Empty;

        /// <summary>
        /// Reduces a command line to its program path and returns that file's associated icon as a
        /// WPF image. Quotes are removed and the text is cut just after the last ".exe", so
        /// "C:\A\b.exe" /min becomes C:\A\b.exe. Any exception, such as one raised for a file that
        /// doesn't exist, makes it return null, and the row then has no icon.
        /// </summary>
        public static System.Windows.Media.ImageSource GetIcon(string fileName)
        {

           
            try
            {
                if (fileName.Contains("\""))
                {
                    fileName = fileName.Replace("\"", "");
                }
                int idx = fileName.LastIndexOf(".exe");
                // Adding 4 keeps the ".exe" itself. When the text holds two ".exe", this keeps
                // everything up to the second one.
                fileName = fileName.ToString().Substring(0, idx + 4);
                System.Drawing.Icon icon =System.Drawing.Icon.ExtractAssociatedIcon(fileName);
                ImageSource _iconSource = Imaging.CreateBitmapSourceFromHIcon(icon.Handle,
                              new Int32Rect(0, 0, icon.Width, icon.Height),
                              BitmapSizeOptions.FromEmptyOptions());

                return _iconSource;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The one collection reused by every parse. It is cleared and refilled, and the same
        /// instance is stored in PublicStatic.lists, which the toggle handlers search.
        /// </summary>
        public ObservableCollection<Models.Speed> listData = new ObservableCollection<Models.Speed>();
        public SystemSpeedUpPage()
        {
            InitializeComponent();
            if (NorleDex.Models.PublicStatic.PadModeMainPage != null)
            {
                NorleDex.Models.PublicStatic.PadModeMainPage.SetNavControlMenuType(Controls.NavControlForPage.MenuType.BtnForWanji);
            }
            NorleDex.Models.PublicStatic.CurrentPageKey = "WanJiSystemSpeedup";
            Loaded += SystemSpeedUpPage_Loaded;
            // The height is read once here, as the main window's height less 300, so a later
            // window resize does not change it.
            listSpeed.Height = NorleDex.Models.PublicStatic.MainWindow.Height - 300;



            string strPath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            // Cuts the file name off the executable's full path, so C:\App\NorleDex.exe gives
            // C:\App; the helper process is looked for in that same folder.
            strPath = strPath.Substring(0, strPath.LastIndexOf("\\"));
            System.Diagnostics.Process MyProc = new System.Diagnostics.Process();
            MyProc.StartInfo.FileName = strPath + "\\SpeedUpPowerServiceForm";
            // The folder is passed in quotes so that a path with spaces stays a single argument.
            MyProc.StartInfo.Arguments = "\"" + strPath + "\" ";
            MyProc.StartInfo.CreateNoWindow = true;
            // The "runas" verb asks Windows for elevation, and it only takes effect with
            // UseShellExecute set to true.
            MyProc.StartInfo.UseShellExecute = true;
            MyProc.StartInfo.Verb = "runas";
            // The helper is started only when no process of that name is running, so reopening the
            // page doesn't launch a second copy.
            if (System.Diagnostics.Process.GetProcessesByName("SpeedUpPowerServiceForm").FirstOrDefault() == null)
            {
                try
                {
                    MyProc.Start();
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    //用户拒绝提升权限时，页面照常打开，只是本机启动项无法更改
                }
            }

            #region 赋值数据

            // Each call of this callback rebuilds the list from scratch. The string holds up to
            // four ';'-separated sections: enabled user entries, enabled machine entries, then
            // optionally disabled user and disabled machine entries. Each section is a comma list
            // of "title+path" items. Sections 0 and 1 are read without a length check, so the
            // string must contain at least one ';'.
            MainWindow.SPeedUpShowData = (data) => {

                // Unbinding first keeps the control from reacting to each Clear and Add; it is
                // bound again once all sections are parsed.
                listSpeed.ItemsSource = null;

                listData.Clear();
                string[] strAll = data.Split(';');
                string[] strList = strAll[0].Split(',');
                int ends = 0;
                int lastends = 0;
                for (int i = 0; i < strList.Length; i++)
                {

                    
                    // Blank items, such as the empty piece after a trailing comma, and items
                    // without ".exe" are dropped. A kept item must contain '+', because the title
                    // is everything before the first '+'.
                    if (!string.IsNullOrEmpty(strList[i])&& !string.IsNullOrWhiteSpace(strList[i]) && strList[i].ToString().Contains(".exe"))
                    {
                        ends = strList[i].ToString().IndexOf(".exe");
                        lastends = strList[i].ToString().LastIndexOf(".exe");

                        // When ".exe" occurs more than once, for example a launcher that takes
                        // another exe as an argument, savepath is cut at the end of the first
                        // ".exe". Quotes are not trimmed.
                        if (ends!= lastends)
                        {
                            // With "Foo+C:\L.exe C:\T.exe", '+' is at index 3 and the first ".exe"
                            // at 8, so savepath takes 8 + 3 - 3 = 8 characters from index 4,
                            // giving "C:\L.exe". The icon, though, is built from the whole
                            // remainder, and GetIcon cuts at the last ".exe", so the row shows
                            // T.exe's icon.
                            listData.Add(new Models.Speed
                            {
                                title = strList[i].Substring(0, strList[i].IndexOf("+")),
                                savepath = strList[i].Substring(strList[i].IndexOf("+") + 1, ends + 3 - strList[i].IndexOf("+")),
                                icon = GetIcon(strList[i].Substring(strList[i].IndexOf("+")+1)),
                                type = "User",
                                state = true

                            });
                        }
                        else
                        {
                            // With a single ".exe", savepath keeps everything after the first '+',
                            // arguments included, so "Foo+C:\F.exe /min" stores "C:\F.exe /min".
                            listData.Add(new Models.Speed
                            {
                                title = strList[i].Substring(0, strList[i].IndexOf("+")),
                                savepath = strList[i].Substring(strList[i].IndexOf("+")+1),
                                icon = GetIcon(strList[i].Substring(strList[i].IndexOf("+")+1)),
                                type = "User",
                                state = true
                            });
                        }
                       

                    }
                  
                }




                // Machine items are parsed the same way, except that in the two-".exe" case the
                // icon comes from the cut savepath, so the row shows the first program's icon.
                string[] listMahineString = strAll[1].Split(',');
                int endsM = 0;
                int lastendsM = 0;
                for (int j = 0; j < listMahineString.Length; j++)
                {
                    if (!string.IsNullOrEmpty(listMahineString[j])&&!string.IsNullOrWhiteSpace(listMahineString[j])&&listMahineString[j].ToString().Contains(".exe"))
                    {
                        endsM = listMahineString[j].ToString().IndexOf(".exe");
                        lastendsM = listMahineString[j].ToString().LastIndexOf(".exe");
                        if (endsM!= lastendsM )
                        {

                            listData.Add(new Models.Speed
                            {
                                title = listMahineString[j].Substring(0, listMahineString[j].IndexOf("+")),
                                savepath = listMahineString[j].Substring(listMahineString[j].IndexOf("+") + 1, endsM + 3 - listMahineString[j].IndexOf("+")),
                                icon = GetIcon(listMahineString[j].Substring(listMahineString[j].IndexOf("+") + 1, endsM + 3 - listMahineString[j].IndexOf("+"))),
                                type = "Machine",
                                state = true
                            });
                        }
                        else
                        {
                            listData.Add(new Models.Speed
                            {
                                title = listMahineString[j].Substring(0, listMahineString[j].IndexOf("+")),
                                savepath = listMahineString[j].Substring(listMahineString[j].IndexOf("+") + 1),
                                icon = GetIcon(listMahineString[j].Substring(listMahineString[j].IndexOf("+") + 1)),
                                type = "Machine",
                                state = true
                            });
                        }
                    }
                   
                }
                // The disabled sections are optional, so a string with only two sections lists
                // enabled entries alone. Entries here get state false; section 2 is parsed like
                // section 0, and section 3 like section 1.
                if (strAll.Length>=3&&strAll[2]!=null)
                {
                    string[] _listString = strAll[2].Split(',');
                    int _ends = 0;
                    int _lastends = 0;

                    for (int i = 0; i < _listString.Length; i++)
                    {


                        if (!string.IsNullOrEmpty(_listString[i]) && !string.IsNullOrWhiteSpace(_listString[i]) && _listString[i].ToString().Contains(".exe"))
                        {
                            _ends = _listString[i].ToString().IndexOf(".exe");
                            _lastends = _listString[i].ToString().LastIndexOf(".exe");

                            if (_ends != _lastends)
                            {
                                listData.Add(new Models.Speed
                                {
                                    title = _listString[i].Substring(0, _listString[i].IndexOf("+")),
                                    savepath = _listString[i].Substring(_listString[i].IndexOf("+") + 1, _ends + 3 - _listString[i].IndexOf("+")),
                                    icon = GetIcon(_listString[i].Substring(_listString[i].IndexOf("+") + 1)),
                                    type = "User",
                                    state = false
                                });
                            }
                            else
                            {
                                listData.Add(new Models.Speed
                                {
                                    title = _listString[i].Substring(0, _listString[i].IndexOf("+")),
                                    savepath = _listString[i].Substring(_listString[i].IndexOf("+") + 1),
                                    icon = GetIcon(_listString[i].Substring(_listString[i].IndexOf("+") + 1)),
                                    type = "User",
                                    state = false
                                });
                            }


                        }
                    }
                }
                if (strAll.Length>=4&&strAll[3]!=null)
                {
                    string[] _listMahineString = strAll[3].Split(',');
                    int _endsM = 0;
                    int _lastendsM = 0;
                    for (int j = 0; j < _listMahineString.Length; j++)
                    {
                        if (!string.IsNullOrEmpty(_listMahineString[j]) && !string.IsNullOrWhiteSpace(_listMahineString[j]) && _listMahineString[j].ToString().Contains(".exe"))
                        {
                            _endsM = _listMahineString[j].ToString().IndexOf(".exe");
                            _lastendsM = _listMahineString[j].ToString().LastIndexOf(".exe");
                            if (_endsM != _lastendsM)
                            {
                                listData.Add(new Models.Speed
                                {
                                    title = _listMahineString[j].Substring(0, _listMahineString[j].IndexOf("+")),
                                    savepath = _listMahineString[j].Substring(_listMahineString[j].IndexOf("+") + 1, _endsM + 3 - _listMahineString[j].IndexOf("+")),
                                    icon = GetIcon(_listMahineString[j].Substring(_listMahineString[j].IndexOf("+") + 1, _endsM + 3 - _listMahineString[j].IndexOf("+"))),
                                    type = "Machine",
                                    state = false
                                });
                            }
                            else
                            {
                                listData.Add(new Models.Speed
                                {
                                    title = _listMahineString[j].Substring(0, _listMahineString[j].IndexOf("+")),
                                    savepath = _listMahineString[j].Substring(_listMahineString[j].IndexOf("+") + 1),
                                    icon = GetIcon(_listMahineString[j].Substring(_listMahineString[j].IndexOf("+") + 1)),
                                    type = "Machine",
                                    state = false
                                });
                            }
                        }

                    }
                }



                listSpeed.ItemsSource = listData;

                // Published so that the toggle handlers, which search PublicStatic.lists, see the
                // rows now on screen.
                NorleDex.Models.PublicStatic.lists = listData;

            };

            // Before any data arrives, the list shows whatever PublicStatic.lists holds from an
            // earlier parse, or nothing while it is unset.
            listSpeed.ItemsSource = NorleDex.Models.PublicStatic.lists;

            #endregion

            DataContext = this;
        }

        private string GetIconMacPath(string Pathstr)
        {
            RegistryKey Key = null;
            try
            {
                RegistryKey local = Microsoft.Win32.Registry.LocalMachine;//HKEY_LOCAL_MACHINE
                Key = local.OpenSubKey(@"\SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);//技巧在true，它是可写属性
                if (Key == null)
                {
                    Key = local.CreateSubKey("SOFTWARE").CreateSubKey("Microsoft").CreateSubKey("Windows").CreateSubKey("CurrentVersion").CreateSubKey("Run");
                }

                return Key.GetValue(Pathstr, -1).ToString();
            }
            catch (Exception ex)
            {
                if (!(Key == null))
                {
                    Key.Close();
                }
                return "";
            }
        }

        private string GetIconPath(string Pathstr)
        {
            RegistryKey Key = null;
            try
            {
                RegistryKey local = Microsoft.Win32.Registry.CurrentUser;//HKEY_CURRENT_USER
                Key = local.OpenSubKey(@"\SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);//技巧在true，它是可写属性
                if (Key == null)
                {
                    Key = local.CreateSubKey("SOFTWARE").CreateSubKey("Microsoft").CreateSubKey("Windows").CreateSubKey("CurrentVersion").CreateSubKey("Run");
                }

                return Key.GetValue(Pathstr, -1).ToString();
            }
            catch (Exception ex)
            {
                if (Key!=null)
                {
                    Key.Close();
                }
                return "";
            }
        }


        private void SystemSpeedUpPage_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// 启用or关闭程序自启动
        /// </summary>
        /// <param name="started">开启 or 关闭</param>
        /// <param name="exeName">自启动注册表名称</param>
        /// <param name="path">自启动路径带参数</param>
        public  bool SetSelfStarting(bool started, string exeName, string path)
        {
            // On the current-user Run key, enabling writes the value and disabling deletes it. The
            // same name and path are then mirrored in reverse into the VELREZORun key through
            // AddOrDeleteKey, so a disabled entry is kept there for later re-enabling.
            RegistryKey Key = null;
            try
            {
                // Opened writable, since a value is set or deleted below. When opening yields
                // null, the key path is created with CreateSubKey, which also opens it if it
                // already exists.
                Key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"\SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                if (Key == null)
                {
                    Key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");//HKEY_CURRENT_USER
                    
                }
                if (started == false)
                {
                    try
                    {
                        // DeleteValue throws when the name isn't in the Run key, so disabling an
                        // entry that isn't there returns false and nothing is written to the
                        // mirror key.
                        Key.DeleteValue(exeName);
                        Key.Close();
                        AddOrDeleteKey(started, exeName, path);
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
                else
                {
                    try
                    {
                        Key.SetValue(exeName, path);
                        Key.Close();
                        AddOrDeleteKey(started, exeName, path);
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
                // True means the Run key changed. The result of AddOrDeleteKey is not checked, so
                // a failed mirror update still returns true.
                return true;
            }
            catch (Exception ex)
            {
                if (Key != null)
                {
                    Key.Close();
                }
                return false;
            }
        }

        /// <summary>
        /// 添加or删除 我们自己的key
        /// </summary>
        /// <param name="started"></param>
        /// <param name="exeName"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool AddOrDeleteKey(bool started, string exeName, string path)
        {
            // Works on VELREZORun under the current user, opened writable and created when opening
            // yields null. Enabling deletes the name there, which throws when the name was never
            // stored, so enabling an entry that was never disabled through this method returns
            // false. Disabling stores the name with its full path.
            RegistryKey Key = null;
            try
            {
                RegistryKey machineKey = Microsoft.Win32.Registry.CurrentUser;
                Key = machineKey.OpenSubKey(@"\SOFTWARE\Microsoft\Windows\CurrentVersion\VELREZORun", true);
                if (Key == null)
                {
                    Key = machineKey.CreateSubKey("SOFTWARE").CreateSubKey("Microsoft").CreateSubKey("Windows").CreateSubKey("CurrentVersion").CreateSubKey("VELREZORun");
                }
                if (started)
                {
                    try
                    {
                        Key.DeleteValue(exeName);
                        Key.Close();
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
                else
                {
                    try
                    {
                        Key.SetValue(exeName, path);
                        Key.Close();
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                if (Key != null)
                {
                    Key.Close();
                }
                return false;
            }
        }
        #endregion

        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            // The entry is the row's own item, so a title found in both the user and the machine
            // group still acts on the row that was toggled.
            object row = (sender as System.Windows.Controls.Primitives.ToggleButton).DataContext;
            // If no item matches the row, currentSpeed keeps its earlier value and that entry is
            // the one acted on.
            foreach (Models.Speed list in NorleDex.Models.PublicStatic.lists)
            {
                if (list == row)
                {
                    NorleDex.Models.PublicStatic.currentSpeed = list;
                    break;
                }
            }
            (sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked = true;
            // User entries are edited here in the current user's Run key. Any other type, which
            // the parse only sets to Machine, goes out as "true,title,savepath", for example
            // "true,Foo,C:\F.exe /min".
            if (NorleDex.Models.PublicStatic.currentSpeed.type=="User")
            {
                SetSelfStarting(true, NorleDex.Models.PublicStatic.currentSpeed.title, NorleDex.Models.PublicStatic.currentSpeed.savepath);
            }
            else
            {
                TcpSocketHelper.ClientSendMess("true," + NorleDex.Models.PublicStatic.currentSpeed.title + "," + NorleDex.Models.PublicStatic.currentSpeed.savepath);
            }
           

          
        }

        /// <summary>
        /// Mirrors the Checked handler: the same row lookup, then SetSelfStarting(false, ...) for
        /// user entries, or a message starting with "false," for machine entries.
        /// </summary>
        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            object row = (sender as System.Windows.Controls.Primitives.ToggleButton).DataContext;
            foreach (Models.Speed list in NorleDex.Models.PublicStatic.lists)
            {
                if (list == row)
                {
                    NorleDex.Models.PublicStatic.currentSpeed = list;
                    break;
                }
            }
            (sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked = false;
            if (NorleDex.Models.PublicStatic.currentSpeed.type == "User")
            {
                SetSelfStarting(false, NorleDex.Models.PublicStatic.currentSpeed.title, NorleDex.Models.PublicStatic.currentSpeed.savepath);
            }
            else
            {
                TcpSocketHelper.ClientSendMess("false," + NorleDex.Models.PublicStatic.currentSpeed.title + "," + NorleDex.Models.PublicStatic.currentSpeed.savepath);
            }
            
        }
    }

    
}
