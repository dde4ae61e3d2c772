using System;
using System.Collections.Generic;
using System.IO;
using LorneDex;
using Xunit;

namespace LorneDex.Tests
{
    /// <summary>
    /// Each test works in its own temporary directory, which Dispose deletes with everything in it.
    /// </summary>
    public class CsvTests : IDisposable
    {
        readonly string _sDir = Directory.CreateTempSubdirectory().FullName;

        public void Dispose() { Directory.Delete(_sDir, true); }

        [Fact]
        public void ContactsAreExportedWithoutExpandedRowsAndImportedWithNewIds()
        {
            Contact anna = new Contact { Id = 1, FirstName = "Anna", LastName = "Berg", Company = "Acme, \"Ltd\"", IsFavorite = true, CallFrequency = 4 };
            anna.LstPhoneEntries.Add(new PhoneEntry { PhoneNumber = "555", EnPhoneType = PhoneType.enMainMobile, SpdDial = 2, IsDefaultNumber = true });
            anna.LstPhoneEntries.Add(new PhoneEntry { PhoneNumber = "556", EnPhoneType = PhoneType.enWork });
            // This expanded row shares Id 1 with Anna and must not be exported, so the import
            // yields two contacts, not three.
            Contact expanded = new Contact { Id = 1, FirstName = "Anna*", LastName = "Berg*", IsExpanded = true };
            Contact bo = new Contact { Id = 2, FirstName = "Bo" };
            string sFile = Path.Combine(_sDir, "contacts.csv");

            HandlerCSV.WriteContacts(sFile, "1.0", new List<Contact> { anna, expanded, bo });
            HandlerCSV.ImportContacts(sFile, 7, out List<Contact> lstContacts);

            Assert.StartsWith("Version,1.0", File.ReadAllText(sFile));
            // Imported ids continue after the given last id: with 7 the two contacts become 8 and
            // 9, and ParentId follows the new Id.
            Assert.Equal(new[] { 8, 9 }, lstContacts.ConvertAll(c => c.Id));
            Assert.Equal(new[] { 8, 9 }, lstContacts.ConvertAll(c => c.ParentId));
            // A company holding a comma and quotes must survive the round trip.
            Assert.Equal("Acme, \"Ltd\"", lstContacts[0].Company);
            Assert.True(lstContacts[0].IsFavorite);
            Assert.Equal(4, lstContacts[0].CallFrequency);
            Assert.Equal(PhoneType.enMainMobile, lstContacts[0].LstPhoneEntries[0].EnPhoneType);
            Assert.Equal(2, lstContacts[0].LstPhoneEntries[0].SpdDial);
            Assert.True(lstContacts[0].LstPhoneEntries[0].IsDefaultNumber);
            Assert.Equal("556", lstContacts[0].LstPhoneEntries[1].PhoneNumber);
            Assert.Equal("Bo", lstContacts[1].FirstName);
            Assert.Empty(lstContacts[1].LstPhoneEntries);
        }

        [Fact]
        public void ConnectionsAreExportedAndImportedWithNewIdsAndAllCommands()
        {
            HandlerCmdArgs args = new HandlerCmdArgs();
            args.parseCmdArgs(new[] { "-rd", "Desk", "-telnet", "10.0.0.5", "-vdrc", "VOL,DOWN", "-cust3pc", "EP UA 1 KEY KEY_CALL 555" });
            Connections cons = args.ConnectionObj;
            cons.Id = 1;
            cons.LstCustomCommands[2].IsEnabled = true;
            string sFile = Path.Combine(_sDir, "connections.csv");

            // The same connection is exported twice, and both rows come back: from last id 3 they
            // get ids 4 and 5.
            HandlerCSV.ExportConnections(sFile, "2.0", new List<Connections> { cons, cons });
            HandlerCSV.ImportConnections(sFile, 3, out List<Connections> lstConnections);

            Assert.StartsWith("Version,2.0", File.ReadAllText(sFile));
            Assert.Equal(new[] { 4, 5 }, lstConnections.ConvertAll(c => c.Id));
            Connections imported = lstConnections[0];
            Assert.Equal("Desk", imported.ConnectionName);
            Assert.Equal(DialerConnectionMethod.enTelnetIP, imported.ConnectionMethod);
            Assert.Equal(new[] { VolumeCommandType.enUp, VolumeCommandType.enDown }, imported.LstVolumeControlCommands.ConvertAll(v => v.CmdType));
            // A command containing a comma must keep it after the round trip.
            Assert.Equal("VOL,DOWN", imported.LstVolumeControlCommands[1].VolumeCommandRelease);
            // Custom command ids stay 0 to 4 after import and are not renumbered.
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, imported.LstCustomCommands.ConvertAll(c => c.Id));
            Assert.Equal("EP UA 1 KEY KEY_CALL 555", imported.LstCustomCommands[2].CustomPressCommand);
            Assert.True(imported.LstCustomCommands[2].IsEnabled);
        }

        [Theory]
        [InlineData("1,Anna", "Line 3 has 2 values")]
        [InlineData("1,Anna,,Berg,Anna Berg,,False,0,555,Fax,0,True", "\"Fax\" is not a valid PhoneDesignation1")]
        public void BadContactRowsFailWithAMessage(string sRow, string sMessage)
        {
            string sFile = Path.Combine(_sDir, "bad.csv");
            File.WriteAllText(sFile, "Version,1.0\nId,FirstName,MiddleName,LastName,Name,Company,IsFavorite,CallFrequency,PhoneNumber1,PhoneDesignation1,SpdDial1,IsDefaultNumber1\n" + sRow + "\n");

            Exception ex = Assert.Throws<FormatException>(() => HandlerCSV.ImportContacts(sFile, 0, out List<Contact> lstContacts));

            Assert.Contains(sMessage, ex.Message);
        }
    }
}
