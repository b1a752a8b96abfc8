using System;
using System.Windows.Controls;

namespace CalreNo
{
    /// <summary>
    /// A menu button that shows InfoStr and raises ButtonClick when clicked.
    /// </summary>
    public class CommandButton : Button
    {
        public event EventHandler ButtonClick;

        public CommandButton()
        {
            Width = 80;
            Height = 60;
        }

        public string InfoStr
        {
            get { return Content as string; }
            set { Content = value; }
        }

        protected override void OnClick()
        {
            base.OnClick();
            ButtonClick?.Invoke(this, EventArgs.Empty);
        }
    }
}
