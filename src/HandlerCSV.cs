using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

[assembly: InternalsVisibleTo("LorneDex.Tests")]

namespace LorneDex
{
    /// <summary>
    /// Csv Handler. A file holds a "Version" line, a header line with the column names (the
    /// element names HandlerXML stores) and one line per contact or connection. Numbered groups
    /// of columns hold the phone entries, volume commands and custom commands. Bad input throws
    /// with a message that names the line and the column.
    /// </summary>
    public static class HandlerCSV
    {
        /// <summary>
        /// Import Contacts from Csv. Imported contacts get the Ids after iLastId.
        /// </summary>
        public static void ImportContacts(string sFileName, int iLastId, out List<Contact> lstContacts)
        {
            lstContacts = new List<Contact>();

            string[] asHeader;
            List<string[]> lstRows = ReadFile(sFileName, out asHeader);

            for (int i = 0; i < lstRows.Count; i++)
            {
                string[] asRow = lstRows[i];
                int iLine = i + 3;
                Contact c = new Contact();
                // The Id column in the file is never read. With iLastId 10 and three rows, the
                // contacts get Ids 11, 12 and 13.
                c.Id = ++iLastId;
                // Every imported contact is its own parent.
                c.ParentId = c.Id;
                c.FirstName = Field(asHeader, asRow, iLine, "FirstName", s => s);
                c.MiddleName = Field(asHeader, asRow, iLine, "MiddleName", s => s);
                c.LastName = Field(asHeader, asRow, iLine, "LastName", s => s);
                c.Name = Field(asHeader, asRow, iLine, "Name", s => s);
                c.Company = Field(asHeader, asRow, iLine, "Company", s => s);
                c.IsFavorite = Field(asHeader, asRow, iLine, "IsFavorite", Boolean.Parse);
                c.CallFrequency = Field(asHeader, asRow, iLine, "CallFrequency", Convert.ToInt32);

                // A group with neither number nor designation is an unused one.
                for (int n = 1; Array.IndexOf(asHeader, "PhoneNumber" + n) >= 0; n++)
                {
                    // Groups are read from 1 upward until a PhoneNumber column is missing, so a
                    // gap in the numbering ends the reading. A group that has PhoneNumber but no
                    // PhoneDesignation column throws.
                    string sNumber = Field(asHeader, asRow, iLine, "PhoneNumber" + n, s => s);
                    string sDesignation = Field(asHeader, asRow, iLine, "PhoneDesignation" + n, s => s);
                    // The blank groups WriteContacts pads with are skipped here, so a contact
                    // keeps its own number of entries after a round trip.
                    if (sNumber.Length == 0 && sDesignation.Length == 0)
                        continue;

                    PhoneEntry p = new PhoneEntry();
                    p.PhoneNumber = sNumber;
                    // The designation is matched by its description text, the same text
                    // GetDescription writes on export.
                    p.EnPhoneType = Field(asHeader, asRow, iLine, "PhoneDesignation" + n, EnumEx.GetValueFromDescription<PhoneType>);
                    p.SpdDial = Field(asHeader, asRow, iLine, "SpdDial" + n, Convert.ToInt32);
                    p.IsDefaultNumber = Field(asHeader, asRow, iLine, "IsDefaultNumber" + n, Boolean.Parse);
                    c.LstPhoneEntries.Add(p);
                }

                lstContacts.Add(c);
            }
        }

        /// <summary>
        /// Export Contacts to a Csv file the user picks. Returns false when the user cancels.
        /// </summary>
        public static bool ExportContacts(string sVersion, List<Contact> lstContacts)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "CSV files (*.txt;*.csv)|*.txt;*.csv";
            dlg.AddExtension = true;
            dlg.DefaultExt = "csv";

            if (dlg.ShowDialog() != true)
                return false;

            WriteContacts(dlg.FileName, sVersion, lstContacts);
            return true;
        }

