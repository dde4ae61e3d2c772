/*
 * Builds and displays the contact lists in the main window: the phone book, the favorites and the
 * call log, plus the sort order of the connection lists. CreateExpandedContactsList adds derived
 * rows for extra phone numbers into the phone book list itself. CreateAutomanegedContactList fills
 * favorites either from the most-called placed numbers or from contacts flagged as favorite.
 * FillAllContactsList runs both before binding, then UpdateFavouritesListView and
 * UpdatePhoneBookListView regroup, sort and filter each list's default collection view whenever a
 * sort combo changes or a contact is edited. The shared lists (_lstPhoneBookContacts,
 * _lstFavoriteContacts, _lstExpandedContacts, _lstAutoManagedContacts, _lstCallHistory) are
 * cleared and rebuilt on each pass rather than patched.
 */
using LorneDex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LorneDex
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Maps a DateFormat choice to a .NET custom date pattern. Any value without a case returns
        /// the empty string. Each pattern ends with a space, so appending a pattern from
        /// GenerateTimeFormat gives a date and time pattern with a separator already in place.
        /// </summary>
        private string GenerateDateFormat(DateFormat dateFormate)
        {
            string sFormate = "";

            switch (dateFormate)
            {
                case DateFormat.enDateFormat1:
                    // dddd and MMMM give the full weekday and month names of the current culture,
                    // so the text is localized even though the pattern is fixed.
                    sFormate = "dddd, MMMM dd, yyyy ";
                    return sFormate;
                case DateFormat.enDateFormat2:
                    sFormate = "dddd, dd MMMM, yyyy ";
                    return sFormate;
                case DateFormat.enDateFormat3:
                    // In a custom pattern, '/' is the culture's date separator, not a literal
                    // slash, so this can render with dots or dashes under some cultures.
                    sFormate = "dd/MM/yyyy ";
                    return sFormate;
                case DateFormat.enDateFormat4:
                    sFormate = "dd/MM/yy ";
                    return sFormate;
                case DateFormat.enDateFormat5:
                    sFormate = "MM/dd/yyyy ";
                    return sFormate;
                case DateFormat.enDateFormat6:
                    sFormate = "MM/dd/yy ";
                    return sFormate;
                default:
                    break;
            }

            return sFormate;
        }

        /// <summary>
        /// Maps a TimeFormat choice to a time pattern. hh is the 12-hour clock with tt as the AM/PM
        /// designator, and HH is the 24-hour clock. For 14:05, enTimeFormat1 gives "02:05 PM" in an
        /// English culture and enTimeFormat3 gives "14:05". Unknown values return the empty string.
        /// </summary>
        private string GenerateTimeFormat(TimeFormat timeFormat)
        {
            string sFormat = "";

            switch (timeFormat)
            {
                case TimeFormat.enTimeFormat1:
                    sFormat += "hh:mm tt";
                    break;
                case TimeFormat.enTimeFormat2:
                    sFormat += "hh:mm:ss tt";
                    break;
                case TimeFormat.enTimeFormat3:
                    sFormat += "HH:mm";
                    break;
                case TimeFormat.enTimeFormat4:
                    sFormat += "HH:mm:ss";
                    break;
                default:
                    break;
            }
            return sFormat;
        }

        /// <summary>
        /// Rebuilds the derived phone book rows that give each non-default number of a multi-number
        /// contact its own line, then saves the contacts. Pass DoUpdateListView as true only once
        /// lstviewPhoneBook is bound, because the refresh step reads the sort combo and re-sorts
        /// the bound view.
        /// </summary>
        private void CreateExpandedContactsList(bool DoUpdateListView)
        {
            try
            {
                _lstExpandedContacts.Clear();
                // Derived rows from the previous run are stripped from the phone book before
                // rebuilding. Without this, each call would add another copy. This is also the
                // step that removes them once the ExpandPhoneBookEntries setting is turned off.
                _lstPhoneBookContacts.RemoveAll(item => item.IsExpanded == true);

                if (_Settings.ExpandPhoneBookEntries)
                {
                    foreach (Contact contact in _lstPhoneBookContacts)
                    {
                        // A contact with a single number gets no derived row. Its number is shown
                        // on the contact itself.
                        if (contact.LstPhoneEntries.Count > 1)
                        {
                            for (int i = 0; i < contact.LstPhoneEntries.Count; i++)
                            {
                                // The default number stays with the original contact, so only the
                                // other entries become rows. The index i counts all entries, so
                                // the default one still uses up an index.
                                if (!contact.LstPhoneEntries[i].IsDefaultNumber)
                                {
                                    Contact tmpContact = new Contact();
                                    tmpContact.IsExpanded = true;
                                    // The entry index is appended to the names to tell sibling
                                    // rows apart. For "Ann" "Lee" with entries [default, mobile,
                                    // work], the rows are "Ann1 Lee1" and "Ann2 Lee2".
                                    tmpContact.FirstName = contact.FirstName + i.ToString();
                                    tmpContact.LastName = contact.LastName + i.ToString();
                                    tmpContact.MiddleName = contact.MiddleName;
                                    tmpContact.Company = contact.Company;
                                    tmpContact.CallFrequency = contact.CallFrequency;
                                    tmpContact.PhoneNumber = contact.LstPhoneEntries[i].PhoneNumber;
                                    tmpContact.PhoneDesignation = contact.LstPhoneEntries[i].EnPhoneType.GetDescription();
                                    // ParentId ties the row back to its source contact.
                                    // UpdatePhoneBookListView uses ParentId and then IsExpanded as
                                    // tie-break sort keys. Ascending IsExpanded puts false before
                                    // true, so when the earlier keys are equal the original
                                    // contact comes before its derived rows.
                                    tmpContact.ParentId = contact.Id;

                                    _lstExpandedContacts.Add(tmpContact);
                                }
                            }
                        }
                    }

                    if (_lstExpandedContacts.Count > 0)
                    {
                        // The derived rows go at the end of the underlying list. Their on-screen
                        // position comes entirely from the view's sort descriptions.
                        _lstPhoneBookContacts.AddRange(_lstExpandedContacts);
                    }
                }

                // Saving happens on every call, including when expansion is off or no rows were
                // produced.
                SaveContactsXML(GetDefaultDirectory());

                if (DoUpdateListView)
                {
                    lstviewPhoneBook.Items.Refresh();
                    // The current sort selection is reapplied so the refreshed list keeps the
                    // user's chosen order.
                    SortEntry sortEntry = sortPhoneBookListView.SelectedItem as SortEntry;
                    UpdatePhoneBookListView(sortEntry.Id);
                }
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed. The phone book may then be left with the old
                // rows removed and the new ones not yet added.
                _logger.LogException(e);
            }
        }

        /// <summary>
        /// Rebuilds the favorites list from scratch. It has two sources depending on the
        /// AutomaticalyManageFavorites setting: the most frequently dialed numbers, or the phone
        /// book contacts marked IsFavorite. Like CreateExpandedContactsList, pass true only after
        /// lstviewFavorites is bound.
        /// </summary>
        private void CreateAutomanegedContactList(bool DoUpdateFavoritesListView)
        {
            try
            {
                _lstAutoManagedContacts.Clear();
                // Both lists are emptied first. In either mode _lstFavoriteContacts ends up
                // holding only what this call adds.
                _lstFavoriteContacts.Clear();

                if (_Settings.AutomaticalyManageFavorites)
                {
                    // In automatic mode the favorites are derived from call history, so adding
                    // them by hand is disabled.
                    btnFavoritesAdd.IsEnabled = false;
                    // Only placed calls count toward frequency. Received and other history types
                    // are ignored.
                    List<LogHistoryEntry> lstCallHisotryOnlyPlaceType = _lstCallHistory.Where(x => x.EnCallHistoryType == CallHistoryType.enPlaced).ToList();
                    // Takes the last 100 placed entries in list order, groups them by number,
                    // counts each group and orders by count descending. With 150 placed calls,
                    // Skip(50) keeps entries 50 to 149. Math.Max keeps the skip at 0 when there
                    // are fewer than 100. If number A appears 7 times and B 3 times, A comes
                    // first.
                    List<KeyValuePair<string, int>> lstTrimmedMostCalled = lstCallHisotryOnlyPlaceType.Skip(Math.Max(0, lstCallHisotryOnlyPlaceType.Count() - 100)).GroupBy(x => x.CallerPhoneNumber).Select(g => new { Phone = g.Key, CountOfPGroup = g.Count() }).ToList().ToDictionary(x => x.Phone, x => x.CountOfPGroup).ToList().OrderByDescending(x => x.Value).ToList();

                    // Converts the KeepFreqCallsNumbers setting into a cap on how many favorites
                    // are produced. Any value without a case falls back to 5.
                    int iNumberToShowOnFavorites = 5;
                    switch (_Settings.EnKeepFreqCallsNumbers)
                    {
                        case KeepFreqCallsNumbers.enFive:
                            iNumberToShowOnFavorites = 5;
                            break;
                        case KeepFreqCallsNumbers.enTen:
                            iNumberToShowOnFavorites = 10;
                            break;
                        case KeepFreqCallsNumbers.enFifteen:
                            iNumberToShowOnFavorites = 15;
                            break;
                        case KeepFreqCallsNumbers.enTwenty:
                            iNumberToShowOnFavorites = 20;
                            break;
                        case KeepFreqCallsNumbers.enTwentyFive:
                            iNumberToShowOnFavorites = 25;
                            break;
                        default:
                            iNumberToShowOnFavorites = 5;
                            break;
                    }

                    // iCounter starts at 1 and rises once per pair examined, so at most
                    // iNumberToShowOnFavorites pairs are turned into contacts, taken from the
                    // highest counts down.
                    int iCounter = 1;
                    foreach (KeyValuePair<string, int> pair in lstTrimmedMostCalled)
                    {
                        if (iCounter > iNumberToShowOnFavorites)
                        {
                            break;
                        }

                        // Every key came from this same placed-call list, so a match always
                        // exists. FindIndex returns the earliest placed call to that number in the
                        // whole list, which may lie before the 100-entry window. That entry's
                        // ContactId decides whether the number is shown under a contact's name.
                        int iIndexInCallHistory = lstCallHisotryOnlyPlaceType.FindIndex(x => x.CallerPhoneNumber == pair.Key);
                        if (iIndexInCallHistory >= 0)
                        {
                            LogHistoryEntry callHistoryItem = lstCallHisotryOnlyPlaceType[iIndexInCallHistory]; 

                            Contact contact = new Contact();
                            // The IsAutomanagedFavorite flag marks the row as generated rather
                            // than one of the user's own contacts.
                            contact.IsAutomanagedFavorite = true;

                            // A ContactId of -1 marks a call with no phonebook contact, and that
                            // call is shown by its bare number as "Unknown". So is a call whose
                            // contact id is set while the phonebook is empty.
                            if (callHistoryItem.ContactId != -1 && _lstPhoneBookContacts.Count > 0)
                            {
                                if (_lstPhoneBookContacts.Count > 0)
                                {
                                    if (_lstPhoneBookContacts.FindIndex(x => x.Id == callHistoryItem.ContactId) >= 0)
                                    {
                                        // Single throws if two phone book rows share the Id. The
                                        // catch at the end of this method then logs the error and
                                        // clears the automatic list.
                                        Contact singleContact = _lstPhoneBookContacts.Single(x => x.Id == callHistoryItem.ContactId);
                                        contact.Name = singleContact.Name;
                                        contact.LastName = singleContact.LastName;
                                        contact.FirstName = singleContact.FirstName;
                                        contact.MiddleName = singleContact.MiddleName;
                                        contact.Company = singleContact.Company;
                                        // CallFrequency holds the count within the 100-call
                                        // window. Sort modes 3 and 7 of UpdateFavouritesListView
                                        // order by it.
                                        contact.CallFrequency = pair.Value;
                                        contact.PhoneNumber = callHistoryItem.CallerPhoneNumber;
                                        // Description is the first sort key in most favorites
                                        // sorts. Ascending places "Known" before "Unknown" because
                                        // K precedes U, so named contacts sit above bare numbers.
                                        contact.Description = "Known";
                                    }
                                    else
                                    {
                                        // The call carries a contact id that no longer matches any
                                        // phone book contact, for example a deleted contact. The
                                        // number then stands in as the name.
                                        contact.Name = callHistoryItem.CallerPhoneNumber;
                                        contact.PhoneNumber = callHistoryItem.CallerPhoneNumber;
                                        contact.CallFrequency = pair.Value;
                                        contact.Description = "Unknown";
                                    }
                                }
                            }
                            else
                            {
                                contact.Name = callHistoryItem.CallerPhoneNumber;
                                contact.PhoneNumber = callHistoryItem.CallerPhoneNumber;
                                contact.CallFrequency = pair.Value;
                                contact.Description = "Unknown";
                            }

                            _lstAutoManagedContacts.Add(contact);
                        }
                        iCounter++;
                    }

                    if (_lstAutoManagedContacts.Count > 0)
                    {
                        // The generated rows are copied into the favorites list only after the
                        // loop finishes. An exception inside the loop therefore leaves the
                        // favorites list empty rather than partly filled.
                        _lstFavoriteContacts.AddRange(_lstAutoManagedContacts);
                    }
                }
                else
                {
                    // In manual mode the Add button is enabled again and the jump list is shown.
                    btnFavoritesAdd.IsEnabled = true;
                    lstviewFavoritesJump.Visibility = System.Windows.Visibility.Visible;

                    if (_lstPhoneBookContacts != null)
                    {
                        foreach (Contact contact in _lstPhoneBookContacts)
                        {
                            if (contact.IsFavorite)
                            {
                                // Derived rows from CreateExpandedContactsList never become
                                // favorites, even though they sit in the same phone book list.
                                if (!contact.IsExpanded)
                                {
                                    _lstFavoriteContacts.Add(contact);
                                }
                            }
                        }
                    }
                }

                // The null check covers the case where the sort combo has no selection yet, which
                // would otherwise throw on sortEntry.Id.
                if (DoUpdateFavoritesListView)
                {
                    lstviewFavorites.Items.Refresh();

                    SortEntry sortEntry = sortFavoritesListView.SelectedItem as SortEntry;
                    if (sortEntry != null)
                        UpdateFavouritesListView(sortEntry.Id);
                }
                
            }
            catch (Exception e)
            {
                // On failure the generated rows are discarded, so a later AddRange cannot reuse a
                // partial set.
                _logger.LogException(e);
                _lstAutoManagedContacts.Clear();
            }
        }

        /// <summary>
        /// Order matters here. Favorites are built before the derived phone book rows are
        /// regenerated, and both run with refresh off because neither list is bound yet. The lists
        /// are then bound as ItemsSource and both views get sort 0, ascending by first name.
        /// </summary>
        private void FillAllContactsList()
        {
            CreateAutomanegedContactList(false);
            CreateExpandedContactsList(false);
            lstviewFavorites.ItemsSource = _lstFavoriteContacts;
            lstviewPhoneBook.ItemsSource = _lstPhoneBookContacts;
            UpdateFavouritesListView(0);
            UpdatePhoneBookListView(0);
        }   

        /// <summary>
        /// Sorts whichever connection list is active: lstviewConnections when _isSortFromStartUp is
        /// true, lstviewConnections2 otherwise. Option 0 sorts ConnectionName ascending and option
        /// 1 descending. Any other value leaves the existing sort untouched.
        /// </summary>
        private void UpdateConnectionListView(int iSelectedSorting)
        {
            if (_isSortFromStartUp)
            {
                switch (iSelectedSorting)
                {
                    case 0:
                        {
                            ICollectionView collView = CollectionViewSource.GetDefaultView(lstviewConnections.ItemsSource);
                            // Clearing the old descriptions before adding a new one stops sort
                            // keys from piling up across selections.
                            collView.SortDescriptions.Clear();
                            collView.SortDescriptions.Add(new SortDescription("ConnectionName", ListSortDirection.Ascending));
                            collView.Refresh();
                            break;
                        }
                    case 1:
                        {
                            ICollectionView collView = CollectionViewSource.GetDefaultView(lstviewConnections.ItemsSource);
                            collView.SortDescriptions.Clear();
                            collView.SortDescriptions.Add(new SortDescription("ConnectionName", ListSortDirection.Descending));
                            collView.Refresh();
                            break;
                        }
                    default:
                        break;
                }
            }
            else
            {
                switch (iSelectedSorting)
                {
                    case 0:
                        {
                            ICollectionView collView = CollectionViewSource.GetDefaultView(lstviewConnections2.ItemsSource);
                            collView.SortDescriptions.Clear();
                            collView.SortDescriptions.Add(new SortDescription("ConnectionName", ListSortDirection.Ascending));
                            collView.Refresh();
                            break;
                        }
                    case 1:
                        {
                            ICollectionView collView = CollectionViewSource.GetDefaultView(lstviewConnections2.ItemsSource);
                            collView.SortDescriptions.Clear();
                            collView.SortDescriptions.Add(new SortDescription("ConnectionName", ListSortDirection.Descending));
                            collView.Refresh();
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Applies favorites sort option iSelectedSorting to the default view of lstviewFavorites.
        /// The options are 0 first name, 1 last name, 2 company then last name, and 3 call
        /// frequency descending without grouping. Options 4 to 6 are descending forms of 0 to 2,
        /// and 7 is call frequency ascending with grouping. Each case first calls
        /// UpdateContactRepresnting on every favorite with the matching mode and the favorites flag
        /// true, then sorts on properties of the contacts.
        /// </summary>
        private void UpdateFavouritesListView(int iSelectedSorting)
        {
            ICollectionView collView = CollectionViewSource.GetDefaultView(lstviewFavorites.ItemsSource);
            // Group descriptions are cleared up front so that switching between modes never stacks
            // two GroupLetter groupings.
            collView.GroupDescriptions.Clear();

            switch (iSelectedSorting)
            {
                case 0:
                    {
                        foreach (Contact item in _lstFavoriteContacts)
                        {
                            item.UpdateContactRepresnting(SortPhoneBookBy.enFirstName, true);
                        }

                        PropertyGroupDescription groupDescription = new PropertyGroupDescription("GroupLetter");
                        collView.GroupDescriptions.Add(groupDescription);
                        collView.SortDescriptions.Clear();
                        // Description goes first, so Known contacts and Unknown numbers stay apart
                        // before names are compared.
                        collView.SortDescriptions.Add(new SortDescription("Description", ListSortDirection.Ascending));
                        collView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                        collView.Refresh();
                        lstviewFavoritesJump.Visibility = Visibility.Visible;
                        break;
                    }
                case 1:
                    {
                        foreach (Contact item in _lstFavoriteContacts)
                        {
                            item.UpdateContactRepresnting(SortPhoneBookBy.enLastName, true);
                        }

                        PropertyGroupDescription groupDescription = new PropertyGroupDescription("GroupLetter");
                        collView.GroupDescriptions.Add(groupDescription);
                        collView.SortDescriptions.Clear();
                        collView.SortDescriptions.Add(new SortDescription("Description", ListSortDirection.Ascending));
                        collView.SortDescriptions.Add(new SortDescription("LastName", ListSortDirection.Ascending));
                        collView.Refresh();
                        lstviewFavoritesJump.Visibility = Visibility.Visible;
                        break;
                    }
                case 2:
                    {

                        foreach (Contact item in _lstFavoriteContacts)
                        {
                            item.UpdateContactRepresnting(SortPhoneBookBy.enCompany, true);
                        }

                        PropertyGroupDescription groupDescription = new PropertyGroupDescription("GroupLetter");
                        collView.GroupDescriptions.Add(groupDescription);
                        collView.SortDescriptions.Clear();
                        collView.SortDescriptions.Add(new SortDescription("Description", ListSortDirection.Ascending));
                        collView.SortDescriptions.Add(new SortDescription("Company", ListSortDirection.Ascending));
                        collView.SortDescriptions.Add(new SortDescription("LastName", ListSortDirection.Ascending));
                        collView.Refresh();
                        lstviewFavoritesJump.Visibility = Visibility.Visible;
                        break;
                    }
                case 3:
                    {

                        foreach (Contact item in _lstFavoriteContacts)
                        {
                            item.UpdateContactRepresnting(SortPhoneBookBy.enCallFrequency, true);
                        }

                        // This mode is the only one without grouping. The jump list is collapsed
                        // because there are no letter groups to jump to.
                        collView.GroupDescriptions.Clear();
                        collView.SortDescriptions.Clear();
                        collView.SortDescriptions.Add(new SortDescription("CallFrequency", ListSortDirection.Descending));
                        collView.Refresh();
                        lstviewFavoritesJump.Visibility = Visibility.Collapsed;
                        break;
                    }
                case 4:
                    {

                        foreach (Contact item in _lstFavoriteContacts)
                        {
                            item.UpdateContactRepresnting(SortPhoneBookBy.enFirstName, true);
                        }

                        PropertyGroupDescription groupDescription = new PropertyGroupDescription("GroupLetter");
                        collView.GroupDescriptions.Add(groupDescription);
                        collView.SortDescriptions.Clear();
                        // Descending on Description also reverses the Known and Unknown blocks, so
                        // bare numbers come first.
                        collView.SortDescriptions.Add(new SortDescription("Description", ListSortDirection.Descending));
                        collView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Descending));
                        collView.Refresh();
                        lstviewFavoritesJump.Visibility = Visibility.Visible;
                        break;
                    }
                case 5:
                    {

                        foreach (Contact item in _lstFavoriteContacts)
                        {
                            item.UpdateContactRepresnting(SortPhoneBookBy.enLastName, true);
                        }

                        PropertyGroupDescription groupDescription = new PropertyGroupDescription("GroupLetter");
                        collView.GroupDescriptions.Add(groupDescription);
                        collView.SortDescriptions.Clear();
                        collView.SortDescriptions.Add(new SortDescription("Description", ListSortDirection.Descending));
                        collView.SortDescriptions.Add(new SortDescription("LastName", ListSortDirection.Descending));
                        collView.Refresh();
                        lstviewFavoritesJump.Visibility = Visibility.Visible;
                        break;
                    }
                case 6:
                    {

                        foreach (Contact item in _lstFavoriteContacts)
                        {
                            item.UpdateContactRepresnting(SortPhoneBookBy.enCompany, true);
                        }

                        PropertyGroupDescription groupDescription = new PropertyGroupDescription("GroupLetter");
                        collView.GroupDescriptions.Add(groupDescription);
                        collView.SortDescriptions.Clear();
                        collView.SortDescriptions.Add(new SortDescription("Description", ListSortDirection.Descending));
                        collView.SortDescriptions.Add(new SortDescription("Company", ListSortDirection.Descending));
                        collView.SortDescriptions.Add(new SortDescription("LastName", ListSortDirection.Descending));
                        collView.Refresh();
                        lstviewFavoritesJump.Visibility = Visibility.Visible;
                        break;
                    }
                case 7:
                    {

                        foreach (Contact item in _lstFavoriteContacts)
                        {
                            item.UpdateContactRepresnting(SortPhoneBookBy.enCallFrequency, true);
                        }

                        PropertyGroupDescription groupDescription = new PropertyGroupDescription("GroupLetter");
                        collView.GroupDescriptions.Add(groupDescription);
                        collView.SortDescriptions.Clear();
                        collView.SortDescriptions.Add(new SortDescription("CallFrequency", ListSortDirection.Ascending));
                        collView.Refresh();
                        lstviewFavoritesJump.Visibility = Visibility.Visible;
                        break;
                    }
                default:
                    break;
            }

            // The search filter is attached after sorting. Assigning Filter makes the view
            // re-evaluate which items are visible.
            collView.Filter = ContactsFavouriteFilter;

            // Items.Groups is null when the view is not grouped, which is the
            // call-frequency-descending mode. The jump list then gets an empty source instead of
            // failing. Group names are cast to string for the jump buttons.
            IEnumerable<string> favGroupStringList = lstviewFavorites.Items.Groups?.Cast<CollectionViewGroup>().Select(p => p.Name).Cast<string>() ?? Enumerable.Empty<string>();
            lstviewFavoritesJump.ItemsSource = new List<String>(favGroupStringList);
        }
        
        /// <summary>
        /// Applies phone book sort option iSelectedSorting to the default view of lstviewPhoneBook.
        /// The options are 0 first name, 1 last name and 2 company, each ascending, and 3 to 5 are
        /// their descending forms. RepresntingNamePhoneBook is refreshed on every contact before
        /// sorting. ParentId and IsExpanded are the final tie-break keys.
        /// </summary>
        private void UpdatePhoneBookListView(int iSelectedSorting)
        {
            ICollectionView collView = CollectionViewSource.GetDefaultView(lstviewPhoneBook.ItemsSource);
            collView.GroupDescriptions.Clear();


            switch (iSelectedSorting)
            {
                case 0:
                    {
                        foreach (Contact item in _lstPhoneBookContacts)
                        {
                            item.UpdateContactRepresnting(SortPhoneBookBy.enFirstName, false);
                        }

                        collView.SortDescriptions.Clear();
                        collView.SortDescriptions.Add(new SortDescription("RepresntingNamePhoneBook", ListSortDirection.Ascending));
                        collView.SortDescriptions.Add(new SortDescription("ParentId", ListSortDirection.Ascending));
                        collView.SortDescriptions.Add(new SortDescription("IsExpanded", ListSortDirection.Ascending));
                        collView.Refresh();
                        break;
                    }
                case 1:
                    {
                        foreach (Contact item in _lstPhoneBookContacts)
                        {
                            item.UpdateContactRepresnting(SortPhoneBookBy.enLastName, false);
                        }

                        collView.SortDescriptions.Clear();
                        collView.SortDescriptions.Add(new SortDescription("RepresntingNamePhoneBook", ListSortDirection.Ascending));
                        collView.SortDescriptions.Add(new SortDescription("ParentId", ListSortDirection.Ascending));
                        collView.SortDescriptions.Add(new SortDescription("IsExpanded", ListSortDirection.Ascending));
                        collView.Refresh();
                        break;
                    }
                case 2:
                    {
                        foreach (Contact item in _lstPhoneBookContacts)
                        {
                            item.UpdateContactRepresnting(SortPhoneBookBy.enCompany, false);
                        }

                        collView.SortDescriptions.Clear();
                        // Company is the first key here, so contacts are grouped by employer and
                        // ordered by name within each company.
                        collView.SortDescriptions.Add(new SortDescription("Company", ListSortDirection.Ascending));
                        collView.SortDescriptions.Add(new SortDescription("RepresntingNamePhoneBook", ListSortDirection.Ascending));
                        collView.SortDescriptions.Add(new SortDescription("ParentId", ListSortDirection.Ascending));
                        collView.SortDescriptions.Add(new SortDescription("IsExpanded", ListSortDirection.Ascending));
                        collView.Refresh();
                        break;
                    }
                case 3:
                    {
                        foreach (Contact item in _lstPhoneBookContacts)
                        {
                            item.UpdateContactRepresnting(SortPhoneBookBy.enFirstName, false);
                        }

                        collView = CollectionViewSource.GetDefaultView(lstviewPhoneBook.ItemsSource);
                        collView.SortDescriptions.Clear();
                        collView.SortDescriptions.Add(new SortDescription("RepresntingNamePhoneBook", ListSortDirection.Descending));
                        collView.SortDescriptions.Add(new SortDescription("ParentId", ListSortDirection.Descending));
                        collView.SortDescriptions.Add(new SortDescription("IsExpanded", ListSortDirection.Descending));
                        collView.Refresh();
                        break;
                    }
                case 4:
                    {
                        foreach (Contact item in _lstPhoneBookContacts)
                        {
                            item.UpdateContactRepresnting(SortPhoneBookBy.enLastName, false);
                        }

                        collView = CollectionViewSource.GetDefaultView(lstviewPhoneBook.ItemsSource);
                        collView.SortDescriptions.Clear();
                        collView.SortDescriptions.Add(new SortDescription("RepresntingNamePhoneBook", ListSortDirection.Descending));
                        collView.SortDescriptions.Add(new SortDescription("ParentId", ListSortDirection.Descending));
                        collView.SortDescriptions.Add(new SortDescription("IsExpanded", ListSortDirection.Descending));
                        collView.Refresh();
                        break;
                    }
                case 5:
                    {
                        foreach (Contact item in _lstPhoneBookContacts)
                        {
                            item.UpdateContactRepresnting(SortPhoneBookBy.enCompany, false);
                        }

                        collView = CollectionViewSource.GetDefaultView(lstviewPhoneBook.ItemsSource);
                        collView.SortDescriptions.Clear();
                        collView.SortDescriptions.Add(new SortDescription("Company", ListSortDirection.Descending));
                        collView.SortDescriptions.Add(new SortDescription("RepresntingNamePhoneBook", ListSortDirection.Descending));
                        collView.SortDescriptions.Add(new SortDescription("ParentId", ListSortDirection.Descending));
                        collView.SortDescriptions.Add(new SortDescription("IsExpanded", ListSortDirection.Descending));
                        collView.Refresh();
                        break;
                    }
                default:
                    break;
            }

            // The letter grouping, the filter and the jump list are applied after the switch for
            // every value, including ones with no case. An unknown value therefore keeps the old
            // sort but still regroups and refilters.
            PropertyGroupDescription groupDescription = new PropertyGroupDescription("GroupLetterPhoneBook");
            collView.GroupDescriptions.Add(groupDescription);
            collView.Filter = ContactsPhoneBookFilter;
            UpdateListPhonebookJump(iSelectedSorting);
        }

        /// <summary>
        /// Fills the phone book jump list with the 26 letters A to Z (character codes 65 to 90)
        /// plus "#". The list is ordered ascending for options 0 to 2 and descending for 3 to 5, to
        /// match UpdatePhoneBookListView. Ascending gives "#", "A" ... "Z" and descending gives "Z"
        /// ... "A", "#". Any other value keeps the build order, with "#" last.
        /// </summary>
        private void UpdateListPhonebookJump(int iSelectedSorting)
        {
            List<string> sorteLetterList = Enumerable.Range(65, 26).Select(x => Convert.ToString((char)x)).ToList();
            sorteLetterList.Add("#");
            switch (iSelectedSorting)
            {
                case 0:
                    sorteLetterList = sorteLetterList.OrderBy(x => x).ToList();
                    break;
                case 1:
                    sorteLetterList = sorteLetterList.OrderBy(x => x).ToList();
                    break;
                case 2:
                    sorteLetterList = sorteLetterList.OrderBy(x => x).ToList();
                    break;
                case 3:
                    sorteLetterList = sorteLetterList.OrderByDescending(x => x).ToList();
                    break;
                case 4:
                    sorteLetterList = sorteLetterList.OrderByDescending(x => x).ToList();
                    break;
                case 5:
                    sorteLetterList = sorteLetterList.OrderByDescending(x => x).ToList();
                    break;
                default:
                    break;
            }

            lstPhonebookJump.ItemsSource = new List<string>(sorteLetterList);
        }

        #region Events

        /// <summary>
        /// Handles the favorites sort combo. The null check skips the update while the selection is
        /// empty, and errors are logged.
        /// </summary>
        private void ddlFavouritesSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBox comboBox = (sender as ComboBox);
                SortEntry sortEntry = comboBox.SelectedItem as SortEntry;
                if (sortEntry != null)
                {
                    UpdateFavouritesListView(sortEntry.Id);
                }
            }
            catch (Exception ee)
            {
                _logger.LogException(ee);
            }
        }

        /// <summary>
        /// Handles the phone book sort combo. An empty selection makes sortEntry null, and the
        /// resulting exception is caught and logged rather than rethrown.
        /// </summary>
        private void ddlPhoneBookSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBox comboBox = (sender as ComboBox);
                SortEntry sortEntry = comboBox.SelectedItem as SortEntry;
                UpdatePhoneBookListView(sortEntry.Id);
            }
            catch (Exception ee)
            {
                _logger.LogException(ee);
            }
        }
        #endregion

        /// <summary>
        /// Search filter for the favorites view. An empty search box or one holding exactly the
        /// placeholder "Search" shows everything. Otherwise the Name must contain the typed text,
        /// ignoring case, so "ann" matches "Joanne". Automatic favorites that are bare numbers have
        /// the number as Name, so typing digits finds them.
        /// </summary>
        private bool ContactsFavouriteFilter(object item)
        {
            if (String.IsNullOrEmpty(txtBoxSearch.Text) || txtBoxSearch.Text.CompareTo("Search")==0)
                 return true;

            return ((item as Contact).Name.IndexOf(txtBoxSearch.Text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Keeps the manual favorites list in step after a contact's IsFavorite flag changes, then
        /// re-sorts with the current selection. Nothing happens in automatic mode, because there
        /// the list comes from call history and not from flags.
        /// </summary>
        private void UpdateFavoriteListsAcoordingToContactStatus(Contact item)
        {
            #region Favorits

            try
            {
                if (_Settings.AutomaticalyManageFavorites)
                {
                    return;
                }


                if (_lstFavoriteContacts.Any(x => x.Id == item.Id))
                {
                    // The copy already in the list gets the new flag. If the contact is no longer
                    // a favorite, it is removed.
                    Contact contact = _lstFavoriteContacts.Find(x => x.Id == item.Id);
                    contact.IsFavorite = item.IsFavorite;
                    if (!item.IsFavorite)
                    {
                        _lstFavoriteContacts.Remove(contact);
                    }
                }
                else
                {
                    if (item.IsFavorite)
                    {
                        // Derived rows are kept out of favorites here too, matching
                        // CreateAutomanegedContactList.
                        if (!item.IsExpanded)
                        {
                            _lstFavoriteContacts.Add(item);
                        }
                    }
                }

                lstviewFavorites.Items.Refresh();

                SortEntry sortEntry = sortFavoritesListView.SelectedItem as SortEntry;
                UpdateFavouritesListView(sortEntry.Id);
            }
            catch (Exception e)
            {
                _logger.LogException(e);
            }
            #endregion
        }

        /// <summary>
        /// After a contact edit, refreshes the phone book view and reapplies the current sort, so
        /// that changed names land in the correct position and letter group.
        /// </summary>
        private void UpdatePhoneBookAcoordingToContactStatus(Contact item)
        {
            #region Favorits

            try
            {
                if (_lstPhoneBookContacts.Any(x => x.Id == item.Id))
                {
                    Contact contact = _lstPhoneBookContacts.Find(x => x.Id == item.Id);
                }

                lstviewPhoneBook.Items.Refresh();

                SortEntry sortEntry = sortPhoneBookListView.SelectedItem as SortEntry;
                UpdatePhoneBookListView(sortEntry.Id);
            }
            catch (Exception e)
            {
                _logger.LogException(e);
            }
            #endregion
        }

        /// <summary>
        /// After a contact edit, rewrites the matching call log entries, saves the history, rebinds
        /// lstviewCallLog and refreshes its view. Unlike the sibling update methods, exceptions
        /// here are rethrown to the caller instead of being logged.
        /// </summary>
        private void UpdateCallLogsAcoordingToContactStatus(Contact editedContact)
        {

            try
            {
                if (_lstCallHistory.Any(x => x.ContactId == editedContact.Id))
                {
                    foreach (LogHistoryEntry item in _lstCallHistory.Where(x=> x.ContactId == editedContact.Id))
                    {
                        // Every log entry tied to the contact is changed to its current display
                        // name. Its number changes to the default one only when the contact no
                        // longer holds the logged number, so calls to other numbers keep theirs.
                        item.CallerName = editedContact.RepresntingName;
                        if (!editedContact.LstPhoneEntries.Any(p => p.PhoneNumber == item.CallerPhoneNumber))
                            item.CallerPhoneNumber = editedContact.PhoneNumber;
                    }
                }


            // The history is saved even when no entry belonged to the contact.
            SaveCallHistoryXML(GetDefaultDirectory());
            lstviewCallLog.ItemsSource = _lstCallHistory;
            ICollectionView collection = (CollectionView)CollectionViewSource.GetDefaultView(lstviewCallLog.ItemsSource);
            collection.Refresh();
             }
            catch (Exception)
            {
                throw;
            }
         }
        /// <summary>
        /// Handles a click on a favorites jump button. The button text is a group name produced in
        /// UpdateFavouritesListView, and the list scrolls to the group with that name. The jump
        /// list is empty in the ungrouped mode, so no button exists there that could reach a null
        /// Groups.
        /// </summary>
        private void favJumpClick(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            if (b != null)
            {
                IEnumerable<CollectionViewGroup> grp = lstviewFavorites.Items.Groups.Cast<CollectionViewGroup>();
                string name = b.Content as String;
                CollectionViewGroup groupLetter = grp.FirstOrDefault(p => (String)p.Name == name);
                lstviewFavorites.ScrollIntoView(groupLetter);
            }
        }
    }
}
