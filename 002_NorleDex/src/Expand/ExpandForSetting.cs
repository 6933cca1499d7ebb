/*
 * Reads and writes the executable's appSettings in two ways. GetValue and AddOrUpdateValue go
 * through the ConfigurationManager API, while SetValue and GetAppConfig edit the config file's XML
 * directly through FindAddElement. Both write paths refresh the appSettings section, so a later
 * GetValue reads the new value from disk. The static setting object supplies the API writer and
 * the file path used by the XML methods.
 */
using System.Configuration;
using System.Windows.Forms;
using System.Xml;

namespace NorleDex.Expand
{
    /// <summary>
    /// 与配置文件相关扩展类
    /// </summary>
    public class ExpandForSetting
    {
        /// <summary>
        /// Opened once when the class is first used; the XML methods load and save the file at its
        /// FilePath.
        /// </summary>
        public static Configuration setting = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

        /// <summary>
        /// 获取读取应用程序配置的值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// 添加或者修改一个配置字段
        /// </summary>
        /// <param name="newKey"></param>
        /// <param name="newValue"></param>
        public static void AddOrUpdateValue(string newKey, string newValue)
        {
            bool isExist = false;
            // The existence check reads the live ConfigurationManager.AppSettings rather than
            // setting; a found key is removed and then added again so that it ends up holding only
            // newValue.
            foreach (var item in ConfigurationManager.AppSettings)
            {
                string key = (string)item;
                if (key == newKey) isExist = true;
            }
            if (isExist)
            {
                setting.AppSettings.Settings.Remove(newKey);
            }

            setting.AppSettings.Settings.Add(newKey, newValue);

            // Modified mode saves only the changed settings, and RefreshSection makes the next
            // AppSettings read reload the section from the file.
            setting.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }

        /// <summary>
        /// 修改配置文件
        /// </summary>
        /// <param name="appKey"></param>
        /// <param name="appValue"></param>
        public static void SetValue(string appKey, string appValue)
        {
            XmlDocument xDoc = new XmlDocument();
            // A null resolver means no external resources are fetched while the file is parsed.
            xDoc.XmlResolver = null;
            xDoc.Load(setting.FilePath);

            XmlNode xNode;
            XmlElement xElem1;
            XmlElement xElem2;
            // If the file has no appSettings element, xNode is null and the lookup below throws.
            xNode = xDoc.SelectSingleNode("//appSettings");
            xElem1 = FindAddElement(xNode, appKey);
            // An existing add element gets its value overwritten; otherwise a new add element with
            // the key and value is appended at the end of appSettings.
            if (xElem1 != null)
                xElem1.SetAttribute("value", appValue);
            else
            {
                xElem2 = xDoc.CreateElement("add");
                xElem2.SetAttribute("key", appKey);
                xElem2.SetAttribute("value", appValue);
                xNode.AppendChild(xElem2);
            }
            xDoc.Save(setting.FilePath);
            ConfigurationManager.RefreshSection("appSettings");
        }

        /// <summary>
        /// 根据字段查找App.Config文件中相应的值
        /// </summary>
        /// <param name="appKey">字段</param>
        public static string GetAppConfig(string appKey)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.Load(setting.FilePath);

            XmlNode xNode;
            XmlElement xElem1;

            //SelectSingleNode 用于匹配 XPath 表达式的第一个 XmlNode。
            xNode = xDoc.SelectSingleNode("//appSettings");
            xElem1 = FindAddElement(xNode, appKey);

            if (xElem1 != null)
                return xElem1.Attributes["value"].Value;
            // A missing key returns an empty string, whereas GetValue returns whatever AppSettings
            // gives for it.
            return string.Empty;
        }

        /// <summary>
        /// 查找指定 key 的 add 节点
        /// </summary>
        private static XmlElement FindAddElement(XmlNode node, string key)
        {
            // "//add" is an absolute XPath, so the search covers the whole document rather than
            // only the given node's children, and the first add element with a matching key wins.
            foreach (XmlNode item in node.SelectNodes("//add"))
            {
                XmlElement element = item as XmlElement;
                if (element != null && element.HasAttribute("key") && element.GetAttribute("key") == key)
                    return element;
            }
            return null;
        }
    }
}