        /// <summary>
        /// Writes the contacts that are not expanded entries, as SaveContactList does.
        /// </summary>
        internal static void WriteContacts(string sFileName, string sVersion, List<Contact> lstContacts)
        {
            // Expanded entries are left out, so only the contacts they belong to are written.
            List<Contact> lstReal = lstContacts.Where(t => t.IsExpanded == false).ToList();
            // One column group per entry of the contact with the most entries. For example,
            // contacts with 1 and 3 entries give 3 groups, which is 12 phone columns. An empty
            // list gives no groups and only the eight fixed columns.
            int iGroups = lstReal.Count > 0 ? lstReal.Max(t => t.LstPhoneEntries.Count) : 0;

            List<string> lstHeader = new List<string> { "Id", "FirstName", "MiddleName", "LastName", "Name", "Company", "IsFavorite", "CallFrequency" };
            for (int n = 1; n <= iGroups; n++)
                lstHeader.AddRange(new string[] { "PhoneNumber" + n, "PhoneDesignation" + n, "SpdDial" + n, "IsDefaultNumber" + n });

            StringBuilder sb = new StringBuilder();
            WriteLine(sb, new string[] { "Version", sVersion });
            WriteLine(sb, lstHeader);

            foreach (Contact c in lstReal)
            {
                // The Id is written but import gives new Ids.
                List<string> lstValues = new List<string> { c.Id.ToString(), c.FirstName, c.MiddleName, c.LastName, c.Name, c.Company, c.IsFavorite.ToString(), c.CallFrequency.ToString() };
                for (int n = 0; n < iGroups; n++)
                {
                    if (n < c.LstPhoneEntries.Count)
                    {
                        PhoneEntry p = c.LstPhoneEntries[n];
                        lstValues.AddRange(new string[] { p.PhoneNumber, p.EnPhoneType.GetDescription(), p.SpdDial.ToString(), p.IsDefaultNumber.ToString() });
                    }
                    else
                    {
                        // The padding keeps every row as long as the header, which ReadFile
                        // requires.
                        lstValues.AddRange(new string[] { "", "", "", "" });
                    }
                }
                WriteLine(sb, lstValues);
            }

            // The file is written as UTF-8 without a byte order mark.
            File.WriteAllText(sFileName, sb.ToString());
        }

        /// <summary>
        /// Import Connections from Csv. Each gets the next Id after iLastId, two volume commands
        /// (up, then down) and five custom commands with Ids 0 to 4.
        /// </summary>
        public static void ImportConnections(string sFileName, int iLastId, out List<Connections> lstConnections)
        {
            lstConnections = new List<Connections>();

            string[] asHeader;
            List<string[]> lstRows = ReadFile(sFileName, out asHeader);

            for (int i = 0; i < lstRows.Count; i++)
            {
                string[] asRow = lstRows[i];
                int iLine = i + 3;
                Connections cons = new Connections();
                cons.Id = ++iLastId;
                cons.ConnectionName = Field(asHeader, asRow, iLine, "ConnectionName", s => s);
                cons.ConnectionIP = Field(asHeader, asRow, iLine, "ConnectionIP", s => s);
                // Enum.Parse is case-sensitive and takes the names ToString writes on export. It
                // also accepts a numeric value.
                cons.ConnectionMethod = Field(asHeader, asRow, iLine, "ConnectionMethod", s => (DialerConnectionMethod)Enum.Parse(typeof(DialerConnectionMethod), s));
                cons.PhoneType = Field(asHeader, asRow, iLine, "PhoneType", s => (DialerPhoneType)Enum.Parse(typeof(DialerPhoneType), s));
                cons.Telco_VoIP_EPN_Label = Field(asHeader, asRow, iLine, "EPN_Label", s => s);
                cons.DeviceUserName = Field(asHeader, asRow, iLine, "DeviceUserName", s => s);
                cons.DevicePassword = Field(asHeader, asRow, iLine, "DevicePassword", s => s);
                cons.AutoConnect = Field(asHeader, asRow, iLine, "AutoConnectOnStartup", Boolean.Parse);
                cons.IsEPN = Field(asHeader, asRow, iLine, "IsEPN", Boolean.Parse);
                cons.Telco_VoIP_Label = Field(asHeader, asRow, iLine, "Label", s => s);
                cons.VolumeSliderQueryCurrent = Field(asHeader, asRow, iLine, "VolumeSliderQueryCurrent", s => s);
                cons.VolumeSliderQueryMin = Field(asHeader, asRow, iLine, "VolumeSliderQueryMin", s => s);
                cons.VolumeSliderQueryMax = Field(asHeader, asRow, iLine, "VolumeSliderQueryMax", s => s);
                cons.UseMicroGroup = Field(asHeader, asRow, iLine, "UseMicroGroup", Boolean.Parse);
                cons.MicroGroupName = Field(asHeader, asRow, iLine, "MicroGroupName", s => s);
                cons.UseSpeakerGroup = Field(asHeader, asRow, iLine, "UseSpeakerGroup", Boolean.Parse);
                cons.SpearkerGroupName = Field(asHeader, asRow, iLine, "SpearkerGroupName", s => s);
                cons.MutePressCommand = Field(asHeader, asRow, iLine, "MutePressCommand", s => s);
                cons.MuteQueryCommand = Field(asHeader, asRow, iLine, "MuteQueryCommand", s => s);
                cons.MuteActiveNotification = Field(asHeader, asRow, iLine, "MuteActiveNotifyCommand", s => s);
                cons.MuteInActiveNotification = Field(asHeader, asRow, iLine, "MuteInActiveNotifyCommand", s => s);

                for (int n = 1; n <= 2; n++)
                {
                    VolumeControlCommand vc = new VolumeControlCommand();
                    // Group 1 is up and group 2 is down, matching list indexes 0 and 1 in
                    // ExportConnections.
                    vc.CmdType = n == 1 ? VolumeCommandType.enUp : VolumeCommandType.enDown;
                    vc.VolumeCommandPress = Field(asHeader, asRow, iLine, "CommandPress" + n, s => s);
                    vc.VolumeCommandRelease = Field(asHeader, asRow, iLine, "CommandRelease" + n, s => s);
                    vc.VolumeSliderChangedNotification = Field(asHeader, asRow, iLine, "CommandSliderChangedNotification" + n, s => s);
                    cons.LstVolumeControlCommands.Add(vc);
                }

                for (int n = 1; n <= 5; n++)
                {
                    CustomCommand cc = new CustomCommand();
                    // Custom command Ids are 0 to 4, the list index that export uses for groups 1
                    // to 5.
                    cc.Id = n - 1;
                    cc.IsEnabled = Field(asHeader, asRow, iLine, "CustomCmdEnable" + n, Boolean.Parse);
                    cc.CustomLabel = Field(asHeader, asRow, iLine, "CustomLabel" + n, s => s);
                    cc.CustomPressCommand = Field(asHeader, asRow, iLine, "CustomCommandPress" + n, s => s);
                    cc.CustomReleaseCommand = Field(asHeader, asRow, iLine, "CustomCommandRelease" + n, s => s);
                    cons.LstCustomCommands.Add(cc);
                }

                lstConnections.Add(cons);
            }
        }

