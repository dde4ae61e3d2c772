using LorneDex;
using Xunit;

namespace LorneDex.Tests
{
    /// <summary>
    /// Checks how one argument list becomes a single Connections object.
    /// </summary>
    public class CommandLineTests
    {
        [Fact]
        public void CommandLineDescribesAnAutoConnectingConnection()
        {
            HandlerCmdArgs args = new HandlerCmdArgs();

            Assert.True(args.parseCmdArgs(new[] { "-rd", "\"Room 4 - Left\"", "-telnet", "10.0.0.5", "-username", "admin",
                "-password", "secret", "-pt", "Telco", "-epn", "EPN 7", "-ac" }));

            Connections cons = args.ConnectionObj;
            // The quotes are stripped and the name keeps only the text before " - ", so "Room 4 -
            // Left" becomes "Room 4".
            Assert.Equal("Room 4", cons.ConnectionName);
            Assert.Equal("10.0.0.5", cons.ConnectionIP);
            Assert.Equal(DialerConnectionMethod.enTelnetIP, cons.ConnectionMethod);
            Assert.Equal("admin", cons.DeviceUserName);
            Assert.Equal("secret", cons.DevicePassword);
            Assert.Equal(DialerPhoneType.enTelco, cons.PhoneType);
            Assert.Equal("EPN 7", cons.Telco_VoIP_EPN_Label);
            Assert.True(cons.IsEPN);
            Assert.True(cons.AutoConnect);
            // Two volume commands and five custom commands are expected even though the arguments
            // set none.
            Assert.Equal(2, cons.LstVolumeControlCommands.Count);
            Assert.Equal(5, cons.LstCustomCommands.Count);
        }
    }
}
