using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace CalreNo
{
    /// <summary>
    /// The view model of MainWindow, the DataContext of its Grid.
    /// </summary>
    public class MainWindowModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<ChannelModel> Channels { get; } = new ObservableCollection<ChannelModel>();

        private ImageSource channelLogo;
        public ImageSource ChannelLogo
        {
            get { return channelLogo; }
            set { SetProperty(ref channelLogo, value); }
        }

        private int channelNo;
        public int ChannelNo
        {
            get { return channelNo; }
            set { SetProperty(ref channelNo, value); }
        }

        private string serviceName;
        public string ServiceName
        {
            get { return serviceName; }
            set { SetProperty(ref serviceName, value); }
        }

        private string title;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        private double volume;
        public double Volume
        {
            get { return volume; }
            set { SetProperty(ref volume, value); }
        }

        private ChannelModel selectedChannel;
        public ChannelModel SelectedChannel
        {
            get { return selectedChannel; }
            set { SetProperty(ref selectedChannel, value); }
        }

        private string channelNoAndName;
        public string ChannelNoAndName
        {
            get { return channelNoAndName; }
            set { SetProperty(ref channelNoAndName, value); }
        }

        private string channelDate;
        public string ChannelDate
        {
            get { return channelDate; }
            set { SetProperty(ref channelDate, value); }
        }

        private string channelTitle;
        public string ChannelTitle
        {
            get { return channelTitle; }
            set { SetProperty(ref channelTitle, value); }
        }

        private string channelDesc;
        public string ChannelDesc
        {
            get { return channelDesc; }
            set { SetProperty(ref channelDesc, value); }
        }

        private string channelNoInput = "";
        public string ChannelNoInput
        {
            get { return channelNoInput; }
            set { SetProperty(ref channelNoInput, value); }
        }

        private int messageIcon;
        public int MessageIcon
        {
            get { return messageIcon; }
            set { SetProperty(ref messageIcon, value); }
        }

        private int messageText;
        public int MessageText
        {
            get { return messageText; }
            set { SetProperty(ref messageText, value); }
        }

        private bool isPin;
        public bool IsPin
        {
            get { return isPin; }
            set { SetProperty(ref isPin, value); }
        }

        private bool isMute;
        public bool IsMute
        {
            get { return isMute; }
            set { SetProperty(ref isMute, value); }
        }

        private bool isRec;
        public bool IsRec
        {
            get { return isRec; }
            set { SetProperty(ref isRec, value); }
        }

        private bool isScreen;
        public bool IsScreen
        {
            get { return isScreen; }
            set { SetProperty(ref isScreen, value); }
        }

        private bool isPlay = true;
        public bool IsPlay
        {
            get { return isPlay; }
            set { SetProperty(ref isPlay, value); }
        }

        private int audioIndex;
        public int AudioIndex
        {
            get { return audioIndex; }
            set { SetProperty(ref audioIndex, value); }
        }

        private int quality;
        public int Quality
        {
            get { return quality; }
            set { SetProperty(ref quality, value); }
        }

        private int type;
        public int Type
        {
            get { return type; }
            set { SetProperty(ref type, value); }
        }

        private void SetProperty<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
