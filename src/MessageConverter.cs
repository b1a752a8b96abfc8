using System;
using System.Globalization;
using System.Windows.Data;

namespace CalreNo
{
    /// <summary>
    /// Turns MainWindowModel.MessageText's code into the text of the message box. 0 is none.
    /// </summary>
    public class MessageConverter : IValueConverter
    {
        private static readonly string[] messages =
        {
            "",
            "切り替えに失敗しました",
            "録画を開始しました",
            "録画を停止しました",
            "番組情報がありません",
            "受信できません",
            "CASカードを読み取れません",
            "契約されていないため視聴できません",
            "該当するチャンネル番号がありません",
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int code = (int)value;
            return code > 0 && code < messages.Length ? messages[code] : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
