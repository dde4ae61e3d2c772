using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace LorneDex.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own manager and fake box.
    /// </summary>
    public class BoxManagerTests
    {
        /// <summary>
        /// Events arrive on the socket thread. The blocking collections let the test thread wait
        /// for them.
        /// </summary>
        readonly BlockingCollection<TimpanogosManagerEventArgs> _online = new BlockingCollection<TimpanogosManagerEventArgs>();
        readonly BlockingCollection<TimpanogosManagerEventArgs> _states = new BlockingCollection<TimpanogosManagerEventArgs>();
        readonly BlockingCollection<TimpanogosManagerEventArgs> _errors = new BlockingCollection<TimpanogosManagerEventArgs>();
        readonly BlockingCollection<BoxSpecialNotificationsEventArgs> _notes = new BlockingCollection<BoxSpecialNotificationsEventArgs>();
        readonly TimpanogosBoxManager _manager = new TimpanogosBoxManager();
        readonly FakeBox _box = new FakeBox();

        public BoxManagerTests()
        {
            _manager._onlineStateChanged += (s, e) => _online.Add(e);
            _manager._messageReceived += (s, e) => _states.Add(e);
            _manager._errorMessageReceived += (s, e) => _errors.Add(e);
            _manager._specialNotificationReceived += (s, e) => _notes.Add(e);
        }

        void Connect(Connections connection)
        {
            Assert.True(_manager._Socket_Connect(connection));
            // The fake box returns the answers in the order they were received: user name, then
            // password.
            Assert.Equal(new[] { "admin", "secret" }, _box.AcceptAndLogin());
            Assert.True(FakeBox.Next(_online).bOnline);
            _manager.AddNewLine(5);
        }

        AppDialerState StateAfter(string sReply)
        {
            _box.Reply(sReply);
            return FakeBox.Next(_states).enAppState;
        }

        [Fact]
        public void ConnectLogsInAndSendsCommandsUnderTheConnectionKey()
        {
            Connect(FakeBox.Connection(_box.Port, DialerPhoneType.enVoIP, "3"));

            Assert.True(_manager._Socket_SendMessage(CmdProvider.getKeyCallCmd() + " 555"));
            // The connection key "3" is the endpoint number after EP UA in every command sent.
            Assert.Equal("EP UA 3 KEY KEY_CALL 555", _box.ReadLine());
        }

        [Fact]
        public void VoipCallStatesFromTheBoxDecideTheAppState()
        {
            Connect(FakeBox.Connection(_box.Port));

            // DIAL_TONE ends in E: it must not be read as the "E=>" prompt. The telnet option
            // the box offers first (IAC WILL ECHO) must not reach the parser either.
            Assert.Equal(AppDialerState.enOffHook, StateAfter("\u00FF\u00FB\u0001EP UA 1 NOTIFICATION STATE_CHANGE 1;DIAL_TONE"));
            // The party id is the 1 before DIAL_TONE in the notification.
            Assert.Equal(1, _manager.OffHookLinePartyId);
            Assert.Equal(AppDialerState.enInCall, StateAfter("EP UA 1 NOTIFICATION STATE_CHANGE 1;RINGING"));
            Assert.Equal(AppDialerState.enIdle, StateAfter("EP UA 1 NOTIFICATION STATE_CHANGE 1;IDLE"));
        }

        [Fact]
        public void ActivePartiesGiveEachPartyItsAddressAndDuration()
        {
            Connect(FakeBox.Connection(_box.Port));

            _box.Reply("EP UA 1 INQUIRE_RESULT ACTIVE_PARTIES ACTIVE:sip:200:12:0;IDLE;IDLE;IDLE;IDLE");
            TimpanogosManagerEventArgs e = FakeBox.Next(_states);

            Assert.Equal(AppDialerState.enInCall, e.enAppState);
            Assert.Equal("200", e.lineInfo.LstLineParties[0].CallParty);
            Assert.Equal(12, e.lineInfo.LstLineParties[0].LinePartyActiveDuration);
        }

        [Fact]
        public void TheDisplayNameKeepsAllItsWords()
        {
            Connect(FakeBox.Connection(_box.Port));

            _box.Reply("EP UA 1 SETTINGS DISPLAY_NAME Front Desk");

            Assert.Equal("Front Desk", FakeBox.Next(_states).lineInfo.RegisteredName);
        }

        [Fact]
        public void EachLineBeforeOnePromptIsParsedOnItsOwn()
        {
            Connect(FakeBox.Connection(_box.Port));

            // A two-word line is skipped; the lines after it are still read.
            _box.Reply("EP UA\r\nEP UA 1 NOTIFICATION STATE_CHANGE 1;DIAL_TONE\r\nEP UA 1 INQUIRE_RESULT CFW_STATUS ACTIVE;CFW-BUSY;sip:200");
            TimpanogosManagerEventArgs e = FakeBox.Next(_states);

            Assert.Equal(AppDialerState.enOffHook, e.enAppState);
            Assert.Equal(CallForwardingType.enOnBusy, e.lineInfo.EnCallForwardingType);
        }

        [Fact]
        public void TelcoHookAndRingDecideTheAppState()
        {
            Connect(FakeBox.Connection(_box.Port, DialerPhoneType.enTelco));

            Assert.Equal(AppDialerState.enOffHook, StateAfter("EP TELCO_RX 1 NOTIFICATION HOOK 1"));
            Assert.Equal(AppDialerState.enIdle, StateAfter("EP TELCO_RX 1 NOTIFICATION HOOK 0"));
            Assert.Equal(AppDialerState.enInCall, StateAfter("EP TELCO_RX 1 NOTIFICATION RING 1"));
            // Once ringing has set the state to in call, going off hook keeps it in call.
            Assert.Equal(AppDialerState.enInCall, StateAfter("EP TELCO_RX 1 NOTIFICATION HOOK 1"));
        }

        [Fact]
        public void NotificationsReachTheirListeners()
        {
            Connections connection = FakeBox.Connection(_box.Port);
            connection.MuteActiveNotification = "EP MIC LEVEL MUTE ON";
            _manager.SpeakerGroupName = "SPK";
            Connect(connection);

            _box.Reply("EP MIC LEVEL MUTE ON");
            Assert.Equal(BoxSpecialNotifications.enMicMuted, FakeBox.Next(_notes).enBoxSpecialNotifications);
            _box.Reply("EP UA 1 KEY KEY_DO_NOT_DISTURB 2");
            Assert.Equal(BoxSpecialNotifications.enDNDReject, FakeBox.Next(_notes).enBoxSpecialNotifications);
            _box.Reply("EP SPK LEVEL GAIN 12");
            BoxSpecialNotificationsEventArgs volume = FakeBox.Next(_notes);
            Assert.Equal(BoxSpecialNotifications.enVolumeUp, volume.enBoxSpecialNotifications);
            // The fourth word of the message is the gain value.
            Assert.Equal("12", volume.sMessage.Split(' ')[3]);

            // A reply for another endpoint is ignored; the next one is the first to arrive.
            _box.Reply("EP UA 2 INQUIRE_RESULT CFW_STATUS ACTIVE;CFW-UNCONDITIONAL;sip:300");
            _box.Reply("EP UA 1 INQUIRE_RESULT CFW_STATUS ACTIVE;CFW-BUSY;sip:200");
            TimpanogosManagerEventArgs e = FakeBox.Next(_states);
            Assert.Equal(CallForwardingType.enOnBusy, e.lineInfo.EnCallForwardingType);
            Assert.Equal("200", e.lineInfo.CallForwardingNumber);
            Assert.True(e.bCallFrwrdNotification);
        }

        [Fact]
        public void ConnectingWithoutCredentialsSendsNothing()
        {
            Connections connection = FakeBox.Connection(_box.Port);
            connection.DevicePassword = string.Empty;

            Assert.False(_manager._Socket_Connect(connection));
            Thread.Sleep(200);
            // Without a password no connection is attempted at all.
            Assert.False(_box.HasCaller);
            Assert.False(_manager._Socket_SendMessage("EP UA 1 KEY KEY_CALL"));
        }

        [Fact]
        public void ARefusedLoginIsReportedAndNeverOnline()
        {
            Assert.True(_manager._Socket_Connect(FakeBox.Connection(_box.Port)));
            _box.AcceptAndLogin(bRefuse: true);

            Assert.False(string.IsNullOrEmpty(FakeBox.Next(_errors).sMessage));
            // The error follows the refusal, so no online event can still be pending at this
            // point.
            Assert.Empty(_online);
        }

        [Fact]
        public void ARefusedConnectionIsReported()
        {
            // A free port is taken and then released, so the connect is refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int iPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Assert.True(_manager._Socket_Connect(FakeBox.Connection(iPort)));
            Assert.False(string.IsNullOrEmpty(FakeBox.Next(_errors).sMessage));
        }
    }
}
