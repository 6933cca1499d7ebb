/*
 * Keeps its hint inside Text itself. Empty text becomes the hint at initialization and on losing
 * focus, and text equal to the hint is cleared on gaining focus. Callers reading Text must
 * therefore treat a value equal to Hint as empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NorleDex.Controls
{
    /// <summary>
    /// 提示文字即其 Text 的文本框
    /// </summary>
    public class HintTextbox : TextBox
    {
        /// <summary>
        /// 为空且未获得焦点时显示的提示文字
        /// </summary>
        public string Hint { get; set; }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (Text == "")
            {
                Text = Hint;
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            if (Text == Hint)
            {
                Text = "";
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            if (Text == "")
            {
                Text = Hint;
            }
        }
    }
}
