using System.Windows.Controls;

namespace NorleDex.Controls
{
    /// <summary>
    /// 提示文字即其 Text 的文本框
    /// </summary>
    public class HintTextbox : TextBox
    {
    }
}