        /// <summary>
        /// Export Connections to Csv. Volume groups 1 and 2 are list indexes 0 (up) and 1 (down),
        /// custom groups 1 to 5 are indexes 0 to 4; missing ones are written blank.
        /// </summary>
        public static void ExportConnections(string sFileName, string sVersion, List<Connections> lstConnections)
        {
            List<string> lstHeader = new List<string> { "Id", "ConnectionName", "ConnectionIP", "ConnectionMethod", "PhoneType", "EPN_Label",
                "DeviceUserName", "DevicePassword", "AutoConnectOnStartup", "IsEPN", "Label", "VolumeSliderQueryCurrent", "VolumeSliderQueryMin",
                "VolumeSliderQueryMax", "UseMicroGroup", "MicroGroupName", "UseSpeakerGroup", "SpearkerGroupName", "MutePressCommand",
                "MuteQueryCommand", "MuteActiveNotifyCommand", "MuteInActiveNotifyCommand" };
            for (int n = 1; n <= 2; n++)
                lstHeader.AddRange(new string[] { "CommandPress" + n, "CommandRelease" + n, "CommandSliderChangedNotification" + n });
            for (int n = 1; n <= 5; n++)
                lstHeader.AddRange(new string[] { "CustomCmdEnable" + n, "CustomLabel" + n, "CustomCommandPress" + n, "CustomCommandRelease" + n });

            StringBuilder sb = new StringBuilder();
            WriteLine(sb, new string[] { "Version", sVersion });
            WriteLine(sb, lstHeader);

            foreach (Connections cons in lstConnections)
            {
                List<string> lstValues = new List<string> { cons.Id.ToString(), cons.ConnectionName, cons.ConnectionIP, cons.ConnectionMethod.ToString(),
                    cons.PhoneType.ToString(), cons.Telco_VoIP_EPN_Label, cons.DeviceUserName, cons.DevicePassword, cons.AutoConnect.ToString(),
                    cons.IsEPN.ToString(), cons.Telco_VoIP_Label, cons.VolumeSliderQueryCurrent, cons.VolumeSliderQueryMin, cons.VolumeSliderQueryMax,
                    cons.UseMicroGroup.ToString(), cons.MicroGroupName, cons.UseSpeakerGroup.ToString(), cons.SpearkerGroupName, cons.MutePressCommand,
                    cons.MuteQueryCommand, cons.MuteActiveNotification, cons.MuteInActiveNotification };

                for (int n = 0; n < 2; n++)
                {
                    // A missing volume command is written from a new VolumeControlCommand, so the
                    // row keeps three values per group.
                    VolumeControlCommand vc = n < cons.LstVolumeControlCommands.Count ? cons.LstVolumeControlCommands[n] : new VolumeControlCommand();
                    lstValues.AddRange(new string[] { vc.VolumeCommandPress, vc.VolumeCommandRelease, vc.VolumeSliderChangedNotification });
                }
                for (int n = 0; n < 5; n++)
                {
                    CustomCommand cc = n < cons.LstCustomCommands.Count ? cons.LstCustomCommands[n] : new CustomCommand();
                    lstValues.AddRange(new string[] { cc.IsEnabled.ToString(), cc.CustomLabel, cc.CustomPressCommand, cc.CustomReleaseCommand });
                }
                WriteLine(sb, lstValues);
            }

            File.WriteAllText(sFileName, sb.ToString());
        }

