using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CalreNoLib
{
    /// <summary>
    /// The tuner server's HTTP interface. Each call is one GET to http://IPAddress:PortNo, answered
    /// in JSON. An HTTP or connection error throws.
    /// </summary>
    public class LorrazoHttpIF
    {
        private static readonly HttpClient client = new HttpClient();

        public string IPAddress { get; set; }
        public int PortNo { get; set; }

        /// <summary>
        /// One status a tuner; the index is the TunerID.
        /// </summary>
        public Task<List<TunerStatus>> GetDeviceStatus()
        {
            return Get<List<TunerStatus>>("/api/status");
        }

        /// <summary>
        /// Returns null when the server has no such event.
        /// </summary>
        public Task<EventRecord> GetEventInfo(int type, int serviceId, int eventId)
        {
            return Get<EventRecord>("/api/event?type=" + type + "&sid=" + serviceId + "&eid=" + eventId);
        }

        /// <summary>
        /// Returns null when the type has no channels.
        /// </summary>
        public Task<List<ChannelRecord>> GetChannels(int type)
        {
            return Get<List<ChannelRecord>>("/api/channels?type=" + type);
        }

        public Task<List<CurrEventRecord>> GetCurrEvents(int type)
        {
            return Get<List<CurrEventRecord>>("/api/events?type=" + type);
        }

        /// <summary>
        /// Tunes by serviceId, or by channelNo when serviceId is -1. True when the server tuned.
        /// </summary>
        public async Task<bool> ChangeChannel(int tunerId, int type, int serviceId, int channelNo)
        {
            GenericResult res = await Get<GenericResult>("/api/tune?tuner=" + tunerId + "&type=" + type + "&sid=" + serviceId + "&chno=" + channelNo).ConfigureAwait(false);
            return res.Result == 0;
        }

        public Task<GenericResult> SwitchAudio(int tunerId, int index)
        {
            return Get<GenericResult>("/api/audio?tuner=" + tunerId + "&index=" + index);
        }

        public Task<GenericResult> SetBitrate(int tunerId, int quality)
        {
            return Get<GenericResult>("/api/quality?tuner=" + tunerId + "&quality=" + quality);
        }

        public Task<GenericResult> StartRecord(int tunerId, int mode)
        {
            return Get<GenericResult>("/api/rec?tuner=" + tunerId + "&mode=" + mode);
        }

        public Task<GenericResult> StopRecord(int tunerId)
        {
            return Get<GenericResult>("/api/recstop?tuner=" + tunerId);
        }

        private async Task<T> Get<T>(string path)
        {
            using (HttpResponseMessage response = await client.GetAsync("http://" + IPAddress + ":" + PortNo + path).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                string json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return JsonConvert.DeserializeObject<T>(json);
            }
        }
    }
}
