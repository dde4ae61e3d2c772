using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.Windows;
using System.Windows.Controls;
using LorneDex.BusinessObject;

namespace LorneDex
{
    public partial class MainWindow
    {
        /// <summary>
        /// Direktsuchfunktion für das Telefonbuch. Fokusiert bei Treffer den Button.
        /// </summary>
        /// <param name="input">Sucheingabe Text</param>
        private void searchElementPhonebook(string input)
        {
            try
            {
                // Collects the phonebook jump buttons before the list is filtered, so matching
                // buttons can get focus afterwards.
                var jumpItemsPhonebook = lstPhonebookJump.FindVisualChildren<Button>();
                var jumpItemsPhonebookList = jumpItemsPhonebook as Button[] ?? jumpItemsPhonebook.ToArray();
                // Every jump button gets focus in turn, so at the end focus sits on the last
                // button in the array.
                jumpItemsPhonebookList.ToList().ForEach(e => e.Focus());
                currentBackground = 0;
                currentViewPhonebook.Children.Clear();
                // Upper-cases only the first character, so "ma" searches for "Ma". The Contains
                // test below is case-sensitive, so "MA" or "ma" later in a name will not match.
                if (input.Length >= 1)
                    input = char.ToUpper(input[0]) + input.Substring(1);
                var elements=new List<DependencyObject>();
                // Searches only the TextBlocks that are already in the visual tree, so items
                // virtualized out of view are not found.
                var element = lstviewPhoneBook.FindVisualChildren<DependencyObject>().Where(a => a.GetType() == typeof(TextBlock)).Where(a => ((TextBlock)a).Text.Contains(input));
                foreach (var e in element)
                {
                    // Keeps only text that sits inside a ListViewItem, which leaves out header and
                    // column TextBlocks.
                    if (e.VisualParents().Any(r => r.GetType() == typeof(ListViewItem)))
                        elements.Add(e);
                }
                GridView gView = lstviewPhoneBook.View as GridView;
                // Caches the GridView in View so it can be restored later. The ListView's own View
                // is set to null below.
                View = gView;
                if (elements.Count != 0)
                {
                    // The GridView is taken off because the items become the bare matched
                    // TextBlocks, which have no properties for its columns to bind to.
                    lstviewPhoneBook.View = null;
                    // Distinct removes duplicate references only; two separate TextBlocks with the
                    // same text both stay.
                    lstviewPhoneBook.ItemsSource = elements.ToList().Distinct();
                    var border = elements[0].FindVisualParent<Border>();
                    // Matches buttons by Name, trying the input both all lower-case and all
                    // upper-case. The last match to get focus keeps it, until border takes it
                    // below.
                    foreach (var index in jumpItemsPhonebookList.Where(a => a.Name.Contains(input.ToLower()) || a.Name.Contains(input.ToUpper())))
                    {
                        index.Focus();
                    }
                    if (elements.Count != 0) border?.Focus();
                }
                else
                {
                    // With no matches, the list is rebuilt from the source that fits the sort
                    // column header. An unknown header leaves the list unchanged. gView is null if
                    // the matched view had been shown before, because View was then set to null;
                    // the resulting NullReferenceException is caught below.
                    switch (gView.Columns[sortBy].Header.ToString())
                    {
                        case ("Intend"):
                            lstviewPhoneBook.ItemsSource = _phonebookEntrys;
                            lstviewPhoneBook.View = gView;
                            break;
                        case ("Number"):
                            lstviewPhoneBook.ItemsSource = _phonebookNumbersEntrys;
                            lstviewPhoneBook.View = gView;
                            break;
                        case ("IpNumber"):
                            lstviewPhoneBook.ItemsSource = _phonebookIpEntrys;
                            lstviewPhoneBook.View = gView;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (NullReferenceException ex)
            {
                // NullReferenceException is logged on its own here; it can come from the missing
                // GridView or from a missing Border.
                LOG.Error("No Node in Phonebook with " + input + " " + ex.Message);
            }
            catch (Exception ex)
            {
                LOG.Error("searchElementPhonebook: " + ex.Message);
            }
        }

        /// <summary>
        /// Direktsuchfunktion für die History-Liste. Fokusiert bei Treffer den Button.
        /// </summary>
        /// <param name="input">Sucheingabe Text</param>
        private void searchElementHistory(string input)
        {
            try
            {
                // This follows the same steps as the phonebook search, applied to the call log
                // list and its jump bar.
                var jumpItemsHistory = this.lstCallLogJump.FindVisualChildren<Button>();
                var jumpItemsHistoryList = jumpItemsHistory as Button[] ?? jumpItemsHistory.ToArray();
                jumpItemsHistoryList.ToList().ForEach(e => e.Focus());
                currentBackground = 0;
                currentViewHistory.Children.Clear();
                if (input.Length >= 1)
                {
                    input = char.ToUpper(input[0]) + input.Substring(1);
                }
                var element = lstviewCallLog.FindVisualChildren<DependencyObject>().Where(a => a.GetType() == typeof(TextBlock)).Where(a => ((TextBlock)a).Text.Contains(input));
                var elements = new List<DependencyObject>();
                foreach (var e in element)
                {
                    if (e.VisualParents().Any(r => r.GetType()==typeof(ListViewItem)))
                    {
                        elements.Add(e);
                    }
                }
                GridView gView = lstviewCallLog.View as GridView;
                // View is the same shared field that the phonebook search uses, so the two
                // searches overwrite each other's stored view.
                View = gView;
                if (elements.Count != 0)
                {
                    lstviewCallLog.View = null;
                    lstviewCallLog.ItemsSource = elements.ToList().Distinct();
                    var border = elements[0].FindVisualParent<Border>();
                    foreach (var index in jumpItemsHistoryList.Where(a => a.Name.Contains(input.ToLower()) || a.Name.Contains(input.ToUpper())))
                    {
                        index.Focus();
                    }
                    if (elements.Count != 0) border?.Focus();
                }
                else
                {
                    // The source is chosen from the text of the selected sort option, so these
                    // strings must match the values in ddlCallLogSort. A null SelectedValue throws
                    // here and is logged as the NullReferenceException below.
                    switch (ddlCallLogSort.SelectedValue.ToString())
                    {
                        case ("Date&Time"):
                            lstviewCallLog.ItemsSource = _callLogEntrys;
                            lstviewCallLog.View = gView;
                            break;
                        case ("Number"):
                            lstviewCallLog.ItemsSource = _callLogNumbersEntrys;
                            lstviewCallLog.View = gView;
                            break;
                        case ("Direction"):
                            lstviewCallLog.ItemsSource = _callLogDirectionEntrys;
                            lstviewCallLog.View = gView;
                            break;
                        default:
                            break;
                    }
            }
            }
            catch (NullReferenceException ex)
            {
                LOG.Error("No Node in History" + ex.Message);
            }
            catch (Exception ex)
            {
                LOG.Error("searchElementHistory: " + ex.Message);
            }
        }
    }
}
