using System.Net;
using System.Net.Sockets;
using CalreNoLib;
using Xunit;

namespace CalreNoLib.Tests
{
    /// <summary>
    /// The window's server calls, through LorrazoHttpIF, against the tuner server stand-in on a
    /// free loopback port. Each test starts its own server, so each starts from the same state.
    /// </summary>
    public class LorrazoHttpIFTests : IDisposable
    {
        private readonly TunerServer.Server server;
        private readonly LorrazoHttpIF http = new LorrazoHttpIF();

        public LorrazoHttpIFTests()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            http.PortNo = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            http.IPAddress = "127.0.0.1";
            server = new TunerServer.Server(http.IPAddress, http.PortNo);
            server.Start();
        }

        public void Dispose()
        {
            server.Dispose();
        }

        [Fact]
        public async Task StatusPollListsEachTunerByTunerId()
        {
            List<TunerStatus> list = await http.GetDeviceStatus();

            Assert.Equal(3, list.Count);
            Assert.All(list, s => Assert.Equal((1, 0, 0), (s.IsLock, s.CasStatus, s.DoRecord)));
            Assert.Equal(3, list.Select(s => s.ServiceID).Distinct().Count());
        }

        [Fact]
        public async Task TuningByServiceIdThenItsEventInfo()
        {
            await http.SwitchAudio(1, 1);

            Assert.True(await http.ChangeChannel(1, 1, 23608, -1));
            TunerStatus status = (await http.GetDeviceStatus())[1];
            Assert.Equal((1, 23608, 9, 0), (status.Type, status.ServiceID, status.ChannelNo, status.AudioIndex));

            EventRecord record = await http.GetEventInfo(status.Type, status.ServiceID, status.EventID);
            Assert.True(record.StartTime < record.EndTime);
            Assert.Contains("<br>", record.Description);
            Assert.Null(await http.GetEventInfo(status.Type, status.ServiceID, status.EventID + 1));
        }

        [Fact]
        public async Task TuningByChannelNumber()
        {
            Assert.False(await http.ChangeChannel(0, 1, -1, 999));
            Assert.Equal(1024, (await http.GetDeviceStatus())[0].ServiceID);

            Assert.True(await http.ChangeChannel(0, 2, -1, 191));
            TunerStatus status = (await http.GetDeviceStatus())[0];
            Assert.Equal((191, -2), (status.ServiceID, status.CasStatus));
        }

        [Fact]
        public async Task AudioAndQualityOutOfRangeLeaveTheTuner()
        {
            GenericResult res = await http.SetBitrate(0, 4);
            Assert.NotEqual(0, res.Result);
            Assert.Equal((1024, 0), (res.Tuner.ServiceID, res.Tuner.Quality));

            res = await http.SwitchAudio(0, 2);
            Assert.NotEqual(0, res.Result);
            Assert.Equal(0, res.Tuner.AudioIndex);

            res = await http.SetBitrate(0, 3);
            Assert.Equal((0, 3), (res.Result, res.Tuner.Quality));
        }

        [Fact]
        public async Task RecordStartThenStop()
        {
            await http.StartRecord(2, 0);
            Assert.Equal(1, (await http.GetDeviceStatus())[2].DoRecord);

            GenericResult res = await http.StopRecord(2);
            Assert.Equal((0, 0), (res.Result, res.Tuner.DoRecord));
            Assert.Equal(0, (await http.GetDeviceStatus())[2].DoRecord);
        }

        [Fact]
        public async Task ChannelListAndCurrentEventsOfAType()
        {
            List<ChannelRecord> channels = await http.GetChannels(1);
            int[] patrol = { 1024, 1032, 27704, 1040, 1064, 1048, 1072, 1056, 23608, 23610 };
            Assert.Equal(patrol.OrderBy(id => id), channels.Select(c => c.ServiceID).OrderBy(id => id));

            List<CurrEventRecord> events = await http.GetCurrEvents(1);
            CurrEventRecord shared = events.Single(e => e.ServiceID == 1024);
            Assert.Equal((1025, 1026), (shared.ShareServiceID1, shared.ShareServiceID2));
            Assert.All(events, e => Assert.False(string.IsNullOrEmpty(e.Title)));

            Assert.Null(await http.GetChannels(4));
            Assert.Null(await http.GetCurrEvents(4));
        }

        [Fact]
        public async Task HttpAndConnectionErrorsThrow()
        {
            await Assert.ThrowsAsync<HttpRequestException>(() => http.StartRecord(7, 0));

            server.Dispose();
            await Assert.ThrowsAsync<HttpRequestException>(() => http.GetDeviceStatus());
        }
    }
}
