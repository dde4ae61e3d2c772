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
    public class DataLayerTests : IDisposable
    {
        readonly string _sDir = Directory.CreateTempSubdirectory().FullName;

        public void Dispose() { Directory.Delete(_sDir, true); }

        static PhoneEntry Entry(string sNumber, PhoneType enType, int iSpdDial, bool bDefault)
        {
            PhoneEntry p = new PhoneEntry();
            p.PhoneNumber = sNumber; p.EnPhoneType = enType; p.SpdDial = iSpdDial; p.IsDefaultNumber = bDefault;
            return p;
        }

        [Fact]
        public void ContactsAreSavedAndLoadedWithPhoneEntriesAndFavorites()
        {
            Contact anna = new Contact { Id = 3, FirstName = "Anna", LastName = "Berg", Company = "Acme", IsFavorite = true, CallFrequency = 4 };
            anna.LstPhoneEntries.Add(Entry("555", PhoneType.enMobile, 2, true));
            anna.LstPhoneEntries.Add(Entry("556", PhoneType.enWork, 0, false));
            Contact bo = new Contact { Id = 5, FirstName = "Bo" };
            bo.LstPhoneEntries.Add(Entry("557", PhoneType.enHome, 0, true));
            string sFile = Path.Combine(_sDir, "Contacts.xml");

            HandlerXML.SaveContactList(sFile, new List<Contact> { anna, bo });
            HandlerXML.LoadContactList(sFile, out List<Contact> lstContacts, out List<Contact> lstFavorites);

            // After loading, ParentId equals the Id each contact was saved with: 3 and 5.
            Assert.Equal(new[] { 3, 5 }, lstContacts.ConvertAll(c => c.ParentId));
            // The favorites list must hold the same object as the contact list, not a copy.
            Assert.Same(lstContacts[0], Assert.Single(lstFavorites));
            // Name is never set here, so it is expected to be built from the first and last name.
            Assert.Equal("Anna Berg", lstContacts[0].Name);
            Assert.Equal("Acme", lstContacts[0].Company);
            Assert.Equal(4, lstContacts[0].CallFrequency);
            Assert.Equal(new[] { "555", "556" }, lstContacts[0].LstPhoneEntries.ConvertAll(p => p.PhoneNumber));
            Assert.Equal(PhoneType.enWork, lstContacts[0].LstPhoneEntries[1].EnPhoneType);
            Assert.Equal(2, lstContacts[0].LstPhoneEntries[0].SpdDial);
            Assert.True(lstContacts[0].LstPhoneEntries[0].IsDefaultNumber);
            Assert.Equal("557", Assert.Single(lstContacts[1].LstPhoneEntries).PhoneNumber);
        }

        [Fact]
        public void ConnectionsAreSavedAndLoadedWithTheirCommands()
        {
            HandlerCmdArgs args = new HandlerCmdArgs();
            // "-vdpc" fills the second volume command and "-cust5l" fills the fifth custom
            // command, index 4.
            args.parseCmdArgs(new[] { "-telnet", "10.0.0.5", "-vdpc", "VOL DOWN", "-cust5l", "Door" });
            Connections first = args.ConnectionObj;
            first.Id = 1;
            first.LstCustomCommands[4].IsEnabled = true;
            // The same parser is reused, so each parse must produce a new ConnectionObj. Otherwise
            // the first connection would also turn serial.
            args.parseCmdArgs(new[] { "-serial", "COM3", "-vupc", "VOL UP" });
            Connections second = args.ConnectionObj;
            second.Id = 2;
            string sFile = Path.Combine(_sDir, "Connections.xml");

            HandlerXML.SaveConnectionsList(sFile, new List<Connections> { first, second });
            HandlerXML.LoadConnectionsList(sFile, out List<Connections> lstConnections);

            Assert.Equal(2, lstConnections.Count);
            Assert.Equal(DialerConnectionMethod.enTelnetIP, lstConnections[0].ConnectionMethod);
            Assert.Equal("10.0.0.5", lstConnections[0].ConnectionIP);
            Assert.Equal(DialerConnectionMethod.enSerial, lstConnections[1].ConnectionMethod);
            foreach (Connections cons in lstConnections)
            {
                // Every loaded connection is expected to have two volume commands and five custom
                // commands with ids 0 to 4, whatever was set.
                Assert.Equal(2, cons.LstVolumeControlCommands.Count);
                Assert.Equal(new[] { 0, 1, 2, 3, 4 }, cons.LstCustomCommands.ConvertAll(c => c.Id));
            }
            Assert.Equal(VolumeCommandType.enDown, lstConnections[0].LstVolumeControlCommands[1].CmdType);
            Assert.Equal("VOL DOWN", lstConnections[0].LstVolumeControlCommands[1].VolumeCommandPress);
            Assert.Equal("Door", lstConnections[0].LstCustomCommands[4].CustomLabel);
            Assert.True(lstConnections[0].LstCustomCommands[4].IsEnabled);
            Assert.Equal("VOL UP", lstConnections[1].LstVolumeControlCommands[0].VolumeCommandPress);
        }

        [Fact]
        public void AFailedSaveKeepsTheLastSavedFile()
        {
            Connections desk = new Connections { ConnectionName = "Desk" };
            string sFile = Path.Combine(_sDir, "Connections.xml");

            HandlerXML.SaveConnectionsList(sFile, new List<Connections> { desk });
            // The writer refuses a control character, so this save fails after the first connection.
            HandlerXML.SaveConnectionsList(sFile, new List<Connections> { desk, new Connections { ConnectionName = "Door\u0001" } });
            // The second save is not expected to throw, and it must leave the file from the first
            // save whole, so only "Desk" loads.
            HandlerXML.LoadConnectionsList(sFile, out List<Connections> lstConnections);

            Assert.Equal("Desk", Assert.Single(lstConnections).ConnectionName);
        }

        [Fact]
        public void PhonebookAndFavoritesKeepTheirOwnGroupLetters()
        {
            Contact anna = new Contact { FirstName = "Anna", LastName = "Berg", Company = "Zeta" };

            // With false the letter goes to GroupLetterPhoneBook, from the first name "Anna".
            anna.UpdateContactRepresnting(SortPhoneBookBy.enFirstName, false);
            // With true the letter goes to GroupLetter, from the company "Zeta", and the phonebook
            // letter set above stays "A".
            anna.UpdateContactRepresnting(SortPhoneBookBy.enCompany, true);

            Assert.Equal("A", anna.GroupLetterPhoneBook);
            Assert.Equal("Z", anna.GroupLetter);
        }

        [Fact]
        public void ANumberSetWithoutADefaultEntryGoesToTheNewDefaultEntry()
        {
            Contact anna = new Contact();
            anna.LstPhoneEntries.Add(Entry("555", PhoneType.enWork, 0, false));

            // No entry is the default, so the setter appends a new entry instead of overwriting
            // the work number, and the getter then returns it.
            anna.PhoneNumber = "777";

            Assert.Equal(new[] { "555", "777" }, anna.LstPhoneEntries.ConvertAll(p => p.PhoneNumber));
            Assert.Equal("777", anna.PhoneNumber);
        }

        [Fact]
        public void SettingsAreSavedAndLoaded()
        {
            // Each field gets a value of its own, so a field that save or load drops fails its own
            // assert.
            GeneralDialerSettings settings = new GeneralDialerSettings
            {
                EnSortPhoneBookBy = SortPhoneBookBy.enCompany, ExpandPhoneBookEntries = true, EnDateFormat = DateFormat.enDateFormat3,
                EnTimeFormat = TimeFormat.enTimeFormat4, EnSortFavoritesBy = SortPhoneBookBy.enLastName, AutomaticalyManageFavorites = true,
                EnDefaultHomeScreen = DefaultHomeScreen.enScreenCallLog, EnKeepFreqCallsNumbers = KeepFreqCallsNumbers.enTwenty,
                SecurityPassword = "1234", LanguageID = 2, EnCallForwardingType = CallForwardingType.enOnBusy
            };
            string sFile = Path.Combine(_sDir, "DialerSettings.xml");

            HandlerXML.SaveDialerSettings(sFile, settings);
            HandlerXML.LoadDialerSettings(sFile, out GeneralDialerSettings loaded);

            Assert.Equal(SortPhoneBookBy.enCompany, loaded.EnSortPhoneBookBy);
            Assert.True(loaded.ExpandPhoneBookEntries);
            Assert.Equal(DateFormat.enDateFormat3, loaded.EnDateFormat);
            Assert.Equal(TimeFormat.enTimeFormat4, loaded.EnTimeFormat);
            Assert.Equal(SortPhoneBookBy.enLastName, loaded.EnSortFavoritesBy);
            Assert.True(loaded.AutomaticalyManageFavorites);
            Assert.Equal(DefaultHomeScreen.enScreenCallLog, loaded.EnDefaultHomeScreen);
            Assert.Equal(KeepFreqCallsNumbers.enTwenty, loaded.EnKeepFreqCallsNumbers);
            Assert.Equal("1234", loaded.SecurityPassword);
            Assert.Equal(2, loaded.LanguageID);
            Assert.Equal(CallForwardingType.enOnBusy, loaded.EnCallForwardingType);
        }

        [Fact]
        public void CallHistoryIsSavedAndLoaded()
        {
            // The time has whole seconds only, so an exact compare after loading is expected to
            // pass.
            DateTime dt = new DateTime(2026, 3, 4, 15, 6, 7);
            LogHistoryEntry missed = new LogHistoryEntry { Id = 1, ContactId = 3, CallerPhoneNumber = "555", CallDuration = 0, EnCallHistoryType = CallHistoryType.enMissed,
                DtInitiationtime = dt, CallNumberFrequency = 2, CallerName = "Anna", CompanyName = "Acme" };
            // This entry leaves ContactId and the names unset, so unset fields must also survive a
            // save and load.
            LogHistoryEntry received = new LogHistoryEntry { Id = 2, CallDuration = 90, EnCallHistoryType = CallHistoryType.enIncoming, DtInitiationtime = dt };
            string sFile = Path.Combine(_sDir, "CallHistory.xml");

            HandlerXML.SaveCallHistory(sFile, new List<LogHistoryEntry> { missed, received });
            HandlerXML.LoadCallHistory(sFile, out List<LogHistoryEntry> lstLogs);

            Assert.Equal(2, lstLogs.Count);
            Assert.Equal(3, lstLogs[0].ContactId);
            Assert.Equal("555", lstLogs[0].CallerPhoneNumber);
            Assert.Equal(CallHistoryType.enMissed, lstLogs[0].EnCallHistoryType);
            Assert.Equal(dt, lstLogs[0].DtInitiationtime);
            Assert.Equal(2, lstLogs[0].CallNumberFrequency);
            Assert.Equal("Anna", lstLogs[0].CallerName);
            Assert.Equal("Acme", lstLogs[0].CompanyName);
            Assert.Equal(CallHistoryType.enIncoming, lstLogs[1].EnCallHistoryType);
            Assert.Equal(90, lstLogs[1].CallDuration);
        }

        [Fact]
        public void MissingFilesLoadAsEmptyListsAndDefaultSettings()
        {
            // One missing path serves all four loaders, and none of them is expected to throw.
            string sMissing = Path.Combine(_sDir, "missing.xml");

            HandlerXML.LoadContactList(sMissing, out List<Contact> lstContacts, out List<Contact> lstFavorites);
            HandlerXML.LoadConnectionsList(sMissing, out List<Connections> lstConnections);
            HandlerXML.LoadCallHistory(sMissing, out List<LogHistoryEntry> lstLogs);
            HandlerXML.LoadDialerSettings(sMissing, out GeneralDialerSettings settings);

            Assert.Empty(lstContacts);
            Assert.Empty(lstFavorites);
            Assert.Empty(lstConnections);
            Assert.Empty(lstLogs);
            // With no file, the settings load with their defaults: sort by first name and a null
            // password.
            Assert.Equal(SortPhoneBookBy.enFirstName, settings.EnSortPhoneBookBy);
            Assert.Null(settings.SecurityPassword);
        }

        [Fact]
        public void IdleIsNotACallInProgress()
        {
            ActiveCall call = new ActiveCall();

            // Idle must not count as a call in progress, while active does.
            call.EnLinePartyState = LinePartyState.enIDLE;
            Assert.False(call.IsCallInProgress());
            call.EnLinePartyState = LinePartyState.enACTIVE;
            Assert.True(call.IsCallInProgress());
        }
    }
}
