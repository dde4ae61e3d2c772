/*
 * Wires mouse and button handlers into the row styles and row templates of the main window's
 * lists. AddItemEventSetters adds a double-click setter, and optionally a preview left-button-down
 * setter, to a Style. The Setup methods call it once per list, and the template methods also
 * subscribe Click handlers on the row buttons. Every Setup method adds setters to a Style, so it
 * must run before that Style is sealed by first use; WPF rejects changes to a sealed Style's
 * setters.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorneDex {
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow {
        #region Item Style Events

        /// <summary>
        /// The double-click setter is always added, so doubleClickHandler is expected to be
        /// non-null. The left-button-down setter is added only when its handler is non-null, which
        /// lets lists opt out of single-click handling.
        /// </summary>
        private static void AddItemEventSetters(Style itemStyle, MouseButtonEventHandler doubleClickHandler,
                                                MouseButtonEventHandler leftButtonDownHandler) {
            itemStyle.Setters.Add(new EventSetter(Control.MouseDoubleClickEvent, doubleClickHandler));
            if (leftButtonDownHandler != null) {
                // The preview (tunneling) event reaches the row before the controls inside it
                // handle the press, so the row sees every left click.
                itemStyle.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonDownEvent,
                                                      leftButtonDownHandler));
            }
        }

        /// <summary>
        ///     item styles of the lists in the main window
        /// </summary>
        private void SetupListItemStyles(Style callLogItemStyle, Style favouritesItemStyle,
                                         Style connectionsItemStyle, Style languageItemStyle,
                                         Style settingsItemStyle, Style activeCallsItemStyle) {
            AddItemEventSetters(callLogItemStyle, HandleCallLogItemDoubleClick, HandleCallLogItemLeftButtonClick);
            AddItemEventSetters(favouritesItemStyle, HandleFavouritesItemDoubleClick,
                                HandleFavouritesItemLeftButtonClick);
            // The connections list passes null, so its rows get a double-click setter only and no
            // single-click handling.
            AddItemEventSetters(connectionsItemStyle, HandleConnectionsItemDoubleClick, null);
            AddItemEventSetters(languageItemStyle, HandleLanguageItemDoubleClick2, HandleLanguageItemLeftButtonClick2);
            AddItemEventSetters(settingsItemStyle, HandleSettingsItemDoubleClick, HandleSettingsItemLeftButtonClick);
            AddItemEventSetters(activeCallsItemStyle, HandleActiveCallsItemDoubleClick,
                                HandleActiveCallsItemLeftButtonClick);
        }

        /// <summary>
        ///     connection row: delete, connect and edit buttons
        /// </summary>
        private void SetupConnectionItemTemplate(Style itemStyle, Button deleteButton, Button connectButton,
                                                 Button editButton, RoutedEventHandler editHandler) {
            // Delete and connect buttons are subscribed without a null check and must be non-null;
            // only the edit button is optional. Each call adds another subscription, so running it
            // twice on the same buttons doubles every click.
            AddItemEventSetters(itemStyle, HandleConnectionsItemDoubleClick, null);
            deleteButton.Click += btnSettingConnectionDelete_Click;
            connectButton.Click += btnConnectConnection_Click;
            if (editButton != null) {
                editButton.Click += editHandler;
            }
        }

        /// <summary>
        ///     connection rows of the settings page and of the connections page
        /// </summary>
        private void SetupConnectionItemTemplates(Style settingsItemStyle, Button settingsDeleteButton,
                                                  Button settingsConnectButton, Button settingsEditButton,
                                                  Style connectionsItemStyle, Button connectionsDeleteButton,
                                                  Button connectionsConnectButton, Button connectionsEditButton) {
            // Both rows share the delete, connect and double-click handlers and differ only in the
            // edit handler each one passes.
            SetupConnectionItemTemplate(settingsItemStyle, settingsDeleteButton, settingsConnectButton,
                                        settingsEditButton, btnSettingsConnectionEdit_Click2);
            SetupConnectionItemTemplate(connectionsItemStyle, connectionsDeleteButton, connectionsConnectButton,
                                        connectionsEditButton, btnSettingsConnectionEdit_Click);
        }

        /// <summary>
        ///     favorites row: remove, edit and jump buttons
        /// </summary>
        private void SetupFavoritesItemTemplate(Style itemStyle, Button removeButton, Button editButton,
                                                Button jumpButton) {
            // Favourites rows get the double-click setter but no single-click setter, unlike the
            // list style set up in SetupListItemStyles.
            AddItemEventSetters(itemStyle, HandleFavouritesItemDoubleClick, null);
            removeButton.Click += btnFavoritesRemoveClick;
            editButton.Click += btnFavoritesEditClick;
            jumpButton.Click += favJumpClick;
        }

        /// <summary>
        ///     phonebook row: delete, edit and jump buttons
        /// </summary>
        private void SetupPhonebookItemTemplate(Style itemStyle, Button deleteButton, Button editButton,
                                                Button jumpButton) {
            // Phonebook rows reuse the favourites double-click handler.
            AddItemEventSetters(itemStyle, HandleFavouritesItemDoubleClick, null);
            deleteButton.Click += btnPhoneBookContactDeleteClick;
            editButton.Click += btnPhonebookContactEditClick;
            jumpButton.Click += phonebookJumpClick;
        }

        /// <summary>
        ///     call log row: edit button
        /// </summary>
        private void SetupCallLogItemTemplate(Style itemStyle, Button editButton) {
            // Call log rows get only the double-click setter here; the single-click handler is
            // attached by SetupListItemStyles.
            AddItemEventSetters(itemStyle, HandleCallLogItemDoubleClick, null);
            editButton.Click += btnCallLogEditClick;
        }

        #endregion
    }
}