        /// <summary>
        /// Writes one line; values with commas, quotes or line breaks are quoted.
        /// </summary>
        static void WriteLine(StringBuilder sb, IEnumerable<string> lstValues)
        {
            // A null value is written as empty. A value such as He said "hi", is written as "He
            // said ""hi""," and ReadFile turns it back into the same text.
            sb.AppendLine(String.Join(",", lstValues.Select(s => s == null ? "" :
                s.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + s.Replace("\"", "\"\"") + "\"" : s)));
        }

        /// <summary>
        /// Reads a file written by the exports: checks the Version line and returns the data lines,
        /// each as long as the header.
        /// </summary>
        static List<string[]> ReadFile(string sFileName, out string[] asHeader)
        {
            string sText = File.ReadAllText(sFileName);
            List<string[]> lstLines = new List<string[]>();
            List<string> lstFields = new List<string>();
            StringBuilder sb = new StringBuilder();
            bool bQuoted = false;

            // The loop runs one step past the end and reads a line break there, so a last line
            // without a trailing break is still kept.
            for (int i = 0; i <= sText.Length; i++)
            {
                char ch = i < sText.Length ? sText[i] : '\n';
                if (bQuoted)
                {
                    if (ch != '"') sb.Append(ch);
                    else if (i + 1 < sText.Length && sText[i + 1] == '"') { sb.Append('"'); i++; }
                    else bQuoted = false;
                }
                else if (ch == '"') bQuoted = true;
                else if (ch == ',') { lstFields.Add(sb.ToString()); sb.Clear(); }
                else if (ch == '\n')
                {
                    lstFields.Add(sb.ToString()); sb.Clear();
                    // Blank lines are skipped.
                    if (lstFields.Count > 1 || lstFields[0].Length > 0)
                        lstLines.Add(lstFields.ToArray());
                    lstFields.Clear();
                }
                else if (ch != '\r') sb.Append(ch);
            }

            if (bQuoted)
                throw new FormatException(String.Format("{0} ends inside a quoted value.", sFileName));
            // Only the first field of the Version line is checked. The version value itself is not
            // compared.
            if (lstLines.Count < 2 || lstLines[0][0] != "Version")
                throw new FormatException(String.Format("{0} does not start with a Version line and a header line.", sFileName));

            asHeader = lstLines[1];
            List<string[]> lstRows = lstLines.Skip(2).ToList();
            for (int i = 0; i < lstRows.Count; i++)
            {
                // Every data row must have exactly as many fields as the header, counted per
                // non-blank line.
                if (lstRows[i].Length != asHeader.Length)
                    throw new FormatException(String.Format("Line {0} has {1} values, the header has {2}.", i + 3, lstRows[i].Length, asHeader.Length));
            }
            return lstRows;
        }

        /// <summary>
        /// Converts the value of one column; a missing column or a bad value throws.
        /// </summary>
        static T Field<T>(string[] asHeader, string[] asRow, int iLine, string sColumn, Func<string, T> convert)
        {
            int i = Array.IndexOf(asHeader, sColumn);
            if (i < 0)
                throw new FormatException(String.Format("The column {0} is missing.", sColumn));
            try
            {
                // Any exception from the conversion becomes a FormatException naming the line and
                // the column. The original exception is not kept.
                return convert(asRow[i]);
            }
            catch (Exception)
            {
                throw new FormatException(String.Format("Line {0}: \"{1}\" is not a valid {2}.", iLine, asRow[i], sColumn));
            }
        }
    }
}
