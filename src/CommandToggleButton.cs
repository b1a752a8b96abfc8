using System;
using System.Windows.Controls.Primitives;

namespace CalreNo
{
    /// <summary>
    /// A menu button with an on/off look. IsChecked shows a model value: a click only raises
    /// ButtonClick, and the handler changes the model.
    /// </summary>
    public class CommandToggleButton : ToggleButton
    {
        public event EventHandler ButtonClick;

        public CommandToggleButton()
        {
            Width = 80;
            Height = 60;
        }

        public string InfoStr
        {
            get { return Content as string; }
            set { Content = value; }
        }

        protected override void OnToggle()
        {
        }

        protected override void OnClick()
        {
            base.OnClick();
            ButtonClick?.Invoke(this, EventArgs.Empty);
        }
    }
}
