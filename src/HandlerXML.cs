/*
 * Stores connections, contacts, dialer settings and call history as XML files beside the entry
 * executable. Each Save method writes the whole data set with an XmlWriter into a ".tmp" sibling
 * file and then moves it over the target. Each Load method walks the file with a forward-only
 * XmlReader and switches on element names at any depth. It fills a current object and commits it
 * when the next item's start element or the end of the file is reached. Element names must match
 * exactly between each Save and Load pair. Errors are printed to the console and not rethrown.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace LorneDex
{
    /// <summary>
    /// Xml Handler
    /// </summary>
    public static class HandlerXML
    {
        /// <summary>
        /// Xml Connections Start Element
        /// </summary>
        public const string _sConnectionsStartElement = "Connections";

        /// <summary>
        /// Xml Connection Element
        /// </summary>
        public const string _sSingleConnectionStartElement = "Connection";

        /// <summary>
        /// Xml Contacts File Start Element
        /// </summary>
        public const string _sContactsStartElement = "Contacts";

        /// <summary>
        /// Xml Contact File Element
        /// </summary>
        public const string _sSingleContactStartElement = "Contact";

        /// <summary>
        /// Xml Call Hisory Start Element
        /// </summary>
        public const string _sLogHistoryStartElement = "CallLogs";

        /// <summary>
        /// Xml Call History Element
        /// </summary>
        public const string _sSingleLogHistoryStartElement = "CallLog";

        /// <summary>
        /// Save Connections List to Xml
        /// </summary>
        /// <param name="sXMLfile"></param>
        /// <param name="lstConnections"></param>
        public static void SaveConnectionsList(string sXMLfile, List<Connections> lstConnections)
        {
            // Any exception from building the path, writing the file or moving it is printed and
            // dropped, so callers get no signal that a save failed.
            try
            {
                // Files always live beside the entry executable, whatever the current directory
                // is.
                string sFile = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), sXMLfile);
                // The temporary file sits in the same folder as the target, so the final move only
                // has to replace the target by name.
                using (XmlWriter writer = XmlWriter.Create(sFile + ".tmp"))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement(_sConnectionsStartElement);

                    // All child element names below are distinct from each other and from the
                    // names inside VolumeCommand and CustomCommand. This matters because the
                    // loader matches names at any depth. Reusing a name such as Id inside a
                    // command would overwrite the connection's field on load.
                    foreach (Connections cons in lstConnections)
                    {
                        writer.WriteStartElement(_sSingleConnectionStartElement);
                        // Ids are written as decimal text and parsed back with Convert.ToInt32. Id
                        // text that is empty or not a number fails the whole load.
                        writer.WriteElementString("Id", cons.Id.ToString());
                        // A null string property is written as an empty element and reads back as
                        // an empty string, not null. The same holds for every string field in this
                        // file.
                        writer.WriteElementString("ConnectionName", cons.ConnectionName);
                        writer.WriteElementString("ConnectionIP", cons.ConnectionIP);
                        // Enum ToString writes the member name, and the loader compares that text
                        // to enSerial. If enSerial is renamed, previously saved serial connections
                        // load as enTelnetIP.
                        writer.WriteElementString("ConnectionMethod", cons.ConnectionMethod.ToString());
                        // Read back by comparing against enTelco; any other text loads as enVoIP.
                        writer.WriteElementString("PhoneType", cons.PhoneType.ToString());
                        // EPN_Label and Label are element names that differ from the Telco_VoIP
                        // property names; the loader maps them back by element name.
                        writer.WriteElementString("EPN_Label", cons.Telco_VoIP_EPN_Label);
                        writer.WriteElementString("DeviceUserName", cons.DeviceUserName);
                        writer.WriteElementString("DevicePassword", cons.DevicePassword);
                        // bool.ToString yields True or False, and the loader compares that text
                        // case-sensitively against True.
                        writer.WriteElementString("AutoConnectOnStartup", cons.AutoConnect.ToString());
                        writer.WriteElementString("IsEPN", cons.IsEPN.ToString());
                        writer.WriteElementString("Label", cons.Telco_VoIP_Label);
                        writer.WriteElementString("VolumeSliderQueryCurrent", cons.VolumeSliderQueryCurrent);
                        writer.WriteElementString("VolumeSliderQueryMin", cons.VolumeSliderQueryMin);
                        writer.WriteElementString("VolumeSliderQueryMax", cons.VolumeSliderQueryMax);
                        // UseMicroGroup and UseSpeakerGroup are read back with Boolean.Parse,
                        // unlike the other connection flags, so their text must be a valid
                        // boolean.
                        writer.WriteElementString("UseMicroGroup", cons.UseMicroGroup.ToString());
                        writer.WriteElementString("MicroGroupName", cons.MicroGroupName);
                        writer.WriteElementString("UseSpeakerGroup", cons.UseSpeakerGroup.ToString());
                        // This element name is spelled the same way in the loader's case label.
                        // Changing it in only one place drops the value on load.
                        writer.WriteElementString("SpearkerGroupName", cons.SpearkerGroupName);
                        writer.WriteElementString("MutePressCommand", cons.MutePressCommand);
                        writer.WriteElementString("MuteQueryCommand", cons.MuteQueryCommand);
                        // The mute notification elements are named ...NotifyCommand, and the
                        // loader maps them back to the MuteActiveNotification and
                        // MuteInActiveNotification properties.
                        writer.WriteElementString("MuteActiveNotifyCommand", cons.MuteActiveNotification);
                        writer.WriteElementString("MuteInActiveNotifyCommand", cons.MuteInActiveNotification);
                       
                        //Volume commands
                        writer.WriteStartElement("VolumeCommands");
                        // The loader has no case for the VolumeCommands wrapper. It starts a new
                        // command at each VolumeCommand element instead.
                        foreach (VolumeControlCommand vc in cons.LstVolumeControlCommands)
                        {   
                            writer.WriteStartElement("VolumeCommand");
                            // The command type is written by member name. On load, enUp is matched
                            // exactly and every other value becomes enDown.
                            writer.WriteElementString("CommandType", vc.CmdType.ToString());
                            writer.WriteElementString("CommandPress", vc.VolumeCommandPress);
                            writer.WriteElementString("CommandRelease", vc.VolumeCommandRelease);
                            writer.WriteElementString("CommandSliderChangedNotification", vc.VolumeSliderChangedNotification);
                            writer.WriteEndElement();
                        }
                        // Closes VolumeCommands. An empty command list still writes an empty
                        // wrapper, which the loader ignores.
                        writer.WriteEndElement();

                        //Custom commands
                        writer.WriteStartElement("CustomCommands");
                        // Custom commands are written in list order and appended on load in the
                        // same order, so list positions survive a save and reload.
                        foreach (CustomCommand cc in cons.LstCustomCommands)
                        {
                            writer.WriteStartElement("CustomCommand");
                            writer.WriteElementString("CustomCmdId", cc.Id.ToString());
                            writer.WriteElementString("CustomCmdEnable", cc.IsEnabled.ToString());
                            // This flag is read back with Boolean.Parse, which accepts the True
                            // and False written by bool.ToString.
                            writer.WriteElementString("CustomLabel", cc.CustomLabel);
                            writer.WriteElementString("CustomCommandPress", cc.CustomPressCommand);
                            writer.WriteElementString("CustomCommandRelease", cc.CustomReleaseCommand);
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();

                        // WriteEndElement closes the innermost open element, so this call closes
                        // the Connection only because both wrapper elements above have already
                        // been closed.
                        writer.WriteEndElement();
                    }

                    // The using block disposes the writer, which flushes and closes the temporary
                    // file. That must finish before the move can replace the target.
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
                // The file is replaced only once it is wholly written, so a failed write
                // leaves the last saved file as it was.
                File.Move(sFile + ".tmp", sFile, true);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Load Connections List
        /// </summary>
        /// <param name="sXMLfile"></param>
        /// <param name="lstConnections"></param>
        public static void LoadConnectionsList(string sXMLfile, out List<Connections> lstConnections)
        {
            // Assigned before the try, so the out parameter is set on every path. A missing file
            // and a failed parse both give an empty list.
            lstConnections = new List<Connections>();

            // These hold the items currently being filled. A connection, its last volume command
            // and its last custom command stay pending until the next Connection element or the
            // end of the file commits them.
            Connections cons = null;
            VolumeControlCommand vc = null;
            CustomCommand cc = null;

            try
            {
                string sFile = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), sXMLfile);
                // A missing file is not an error; the caller simply gets no connections.
                if (!File.Exists(sFile))
                    return;

                // The using block closes the reader on success and also before the catch below
                // runs.
                using (XmlReader reader = XmlReader.Create(sFile))
                {
                    while (reader.Read())
                    {
                        // IsStartElement moves to the next content node and is true for both start
                        // and empty elements, so text nodes and end tags are passed over.
                        // ReadString consumes an element's text, and the next Read moves past its
                        // end tag.
                        if (reader.IsStartElement())
                        {
                            switch (reader.Name)
                            {
                                #region Timpanogos

                                // Trace with two connections, each holding one volume command. At
                                // the second Connection element, the first connection's command is
                                // still pending in vc. It is added to the first connection before
                                // that connection is stored and a fresh one is started.
                                case _sSingleConnectionStartElement:
                                    // Null only at the first Connection element, when there is
                                    // nothing to commit yet.
                                    if (cons != null)
                                    {
                                        if (vc != null) { cons.LstVolumeControlCommands.Add(vc); vc = null; }
                                        if (cc != null) { cons.LstCustomCommands.Add(cc); cc = null; }
                                        lstConnections.Add(cons);
                                    }
                                    cons = new Connections();
                                    break;

                                case "Id":
                                    // Fields met before any Connection element have no target and
                                    // are skipped. The same guard covers every connection field
                                    // below.
                                    if (cons != null)
                                        cons.Id = Convert.ToInt32(reader.ReadString());
                                    break;

                                case "ConnectionName":
                                    if (cons != null)
                                        cons.ConnectionName = reader.ReadString();
                                    break;

                                case "ConnectionIP":
                                    if (cons != null)
                                        cons.ConnectionIP = reader.ReadString();
                                    break;

                                case "ConnectionMethod":
                                    if (cons != null)
                                        cons.ConnectionMethod = String.Equals(reader.ReadString(), "enSerial") ? DialerConnectionMethod.enSerial : DialerConnectionMethod.enTelnetIP;
                                    break;

                                case "PhoneType":
                                    if (cons != null)
                                        cons.PhoneType = String.Equals(reader.ReadString(), "enTelco") ? DialerPhoneType.enTelco : DialerPhoneType.enVoIP;
                                    break;

                                case "EPN_Label":
                                    if (cons != null)
                                        cons.Telco_VoIP_EPN_Label = reader.ReadString();
                                    break;

                                case "Label":
                                    if (cons != null)
                                        cons.Telco_VoIP_Label = reader.ReadString();
                                    break;

                                case "DeviceUserName":
                                    if (cons != null)
                                        cons.DeviceUserName = reader.ReadString();
                                    break;

                                case "DevicePassword":
                                    if (cons != null)
                                        cons.DevicePassword = reader.ReadString();
                                    break;

                                case "AutoConnectOnStartup":
                                    // Case-sensitive match: True gives true, while true, False or
                                    // empty text all give false without error.
                                    if (cons != null)
                                        cons.AutoConnect = String.Equals(reader.ReadString(), "True");
                                    break;

                                case "IsEPN":
                                    if (cons != null)
                                        cons.IsEPN = String.Equals(reader.ReadString(), "True");
                                    break;

                                case "VolumeSliderQueryCurrent":
                                    if (cons != null)
                                        cons.VolumeSliderQueryCurrent = reader.ReadString();
                                    break;

                                case "VolumeSliderQueryMin":
                                    if (cons != null)
                                        cons.VolumeSliderQueryMin = reader.ReadString();
                                    break;

                                case "VolumeSliderQueryMax":
                                    if (cons != null)
                                        cons.VolumeSliderQueryMax = reader.ReadString();
                                    break;

                                case "UseSpeakerGroup":
                                    // Boolean.Parse ignores letter case and surrounding spaces but
                                    // throws on anything else, such as an empty element. That
                                    // sends the load to the catch below, which returns an empty
                                    // list.
                                    if (cons != null)
                                        cons.UseSpeakerGroup = Boolean.Parse(reader.ReadString());
                                    break;

                                case "SpearkerGroupName":
                                    if (cons != null)
                                        cons.SpearkerGroupName = reader.ReadString();
                                    break;

                                case "UseMicroGroup":
                                    if (cons != null)
                                        cons.UseMicroGroup = Boolean.Parse(reader.ReadString());
                                    break;

                                case "MicroGroupName":
                                    if (cons != null)
                                        cons.MicroGroupName = reader.ReadString();
                                    break;


                                case "MutePressCommand":
                                    if (cons != null)
                                        cons.MutePressCommand = reader.ReadString();
                                    break;

                                case "MuteQueryCommand":
                                    if (cons != null)
                                        cons.MuteQueryCommand = reader.ReadString();
                                    break;

                                case "MuteActiveNotifyCommand":
                                    if (cons != null)
                                        cons.MuteActiveNotification = reader.ReadString();
                                    break;

                                case "MuteInActiveNotifyCommand":
                                    if (cons != null)
                                        cons.MuteInActiveNotification = reader.ReadString();
                                    break;


                                // The previous volume command is stored before a new one replaces
                                // vc. Because the Connection case nulls vc when it commits, a
                                // command from one connection is never added to the next.
                                case "VolumeCommand":
                                    //Subscribe all volume commands
                                    if (vc != null && cons != null)
                                        cons.LstVolumeControlCommands.Add(vc);

                                    vc = new VolumeControlCommand();
                                    break;

                                case "CommandType":
                                    // Unlike the connection fields, these cases have no null
                                    // check. A CommandType element before any VolumeCommand
                                    // throws, and the catch empties the result.
                                    vc.CmdType = String.Equals(reader.ReadString(), "enUp") ? VolumeCommandType.enUp : VolumeCommandType.enDown;
                                    break;

                                case "CommandPress":
                                    vc.VolumeCommandPress = reader.ReadString();
                                    break;

                                case "CommandRelease":
                                    vc.VolumeCommandRelease = reader.ReadString();
                                    break;

                                case "CommandSliderChangedNotification":
                                    vc.VolumeSliderChangedNotification = reader.ReadString();
                                    break;


                                // Works like the volume command case. The previous custom command
                                // goes to the current connection, and the last one waits for the
                                // next Connection element or the end of the file.
                                case "CustomCommand":
                                    //Subscribe the previous custom command
                                    if (cc != null && cons != null)
                                        cons.LstCustomCommands.Add(cc);

                                    cc = new CustomCommand();
                                    break;

                                case "CustomCmdId":
                                    // Convert.ToInt32 throws FormatException on empty text, so a
                                    // custom command with an empty id aborts the whole load.
                                    cc.Id = Convert.ToInt32(reader.ReadString());
                                    break;

                                case "CustomCmdEnable":
                                    cc.IsEnabled = Boolean.Parse(reader.ReadString());
                                    break;

                                case "CustomLabel":
                                    cc.CustomLabel = reader.ReadString();
                                    break;

                                case "CustomCommandPress":
                                    cc.CustomPressCommand = reader.ReadString();
                                    break;

                                case "CustomCommandRelease":
                                    cc.CustomReleaseCommand = reader.ReadString();
                                    break;

                                #endregion Timpanogos

                                default:
                                    break;
                            }
                        }
                    }

                    // At the end of the file, commits the last connection and its pending
                    // commands, since no following Connection element will flush them.
                    if (cons != null)
                    {
                        if (vc != null) { cons.LstVolumeControlCommands.Add(vc); }
                        if (cc != null) { cons.LstCustomCommands.Add(cc); }

                        lstConnections.Add(cons);
                    }
                }
            }
            catch (Exception ex)
            {
                // Partial results are discarded, so a corrupt file looks the same to the caller as
                // a missing one.
                Console.Write(ex.Message);
                lstConnections.Clear();
            }
        }

        /// <summary>
        /// Save Contacts List to Xml File
        /// </summary>
        /// <param name="sXMLfile"></param>
        /// <param name="lstContacts"></param>
        public static void SaveContactList(string sXMLfile, List<Contact> lstContacts)
        {
            // Follows the same temporary-file pattern as SaveConnectionsList.
            try
            {
                string sFile = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), sXMLfile);
                using (XmlWriter writer = XmlWriter.Create(sFile + ".tmp"))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement(_sContactsStartElement);

                    // Only contacts with IsExpanded false are written. Entries with it set to true
                    // are not saved and will not exist after the next load.
                    foreach (Contact c in lstContacts.Where(t => t.IsExpanded == false))
                    {
                        writer.WriteStartElement(_sSingleContactStartElement);
                        // The contact Id is written once; on load it also seeds ParentId.
                        writer.WriteElementString("Id", c.Id.ToString());
                        writer.WriteElementString("FirstName", c.FirstName);
                        writer.WriteElementString("MiddleName", c.MiddleName);
                        writer.WriteElementString("LastName", c.LastName);
                        writer.WriteElementString("Name", c.Name);
                        writer.WriteElementString("Company", c.Company);
                        // IsFavorite is saved per contact, and the loader rebuilds the favorites
                        // list from this flag rather than from a separate stored list.
                        writer.WriteElementString("IsFavorite", c.IsFavorite.ToString());
                        writer.WriteElementString("CallFrequency", c.CallFrequency.ToString());

                        writer.WriteStartElement("PhoneEntries");
                        foreach (PhoneEntry p in c.LstPhoneEntries)
                        {
                            writer.WriteStartElement("PhoneEntry");
                            writer.WriteElementString("PhoneNumber", p.PhoneNumber);
                            // The phone type is stored as its Description text, or as its member
                            // name if it has none, and read back through GetValueFromDescription.
                            // Editing a description therefore makes older files fail to load.
                            writer.WriteElementString("PhoneDesignation", p.EnPhoneType.GetDescription());
                            writer.WriteElementString("SpdDial", p.SpdDial.ToString());
                            // Written with bool.ToString and read back by an exact match on True.
                            writer.WriteElementString("IsDefaultNumber", p.IsDefaultNumber.ToString());
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();

                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
                File.Move(sFile + ".tmp", sFile, true);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Load Contact List
        /// </summary>
        /// <param name="sXMLfile"></param>
        /// <param name="lstContacts"></param>
        /// <param name="lstFavoriteContacts"></param>
        public static void LoadContactList(string sXMLfile, out List<Contact> lstContacts, out List<Contact> lstFavoriteContacts)
        {
            // Both out lists are created up front. The favorites list holds the same Contact
            // instances as lstContacts, not copies.
            lstContacts = new List<Contact>();
            lstFavoriteContacts = new List<Contact>();

            // The pending contact and phone entry are committed the same way as connections: at
            // the next Contact element or at the end of the file.
            Contact c = null;
            PhoneEntry p = null;

            try
            {
                string sFile = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), sXMLfile);
                if (!File.Exists(sFile))
                    return;

                using (XmlReader reader = XmlReader.Create(sFile))
                {
                    while (reader.Read())
                    {
                        if (reader.IsStartElement())
                        {
                            switch (reader.Name)
                            {
                                #region Phone Book

                                case _sSingleContactStartElement:
                                    if (c != null)
                                    {
                                        // The previous contact's last phone entry is still pending
                                        // and must be attached before the contact is stored. p is
                                        // then cleared so the entry cannot be added to the next
                                        // contact.
                                        if (p != null) { c.LstPhoneEntries.Add(p); p = null; }
                                        lstContacts.Add(c);
                                        // Favorite status is decided at commit time, after all of
                                        // the contact's fields, IsFavorite included, have been
                                        // read.
                                        if (c.IsFavorite)
                                            lstFavoriteContacts.Add(c);
                                    }
                                    c = new Contact();
                                    break;

                                case "Id":
                                    if (c != null)
                                    {
                                        c.Id = Convert.ToInt32(reader.ReadString());
                                        // Each loaded contact gets a ParentId equal to its own Id.
                                        c.ParentId = c.Id;
                                    }
                                    break;

                                case "FirstName":
                                    if (c != null)
                                        c.FirstName = reader.ReadString();
                                    break;

                                case "MiddleName":
                                    if (c != null)
                                        c.MiddleName = reader.ReadString();
                                    break;

                                case "LastName":
                                    if (c != null)
                                        c.LastName = reader.ReadString();
                                    break;

                                case "Name":
                                    if (c != null)
                                        c.Name = reader.ReadString();
                                    break;

                                case "Company":
                                    if (c != null)
                                        c.Company = reader.ReadString();
                                    break;

                                case "IsFavorite":
                                    if (c != null)
                                        c.IsFavorite = String.Equals(reader.ReadString(), "True");
                                    break;

                                case "CallFrequency":
                                    // CallFrequency is parsed with Convert.ToInt32. Empty or
                                    // non-numeric text throws, and both lists come back empty.
                                    if (c != null)
                                        c.CallFrequency = Convert.ToInt32(reader.ReadString());
                                    break;

                                // Entries are kept in file order. A PhoneEntry met before any
                                // Contact is not added anywhere, because c is null, and the next
                                // entry replaces it.
                                case "PhoneEntry":
                                    if (p != null && c != null)
                                    {
                                        c.LstPhoneEntries.Add(p);
                                    }
                                    p = new PhoneEntry();
                                    break;

                                case "PhoneNumber":
                                    // Phone entry fields have no null check, so a PhoneNumber
                                    // element outside any PhoneEntry throws and the catch clears
                                    // both lists.
                                    p.PhoneNumber = reader.ReadString();
                                    break;

                                case "PhoneDesignation":
                                    // Designation text that matches no description or member name
                                    // makes GetValueFromDescription throw ArgumentException, which
                                    // empties both lists.
                                    p.EnPhoneType = EnumEx.GetValueFromDescription<PhoneType>(reader.ReadString());
                                    break;

                                case "SpdDial":
                                    // SpdDial must be integer text; otherwise the load fails and
                                    // both lists are cleared.
                                    p.SpdDial = Convert.ToInt32(reader.ReadString());
                                    break;

                                case "IsDefaultNumber":
                                    p.IsDefaultNumber = String.Equals(reader.ReadString(), "True");
                                    break;

                                #endregion Phone Book

                                default:
                                    break;
                            }
                        }
                    }

                    // Commits the final contact, its last phone entry and, if the contact is a
                    // favorite, its entry in the favorites list.
                    if (c != null)
                    {
                        if (p != null) { c.LstPhoneEntries.Add(p); }
                        lstContacts.Add(c);
                        if (c.IsFavorite)
                            lstFavoriteContacts.Add(c);
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods, which print only the message, this prints the whole
                // exception, stack trace included.
                Console.WriteLine(ex);
                lstContacts.Clear();
                lstFavoriteContacts.Clear();
            }
        }

        /// <summary>
        /// Save Dialer Settings
        /// </summary>
        /// <param name="sXMLfile"></param>
        /// <param name="settingsObj"></param>
        public static void SaveDialerSettings(string sXMLfile, GeneralDialerSettings settingsObj)
        {
            // Settings are one flat Settings element with one child per field, so loading needs no
            // pending-object bookkeeping.
            try
            {
                string sFile = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), sXMLfile);
                using (XmlWriter writer = XmlWriter.Create(sFile + ".tmp"))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("Settings");

                    // Enum settings are stored by Description text and parsed back with
                    // GetValueFromDescription. Booleans are stored with ToString and compared
                    // against True on load.
                    writer.WriteElementString("SortPhoneBookEntriesBy", settingsObj.EnSortPhoneBookBy.GetDescription());
                    writer.WriteElementString("ExpandPhoneBookEntries", settingsObj.ExpandPhoneBookEntries.ToString());
                    writer.WriteElementString("DateFormat", settingsObj.EnDateFormat.GetDescription());
                    writer.WriteElementString("TimeFormat", settingsObj.EnTimeFormat.GetDescription());
                    writer.WriteElementString("SortFavoritesEntriesBy", settingsObj.EnSortFavoritesBy.GetDescription());
                    writer.WriteElementString("AutomaticalyManageFavorites", settingsObj.AutomaticalyManageFavorites.ToString());
                    writer.WriteElementString("DefaultHomeScreen", settingsObj.EnDefaultHomeScreen.GetDescription());
                    writer.WriteElementString("KeepFrequentlyNumbers", settingsObj.EnKeepFreqCallsNumbers.GetDescription());
                    writer.WriteElementString("SecurePassword", settingsObj.SecurityPassword);
                    // LangugeId is the element name the loader matches, and it must stay spelled
                    // the same way in both methods.
                    writer.WriteElementString("LangugeId", settingsObj.LanguageID.ToString());
                    writer.WriteElementString("CallForwardingType", settingsObj.EnCallForwardingType.GetDescription());

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
                File.Move(sFile + ".tmp", sFile, true);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// LOad Dialer Settings
        /// </summary>
        /// <param name="sXMLfile"></param>
        /// <param name="settingsObj"></param>
        public static void LoadDialerSettings(string sXMLfile, out GeneralDialerSettings settingsObj)
        {
            // A fresh object with default values is returned if the file is missing. Any element
            // absent from the file leaves its default in place.
            settingsObj = new GeneralDialerSettings();

            try
            {
                string sFile = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), sXMLfile);
                if (!File.Exists(sFile))
                    return;

                using (XmlReader reader = XmlReader.Create(sFile))
                {
                    while (reader.Read())
                    {
                        if (reader.IsStartElement())
                        {
                            // Settings elements can appear in any order, since each case sets one
                            // field on its own.
                            switch (reader.Name)
                            {
                                case "SortPhoneBookEntriesBy":
                                    settingsObj.EnSortPhoneBookBy = EnumEx.GetValueFromDescription<SortPhoneBookBy>(reader.ReadString());
                                    break;

                                case "ExpandPhoneBookEntries":
                                    settingsObj.ExpandPhoneBookEntries = String.Equals(reader.ReadString(), "True");
                                    break;

                                case "DateFormat":
                                    settingsObj.EnDateFormat = EnumEx.GetValueFromDescription<DateFormat>(reader.ReadString());
                                    break;

                                case "TimeFormat":
                                    settingsObj.EnTimeFormat = EnumEx.GetValueFromDescription<TimeFormat>(reader.ReadString());
                                    break;

                                case "SortFavoritesEntriesBy":
                                    // Favorites sorting reuses the SortPhoneBookBy enum, which
                                    // matches how SaveDialerSettings writes EnSortFavoritesBy.
                                    settingsObj.EnSortFavoritesBy = EnumEx.GetValueFromDescription<SortPhoneBookBy>(reader.ReadString());
                                    break;

                                case "AutomaticalyManageFavorites":
                                    settingsObj.AutomaticalyManageFavorites = String.Equals(reader.ReadString(), "True");
                                    break;

                                case "DefaultHomeScreen":
                                    settingsObj.EnDefaultHomeScreen = EnumEx.GetValueFromDescription<DefaultHomeScreen>(reader.ReadString());
                                    break;

                                case "KeepFrequentlyNumbers":
                                    settingsObj.EnKeepFreqCallsNumbers = EnumEx.GetValueFromDescription<KeepFreqCallsNumbers>(reader.ReadString());
                                    break;

                                case "SecurePassword":
                                    settingsObj.SecurityPassword = reader.ReadString();
                                    break;

                                case "LangugeId":
                                    // LanguageID is parsed with Convert.ToInt32, so empty or
                                    // non-numeric text throws into the catch below.
                                    settingsObj.LanguageID = Convert.ToInt32(reader.ReadString());
                                    break;

                                case "CallForwardingType":
                                    settingsObj.EnCallForwardingType = EnumEx.GetValueFromDescription<CallForwardingType>(reader.ReadString());
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Nothing is reset here. Fields read before the failing element keep their loaded
                // values, and the rest keep their defaults. Example: if DateFormat holds unknown
                // text, SortPhoneBookEntriesBy and ExpandPhoneBookEntries, which are written
                // before it, are loaded, and every setting after it stays at its default.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Save Call History
        /// </summary>
        /// <param name="sXMLfile"></param>
        /// <param name="lstCallLogs"></param>
        public static void SaveCallHistory(string sXMLfile, List<LogHistoryEntry> lstCallLogs)
        {
            // Same temporary-file pattern as the other saves, with one CallLog element per entry
            // in list order.
            try
            {
                string sFile = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), sXMLfile);
                using (XmlWriter writer = XmlWriter.Create(sFile + ".tmp"))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement(_sLogHistoryStartElement);

                    foreach (LogHistoryEntry l in lstCallLogs)
                    {
                        writer.WriteStartElement(_sSingleLogHistoryStartElement);
                        writer.WriteElementString("Id", l.Id.ToString());
                        writer.WriteElementString("ContactId", l.ContactId.ToString());
                        writer.WriteElementString("CallerPhoneNumber", l.CallerPhoneNumber);
                        writer.WriteElementString("CallDuration", l.CallDuration.ToString());
                        // Stored by Description text. The loader accepts Incoming in any letter
                        // case before it falls back to the description lookup.
                        writer.WriteElementString("CallHistoryType", l.EnCallHistoryType.GetDescription());
                        // Convert.ToString formats the date with the current culture, and
                        // LoadCallHistory parses it with Convert.ToDateTime under the current
                        // culture. The file therefore reads back as written only when both run
                        // with matching culture settings.
                        writer.WriteElementString("InitiationTime", Convert.ToString(l.DtInitiationtime));
                        writer.WriteElementString("CallNumberFrequency", Convert.ToString(l.CallNumberFrequency));
                        writer.WriteElementString("CallerDisplayName", l.CallerName);
                        writer.WriteElementString("CompanyName", l.CompanyName);
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
                File.Move(sFile + ".tmp", sFile, true);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// LOad Call History To List
        /// </summary>
        /// <param name="sXMLfile"></param>
        /// <param name="lstCallLogs"></param>
        public static void LoadCallHistory(string sXMLfile, out List<LogHistoryEntry> lstCallLogs)
        {
            // Created before the try so the caller always gets a list. Entries are committed one
            // CallLog behind, and the last one is added after the loop.
            lstCallLogs = new List<LogHistoryEntry>();
            LogHistoryEntry l = null;

            try
            {
                string sFile = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), sXMLfile);
                if (!File.Exists(sFile))
                    return;

                using (XmlReader reader = XmlReader.Create(sFile))
                {
                    while (reader.Read())
                    {
                        if (reader.IsStartElement())
                        {
                            switch (reader.Name)
                            {
                                // Each CallLog start commits the previous entry; the first one has
                                // nothing to commit.
                                case _sSingleLogHistoryStartElement:
                                    if (l != null)
                                        lstCallLogs.Add(l);
                                    l = new LogHistoryEntry();
                                    break;

                                case "Id":
                                    // Only Id and ContactId check for a missing CallLog. The other
                                    // cases below use l directly and throw if it is null.
                                    if (l != null)
                                        l.Id = Convert.ToInt32(reader.ReadString());
                                    break;

                                case "ContactId":
                                    if (l != null)
                                        l.ContactId = Convert.ToInt32(reader.ReadString());
                                    break;

                                case "CallHistoryType":
                                    string st = reader.ReadString();
                                    // Incoming in any letter case, such as incoming or INCOMING,
                                    // maps straight to enIncoming. All other text goes to the
                                    // case-sensitive description lookup, which throws when nothing
                                    // matches.
                                    if (string.Compare(st, "Incoming", true) == 0)
                                    {
                                        l.EnCallHistoryType = CallHistoryType.enIncoming;
                                    }
                                    else
                                    {
                                        l.EnCallHistoryType = EnumEx.GetValueFromDescription<CallHistoryType>(st);
                                    }
                                    break;

                                case "CallerPhoneNumber":
                                    l.CallerPhoneNumber = reader.ReadString();
                                    break;

                                case "CallDuration":
                                    // CallDuration and CallNumberFrequency must be integer text;
                                    // otherwise Convert.ToInt32 throws and the whole history load
                                    // is cleared.
                                    l.CallDuration = Convert.ToInt32(reader.ReadString());
                                    break;

                                case "InitiationTime":
                                    // Parses with the current culture, matching the formatting
                                    // used in SaveCallHistory.
                                    l.DtInitiationtime = Convert.ToDateTime(reader.ReadString());
                                    break;

                                case "CallNumberFrequency":
                                    l.CallNumberFrequency = Convert.ToInt32(reader.ReadString());
                                    break;

                                case "CallerDisplayName":
                                    l.CallerName = reader.ReadString();
                                    break;

                                case "CompanyName":
                                    l.CompanyName = reader.ReadString();
                                    break;

                                default:
                                    break;
                            }
                        }
                    }

                    // Commits the final entry, which no later CallLog start would add.
                    if (l != null)
                        lstCallLogs.Add(l);
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
                // Clearing drops entries that were already read, so one bad entry yields an empty
                // history.
                lstCallLogs.Clear();
            }
        }
    }
}
