/*
 * Shows a dialog listing the contacts not yet marked favorite, where the user can search by name,
 * choose one of six orderings, jump to a letter group and tick contacts to collect. The
 * constructor binds the list to a filtered, sorted and grouped collection view. The search box
 * refreshes that view through ListViewFilter, and the sort panel calls UpdateListView, which also
 * rebuilds the jump list from the view's groups. Ticked contacts build up in ContactToAdd, which
 * the caller reads after the dialog closes. Done sets DialogResult true and Cancel sets it false,
 * and ContactToAdd is not cleared in either case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;
using LorneDex.Properties;

namespace LorneDex
{
    /// <summary>
    /// Interaction logic for AddToFavoritesView.xaml
    /// </summary>
    public partial class AddToFavoritesView : Window
    {
        /// <summary>
        /// The caller's full contact list; only members whose IsFavorite is false are shown.
        /// </summary>
        List<Contact> _contacts;
        /// <summary>
        /// Contacts ticked in the dialog, in click order; exposed through ContactToAdd.
        /// </summary>
        List<Contact> _contactToAdd;
        /// <summary>
        /// Tracks whether the sort panel is open so the sort button can toggle it; every path that
        /// closes the panel resets it to false.
        /// </summary>
        bool isShowSortList = false;
        /// <summary>
        /// InitializeComponent must run first so the named controls exist. The TextChanged handler
        /// is attached in code after both lists are filled.
        /// </summary>
        public AddToFavoritesView( List<Contact> contacts )
        {
            InitializeComponent();
            _contactToAdd = new List<Contact>();
            _contacts = contacts;
            FillContactList();
            FillSortListView();
            this.txtBoxSearchAddToFavorites.TextChanged += new TextChangedEventHandler(txtBoxSearchAddToFavorites_TextChanged);
           
        }


        private void btnAddToFavortiesCancelClick( object sender, RoutedEventArgs e )
        {
            // DialogResult false tells the caller not to use the ticked contacts.
            DialogResult = false;
            Close();
        }
        private void btnAddToFavortiesDoneClick( object sender, RoutedEventArgs e )
        {
            DialogResult = true;
            Close();
        }

        private void txtBoxSearchATF_GotFocus( object sender, RoutedEventArgs e )
        {

            // Clears the box only while it still shows the placeholder resource text, so text the
            // user typed is kept when focus returns.
            if ( String.Compare( ( sender as TextBox ).Text, LorneDex.Properties.Resources.sSearch) == 0 )
            {
                ( sender as TextBox ).Text = string.Empty;
            }

        }
        private void txtBoxSearch_LostFocus( object sender, RoutedEventArgs e )
        {
            // Puts the placeholder back when the box is left empty; ListViewFilter treats that
            // placeholder as no filter.
            if ( String.Compare( ( sender as TextBox ).Text, string.Empty ) == 0 )
            {
                ( sender as TextBox ).Text = LorneDex.Properties.Resources.sSearch;
            }
        }

        /// <summary>
        /// Filter predicate for the collection view. Every item passes while the box is empty or
        /// shows the placeholder. Otherwise the contact's Name must contain the typed text ignoring
        /// case, e.g. "an" keeps "Daniel" and "ANNA" but drops "Bob".
        /// </summary>
        private bool ListViewFilter(object item)
        {
            if (string.IsNullOrEmpty(txtBoxSearchAddToFavorites.Text) || (String.Compare(txtBoxSearchAddToFavorites.Text, LorneDex.Properties.Resources.sSearch) == 0))
            {
                return true;
            }
            else
            {
                return (item as Contact).Name.IndexOf(txtBoxSearchAddToFavorites.Text, StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }


        private void FillContactList()
        {
            // The default view WPF keeps for this source object is returned by every later
            // GetDefaultView call on the same ItemsSource, so the sorts, filter and groups set
            // here and in UpdateListView all act on one view.
            lstviewATF.ItemsSource = _contacts.Where( p => ( p.IsFavorite == false ) );
            ICollectionView view = CollectionViewSource.GetDefaultView(lstviewATF.ItemsSource);
            view.SortDescriptions.Add( new SortDescription( "Name", ListSortDirection.Ascending ) );
            view.Filter = ListViewFilter;
            // Sets the first-name A-Z ordering and builds the groups and the jump list; its Clear
            // also removes the Name sort added above.
            UpdateListView( 0 );
        }


        /// <summary>
        /// Applies ordering iSelectedSorting using the Ids from FillSortListView: 0-2 are first
        /// name, last name and company A-Z, and 3-5 are the same Z-A. Each case first tells every
        /// shown contact which field feeds RepresntingNamePhoneBook, then replaces the sort keys,
        /// with ParentId and IsExpanded as tie-breakers. Any other value leaves the sorting as it
        /// was but still regroups.
        /// </summary>
        private void UpdateListView( int iSelectedSorting)
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(lstviewATF.ItemsSource);
            switch ( iSelectedSorting )
            {
                case 0:
                     // The representation must be updated before sorting, because the sort reads
                     // RepresntingNamePhoneBook from each contact.
                     foreach ( Contact ct in lstviewATF.ItemsSource )
                     {
                         ct.UpdateContactRepresnting( SortPhoneBookBy.enFirstName, false );
                     }

                    view = CollectionViewSource.GetDefaultView(lstviewATF.ItemsSource);
                    // Clearing first keeps keys from an earlier ordering from ranking ahead of the
                    // new ones.
                    view.SortDescriptions.Clear();
                    view.SortDescriptions.Add( new SortDescription( "RepresntingNamePhoneBook", ListSortDirection.Ascending ) );
                    view.SortDescriptions.Add( new SortDescription( "ParentId", ListSortDirection.Ascending ) );
                    view.SortDescriptions.Add( new SortDescription( "IsExpanded", ListSortDirection.Ascending ) );
                    view.Refresh();
                    break;
                case 1:
                     foreach ( Contact ct in lstviewATF.ItemsSource )
                     {
                         ct.UpdateContactRepresnting( SortPhoneBookBy.enLastName, false );
                     }

                    view = CollectionViewSource.GetDefaultView(lstviewATF.ItemsSource);
                    view.SortDescriptions.Clear();
                    view.SortDescriptions.Add( new SortDescription( "RepresntingNamePhoneBook", ListSortDirection.Ascending ) );
                    view.SortDescriptions.Add( new SortDescription( "ParentId", ListSortDirection.Ascending ) );
                    view.SortDescriptions.Add( new SortDescription( "IsExpanded", ListSortDirection.Ascending ) );
                    view.Refresh();
                    break;
                case 2:
                     foreach ( Contact ct in lstviewATF.ItemsSource )
                     {
                         ct.UpdateContactRepresnting( SortPhoneBookBy.enCompany, false );
                     }

                    view = CollectionViewSource.GetDefaultView(lstviewATF.ItemsSource);
                    view.SortDescriptions.Clear();
                    // Company is the primary key here, and contacts with the same company are
                    // ordered by their representation string.
                    view.SortDescriptions.Add( new SortDescription( "Company", ListSortDirection.Ascending ) );
                    view.SortDescriptions.Add( new SortDescription( "RepresntingNamePhoneBook", ListSortDirection.Ascending ) );
                    view.SortDescriptions.Add( new SortDescription( "ParentId", ListSortDirection.Ascending ) );
                    view.SortDescriptions.Add( new SortDescription( "IsExpanded", ListSortDirection.Ascending ) );
                    view.Refresh();
                    break;
                case 3:
                     foreach ( Contact ct in lstviewATF.ItemsSource )
                     {
                         ct.UpdateContactRepresnting( SortPhoneBookBy.enFirstName, false );
                     }

                    view = CollectionViewSource.GetDefaultView(lstviewATF.ItemsSource);
                    view.SortDescriptions.Clear();
                    // Z-A reverses every key, including the tie-breakers.
                    view.SortDescriptions.Add( new SortDescription( "RepresntingNamePhoneBook", ListSortDirection.Descending ) );
                    view.SortDescriptions.Add( new SortDescription( "ParentId", ListSortDirection.Descending ) );
                    view.SortDescriptions.Add( new SortDescription( "IsExpanded", ListSortDirection.Descending ) );
                    view.Refresh();
                    break;
                case 4:
                     foreach ( Contact ct in lstviewATF.ItemsSource )
                     {
                         ct.UpdateContactRepresnting( SortPhoneBookBy.enLastName, false );
                     }
                     view = CollectionViewSource.GetDefaultView(lstviewATF.ItemsSource);
                     view.SortDescriptions.Clear();
                    view.SortDescriptions.Add( new SortDescription( "RepresntingNamePhoneBook", ListSortDirection.Descending ) );
                    view.SortDescriptions.Add( new SortDescription( "ParentId", ListSortDirection.Descending ) );
                    view.SortDescriptions.Add( new SortDescription( "IsExpanded", ListSortDirection.Descending ) );
                    view.Refresh();
                    break;
                case 5:
                     foreach ( Contact ct in lstviewATF.ItemsSource )
                     {
                         ct.UpdateContactRepresnting( SortPhoneBookBy.enCompany, false );
                     }

                    view = CollectionViewSource.GetDefaultView(lstviewATF.ItemsSource);
                    view.SortDescriptions.Clear();
                    view.SortDescriptions.Add( new SortDescription( "Company", ListSortDirection.Descending ) );
                    view.SortDescriptions.Add( new SortDescription( "RepresntingNamePhoneBook", ListSortDirection.Descending ) );
                    view.SortDescriptions.Add( new SortDescription( "ParentId", ListSortDirection.Descending ) );
                    view.SortDescriptions.Add( new SortDescription( "IsExpanded", ListSortDirection.Descending ) );
                    view.Refresh();
                    break;
            }

            // Grouping is cleared and added again on every call so the groups are not duplicated.
            view.GroupDescriptions.Clear();
            // Groups by each contact's GroupLetterPhoneBook value; the jump list below gets one
            // entry per group name.
            PropertyGroupDescription groupDescription = new PropertyGroupDescription( "GroupLetterPhoneBook" );
            view.GroupDescriptions.Add( groupDescription );

            // Group names are cast to string, so GroupLetterPhoneBook must yield strings or this
            // throws InvalidCastException. The jump list is rebuilt only here, not when the search
            // filter changes.
            IEnumerable<string> names = lstviewATF.Items.Groups.Cast<CollectionViewGroup>().Select( p => p.Name ).Cast<string>();
            lstAddToFavortiesJump.ItemsSource = new List<string>( names );

        }


        /// <summary>
        /// Finds the group whose name equals the clicked jump button's text and scrolls it into
        /// view; a sender that is not a Button is ignored.
        /// </summary>
        private void lstJumpClick( object sender, RoutedEventArgs e )
        {
            Button currentButton = sender as Button;
            if ( currentButton != null )
            {
                IEnumerable<CollectionViewGroup> groups = lstviewATF.Items.Groups.Cast<CollectionViewGroup>();
                string sJumpItemPressed = currentButton.Content as string;
                CollectionViewGroup groupToScroll = groups.FirstOrDefault( p => ( p.Name as string ) == sJumpItemPressed );
                lstviewATF.ScrollIntoView( groupToScroll );

            }

        }

        /// <summary>
        /// Six entries whose Ids are the case numbers that UpdateListView switches on, so the Ids
        /// and those cases must stay aligned.
        /// </summary>
        private void FillSortListView()
        {
            List<SortEntry> entries = new List<SortEntry>();
            entries.Add( new SortEntry { Id = 0, Name = LorneDex.Properties.Resources.sResSortItemFirstName, Description = "A-Z" } );
            entries.Add( new SortEntry { Id = 1, Name = LorneDex.Properties.Resources.sResSortItemLastName, Description = "A-Z" } );
            entries.Add( new SortEntry { Id = 2, Name = LorneDex.Properties.Resources.sResSortItemCompany, Description = "A-Z" } );
            entries.Add( new SortEntry { Id = 3, Name = LorneDex.Properties.Resources.sResSortItemFirstName, Description = "Z-A" } );
            entries.Add( new SortEntry { Id = 4, Name = LorneDex.Properties.Resources.sResSortItemLastName, Description = "Z-A" } );
            entries.Add( new SortEntry { Id = 5, Name = LorneDex.Properties.Resources.sResSortItemCompany, Description = "Z-A" } );

            sortListView.ItemsSource = entries;
        }


        /// <summary>
        /// Contacts ticked while the dialog was open; the caller reads it after the dialog closes.
        /// </summary>
        public List<Contact> ContactToAdd
        {
            get { return _contactToAdd; }
            set { _contactToAdd = value; }
        }

        /// <summary>
        /// Closes the sort panel without changing the order and undims the list area.
        /// </summary>
        private void sortPanelCancel( object sender, RoutedEventArgs e )
        {
            this.sortStackpanel.Visibility = System.Windows.Visibility.Collapsed;
            this.cnvAddToFavoritesArea.Opacity = 1.0;
            isShowSortList = false;
        }
        /// <summary>
        /// Applies the selected entry, if there is one. Any exception from sorting or regrouping is
        /// swallowed, and the panel closes either way so the window stays usable.
        /// </summary>
        private void sortPanelDone( object sender, RoutedEventArgs e )
        {
            try
            {
                SortEntry newSortItem = sortListView.SelectedItem as SortEntry;
                if ( newSortItem != null )
                {
                    UpdateListView( newSortItem.Id );
                }
            }
            catch ( Exception )
            {
            }
            this.sortStackpanel.Visibility = System.Windows.Visibility.Collapsed;
            this.cnvAddToFavoritesArea.Opacity = 1.0;
            isShowSortList = false;
        }

        /// <summary>
        /// Toggles the sort panel and dims the list area to half opacity while the panel is open.
        /// </summary>
        private void sortPhoneBookClick( object sender, RoutedEventArgs e )
        {
            isShowSortList = !isShowSortList;
            if ( isShowSortList )
            {
                this.cnvAddToFavoritesArea.Opacity = 0.5;
                this.sortStackpanel.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.cnvAddToFavoritesArea.Opacity = 1.0;
                this.sortStackpanel.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Keeps ContactToAdd in step with each row's checkbox. Checking appends the row's contact.
        /// Unchecking removes it once a contact with the same Id is found in the list, and Remove
        /// matches by the object's equality, not by Id.
        /// </summary>
        private void btnCheckClick( object sender, RoutedEventArgs e )
        {
            CheckBox chkBoxItem = sender as CheckBox;
            Contact contact = chkBoxItem.DataContext as Contact;
            if ((chkBoxItem.IsChecked == true) && (contact != null))
            {
                _contactToAdd.Add(contact);
            }
            else
            {
                if ( _contactToAdd.Any( p => p.Id == contact.Id ) )
                {
                    _contactToAdd.Remove( contact );
                }
            }
           
            
        }

        private void txtBoxSearchAddToFavorites_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Re-runs ListViewFilter over the list on every keystroke; the jump list is not
            // rebuilt here.
            CollectionViewSource.GetDefaultView(lstviewATF.ItemsSource).Refresh();
        }

        /// <summary>
        /// Scrolls the ScrollViewer directly and marks the event handled so inner controls do not
        /// also take the wheel. A notch up gives a positive Delta, usually 120, so an offset of 300
        /// becomes 180.
        /// </summary>
        private void ListViewScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
           ScrollViewer scv = (ScrollViewer)sender;
            scv.ScrollToVerticalOffset(scv.VerticalOffset-e.Delta);
            e.Handled = true; 
        }
    }
}
