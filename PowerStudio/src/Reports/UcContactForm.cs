/*
 * Shows and edits contacts of one type stored in a reports database, as a user control that can
 * also sit inside a dropdown. The contact list is an observable collection whose default
 * CollectionView tracks the current contact. The getter, cancel and SetContactFromId each clear
 * that collection, refill it from a fresh PMReportsContainer context (filtered by ContactsFilter
 * and by non-deleted rows), then move the current item back by Id. IsInEditMode decides which
 * buttons show, whether the list can be used and whether the detail text boxes are read-only. Save
 * copies the text boxes into the database row, delete sets a flag, and selection changes and the
 * select button raise events for a host control.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using PowerLink;

using PowerStudio.Logger;
using PowerStudio.Error;

using System.Data.Entity.Infrastructure;


namespace PowerStudio.Reports
{
    /// <summary>
    /// Interaction logic for ucContactForm.xaml
    /// </summary>
    public partial class UcContactForm : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts with nothing selected. Select and Delete need a current contact, and Edit, Save
        /// and Cancel belong to the edit cycle, so only New is usable;
        /// selectionListBox_SelectionChanged and IsInEditMode switch these later.
        /// </summary>
        public UcContactForm()
        {
            InitializeComponent();

            this.selectButton.IsEnabled = false;
            this.deleteButton.IsEnabled = false;
            this.newButton.IsEnabled = true;

            this.editButton.Visibility = Visibility.Hidden;
            this.saveButton.Visibility = Visibility.Hidden;
            this.cancelButton.Visibility = Visibility.Hidden;
        }

        /**
         * Holds the list of contacts. Retrieves the list from the database unless running in design mode. */
        private ObservableCollection<Contact> _ContactList = new ObservableCollection<Contact>();
        /// <summary>
        /// Outside the designer, every read of this property reloads the collection from the
        /// database, so reading it from code has the same side effect as a binding refresh. The
        /// getter refills the same _ContactList instance, so its default view and bindings stay
        /// attached; the setter instead swaps the instance.
        /// </summary>
        public ObservableCollection<Contact> ContactList
        {
            get
            {
                try
                {
                    // The design-mode check reads the default value of the IsInDesignMode
                    // metadata, which is true only when the control is hosted by a visual
                    // designer.
                    if (!(bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
                    {
                        //
                        // An instance of this control is also used to display the contacts manager in Designer. We
                        // do not want to read the database every time that happens, so the database is not read
                        // in the design mode and thus a potential SQL exception is prevented.
                        //
                        using (PMReportsContainer reportsDb = new PMReportsContainer())
                        {
                            // <b>Save the current selection so we can restore it</b>. This allows us to preserve
                            // selection on subsequent updates of the properties of the current contact, or even
                            // updates that reset the list to show a particular type of contacts (e.g. when
                            // selecting a company or a person)
                            var selectionScroll = ((System.Windows.Data.CollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(_ContactList));
                            // -1 stands for no previous selection when the view is empty.
                            long currentId = -1;
                            if (!selectionScroll.IsEmpty)
                            {
                                // The Id is kept rather than the object, because the reload
                                // creates new Contact instances from a new context. For example,
                                // with contact Id 42 current, the loop below finds the new object
                                // with Id 42 and makes it current again.
                                currentId = ((Contact) selectionScroll.CurrentItem).Id;
                            }
                            Contact itemToMakeCurrent = null;

                            // The filter enum is turned into text by EnumHelper.GetDescription and
                            // compared with the Type column, so only contacts of the chosen kind
                            // are loaded.
                            var contactTypeVariable = EnumHelper.GetDescription(_ContactsFilter, false);
                            _ContactList.Clear();
                            // Rows flagged Deleted are left out, which is how deleteButton_Click
                            // hides a contact without removing the row; results are sorted by
                            // company name.
                            var contacts = from c in reportsDb.Contacts
                                           where c.Type == contactTypeVariable
                                           where c.Deleted == false
                                           orderby c.CompanyName
                                           select c;

                            foreach (Contact contact in contacts)
                            {
                                _ContactList.Add(contact);
                                if( contact.Id == currentId )
                                {
                                    itemToMakeCurrent = contact;
                                }
                            }

                            // Reloading drops any edit in progress, and setting this also resets
                            // the buttons and read-only state for the new list contents.
                            IsInEditMode = false;

                            // <b>Finishing up with selection changes</b>. If there is a current contact in the
                            // list, we leave the selection unchanged. Otherwise we force the first contact
                            // to be the selected item.
                            selectionScroll.Refresh();
                            if (itemToMakeCurrent != null)
                            {
                                selectionScroll.MoveCurrentTo(itemToMakeCurrent);
                            }
                            else
                            {
                                // Reached when nothing was current before, or the old current
                                // contact is no longer loaded, for example because it was deleted
                                // or its type no longer matches the filter. On an empty list this
                                // leaves no current item.
                                selectionScroll.MoveCurrentToFirst();
                            }
                        }
                    }
                }
                catch (Exception error)
                {
                    // Errors are logged and shown in the shared error window, and the collection
                    // is still returned in whatever state the reload left it.
                    ClsLogger.Error("ContactList", "Get", error.Message);
                    ClsGlobal.aErrorWindow.DoMsg(ClsError.StudioErrorEnum.REPORTS_DATABASE_READ);
                    ClsGlobal.aErrorWindow.Show();
                }
                
                return _ContactList;
            }
            set
            {
                // The new collection has its own default view, so later lookups of the view see
                // the new collection's current item.
                _ContactList = value;
                onPropertyChanged(this, "ContactList");
            }
        }

        /**
         * The event handler used to notify the parent control that the current selection changed s.t. it knows when to close the
         * parent dropdown list. Mostly relevant when used through the dropdown list. */
        public event EventHandler NewSelection;
        /// <summary>
        /// Reads the current item of the collection's default view rather than the list box, and
        /// returns null when the list holds no contacts.
        /// </summary>
        public Contact SelectedContact
        {
            get
            {
                var selectionScroll = ((System.Windows.Data.CollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(_ContactList));
                if (selectionScroll.IsEmpty)
                {
                    return null;
                }

                return (Contact)selectionScroll.CurrentItem;
            }
        }
        /// <summary>
        /// Reloads the list like the ContactList getter, but makes the contact with the given Id
        /// current instead of the previous one. If no loaded contact has that Id, the first contact
        /// becomes current. Failures are only logged, without showing the error window.
        /// </summary>
        public void SetContactFromId(long value)
        {
            try
            {
                using (PMReportsContainer reportsDb = new PMReportsContainer())
                {
                    Contact itemToMakeCurrent = null;

                    var contactTypeVariable = EnumHelper.GetDescription(_ContactsFilter, false);

                    _ContactList.Clear();

                    var contacts = from c in reportsDb.Contacts
                                   where c.Type == contactTypeVariable
                                   where c.Deleted == false
                                   orderby c.CompanyName
                                   select c;

                    foreach (Contact contact in contacts)
                    {
                        _ContactList.Add(contact);
                        if (contact.Id == value)
                        {
                            itemToMakeCurrent = contact;
                        }
                    }

                    IsInEditMode = false;

                    var selectionScroll =
                        ((System.Windows.Data.CollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(_ContactList));
                    if (itemToMakeCurrent != null)
                    {
                        selectionScroll.MoveCurrentTo(itemToMakeCurrent);
                    }
                    else
                    {
                        selectionScroll.MoveCurrentToFirst();
                    }
                }
            }
            catch (Exception error)
            {
                ClsLogger.Error("SetContactFromId", "", error.Message);
            }
        }

        private ContactType _ContactsFilter;
        /// <summary>
        /// Setting the filter only stores it and raises PropertyChanged. The list is reloaded with
        /// the new type the next time ContactList is read or SetContactFromId runs.
        /// </summary>
        public ContactType ContactsFilter
        {
            get
            {
                return _ContactsFilter;
            }
            set
            {
                _ContactsFilter = value;
                onPropertyChanged(this, "ContactsFilter");
            }
        }

        private void selectionListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index -1 means the list box has no selected item, for example while the list is
            // cleared during a reload, so the controls fall back to the constructor's state.
            if (selectionListBox.SelectedIndex == -1) // Selection hasn't been made yet
            {
                editButton.Visibility = Visibility.Hidden;
                saveButton.Visibility = Visibility.Hidden;
                cancelButton.Visibility = Visibility.Hidden;
                this.selectButton.IsEnabled = false;
                this.deleteButton.IsEnabled = false;
                this.newButton.IsEnabled = true;
            }
            else
            {

                // Moving to another contact ends edit mode without calling SaveContact.
                if (IsInEditMode==true)
                { 
                    IsInEditMode = false;
                }

                if( NewSelection != null )
                {
                    // Tells a host, such as a dropdown, that a contact was picked.
                    NewSelection(this, new EventArgs());
                }
                editButton.Visibility = System.Windows.Visibility.Visible;
                // The detail panel is scrolled back to its top for each newly selected contact.
                contactScrollViewer.ScrollToHome();
                this.selectButton.IsEnabled = true;
                this.deleteButton.IsEnabled = true;
                this.newButton.IsEnabled = true;
            }
        }

        private bool _IsInEditMode;
        /// <summary>
        /// One handler serves both Edit and Save. When already editing, it first leaves edit mode
        /// and then writes the text boxes to the database through SaveContact; otherwise it only
        /// enters edit mode.
        /// </summary>
        private void editOrSaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsInEditMode)
            {
                IsInEditMode = false;
                SaveContact();
            }
            else
            {
                IsInEditMode = true;
            }
        }


        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsInEditMode)
            {
                // By clearing and recreating the list of contacts, while restoring the selection, we essentially
                // undo any changes that were made to the selected conctact's properties.
                var selectionScroll =
                    ((System.Windows.Data.CollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(_ContactList));
                // The current Id is read before the list is cleared. A contact added by New and
                // never saved has no stored row, so unless its Id matches a stored contact, it
                // disappears and selection falls back to the first contact.
                long selectedId = ((Contact)selectionScroll.CurrentItem).Id;
                Contact itemToMakeCurrent = null;

                using (PMReportsContainer reportsDb = new PMReportsContainer())
                {
                    var contactTypeVariable = EnumHelper.GetDescription(_ContactsFilter, false);

                    _ContactList.Clear();
                    var contacts = from c in reportsDb.Contacts
                                   where c.Type == contactTypeVariable
                                   where c.Deleted == false
                                   orderby c.CompanyName
                                   select c;

                    foreach (Contact contact in contacts)
                    {
                        _ContactList.Add(contact);
                        if (contact.Id == selectedId)
                        {
                            itemToMakeCurrent = contact;
                        }
                    }

                    IsInEditMode = false;
                }
                selectionScroll.Refresh();
                if (itemToMakeCurrent != null)
                {
                    selectionScroll.MoveCurrentTo(itemToMakeCurrent);
                }
                else
                {
                    selectionScroll.MoveCurrentToFirst();
                }
            }
        }

        /// <summary>
        /// Adds an unsaved placeholder to the end of the collection, makes it current and enters
        /// edit mode. Nothing is written until SaveContact, which finds no stored row for it and
        /// inserts one.
        /// </summary>
        private void newButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (PMReportsContainer reportsDb = new PMReportsContainer())
                {
                    Contact newContact = new Contact();
                    newContact.CompanyName = "<new contact>";
                    _ContactList.Add(newContact);
                    var selectionScroll =
                        ((System.Windows.Data.CollectionView) System.Windows.Data.CollectionViewSource.GetDefaultView(_ContactList));
                    selectionScroll.MoveCurrentTo(newContact);
                    contactScrollViewer.ScrollToHome();
                    // Focusing and selecting the company name box lets typing replace its content
                    // at once.
                    CompanyNameTextBox.Focus();
                    CompanyNameTextBox.SelectAll();
                    // If moving the current item changes the list box selection,
                    // selectionListBox_SelectionChanged turns edit mode off, so edit mode is set
                    // last.
                    IsInEditMode = true;
                }
            }
            catch (Exception error)
            {
                ClsLogger.Error("NewContact", "", error.Message);
                ClsGlobal.aErrorWindow.DoMsg(ClsError.StudioErrorEnum.REPORTS_DATABASE_WRITE);
                ClsGlobal.aErrorWindow.Show();
            }
        }

        public event EventHandler CloseDropDown;
        /// <summary>
        /// Raises CloseDropDown so a host can close its dropdown with the current contact chosen;
        /// the double-click handler below does the same.
        /// </summary>
        private void selectButton_Click(object sender, RoutedEventArgs e)
        {
            if( CloseDropDown != null )
            {
                CloseDropDown(this, new EventArgs());
            }
        }

        private void selectionListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (CloseDropDown != null)
            {
                CloseDropDown(this, new EventArgs());
            }
        }

        /// <summary>
        /// Marks the current contact as deleted in the database instead of removing the row, then
        /// removes it from the collection. The queries skip rows with Deleted set, so the contact
        /// stays hidden after later reloads.
        /// </summary>
        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
                try
                {
                    using (PMReportsContainer reportsDb = new PMReportsContainer())
                    {
                         var selectionScroll =
                            ((System.Windows.Data.CollectionView) System.Windows.Data.CollectionViewSource.GetDefaultView(_ContactList));
                        Contact contactToDelete = (Contact)selectionScroll.CurrentItem;

                        Contact dbContact = reportsDb.Contacts.Find(contactToDelete.Id);
                        dbContact.Deleted = true;
                        reportsDb.SaveChanges();

                        /**
                         * Remove the deleted company from the observable collection. */
                        _ContactList.Remove(contactToDelete);
                        // After removal, the first remaining contact becomes current.
                        selectionScroll.MoveCurrentToFirst();
                    }
                }
                catch (Exception error)
                {
                    ClsLogger.Error("DeleteContact", "", error.Message);
                    ClsGlobal.aErrorWindow.DoMsg(ClsError.StudioErrorEnum.REPORTS_DATABASE_WRITE);
                    ClsGlobal.aErrorWindow.Show();
                }
        }

        /// <summary>
        /// Writes the trimmed text box values to the stored row of the current contact, or inserts
        /// a new row when the database has none with its Id.
        /// </summary>
        private void SaveContact()
        {

            try
            {

                using (PMReportsContainer reportsDb = new PMReportsContainer())
                {
                    Contact contactToSave = null;
                    if (_ContactList.Count > 0)
                    {
                        var selectionScroll =
                            ((System.Windows.Data.CollectionView) System.Windows.Data.CollectionViewSource.GetDefaultView(_ContactList));
                        contactToSave = (Contact)selectionScroll.CurrentItem;
                        if (contactToSave == null)
                        {
                            ClsLogger.Error("SaveContact", "", "Cannot save the current contact because it is null.");
                            return;
                        }
                    }

                    bool newContactCreated = false;
                    // Find looks up the Id in the new context. A placeholder from newButton_Click
                    // has no stored row, so a new Contact is made with the creation time and the
                    // current filter's type text, which puts it under the same filter on reload.
                    contactToSave = reportsDb.Contacts.Find(contactToSave.Id);
                    if (contactToSave == null)
                    {
                        contactToSave = new Contact();
                        contactToSave.DateCreated = DateTime.Now;
                        contactToSave.Type = EnumHelper.GetDescription(_ContactsFilter, false);
                        reportsDb.Contacts.Add(contactToSave);
                        newContactCreated = true;
                    }
                    // Values come from the text boxes, not from the current list item, because for
                    // a new contact the list item is not the object added to the context.
                    contactToSave.CompanyName = CompanyNameTextBox.Text.Trim();
                    contactToSave.Address1st = Address1stTextBox.Text.Trim();
                    contactToSave.Address2nd = Address2ndTextBox.Text.Trim();
                    contactToSave.Address3rd = Address3rdTextBox.Text.Trim();
                    contactToSave.Address4th = Address4thTextBox.Text.Trim();
                    contactToSave.City = CityTextBox.Text.Trim();
                    contactToSave.StateOrRegion = StateOrRegionTextBox.Text.Trim();
                    contactToSave.PostCode = PostCodeTextBox.Text.Trim();
                    contactToSave.Country = CountryTextBox.Text.Trim();

                    contactToSave.Telephone = TelephoneTextBox.Text.Trim();
                    contactToSave.Fax = FaxTextBox.Text.Trim();
                    contactToSave.Website = WebsiteTextBox.Text.Trim();
                    contactToSave.CompanyEmail = CompanyEmailTextBox.Text.Trim();

                    contactToSave.FirstName = FirstNameTextBox.Text.Trim();
                    contactToSave.LastName = LastNameTextBox.Text.Trim();
                    contactToSave.MobilePhone = MobileTextBox.Text.Trim();
                    contactToSave.PersonalEmail = PersonalEmailTextBox.Text.Trim();

                    contactToSave.Notes = NotesTextBox.Text.Trim();

                    reportsDb.SaveChanges();
                    reportsDb.Dispose();

                    // For an inserted row, the Id the row holds after SaveChanges is copied back
                    // to the placeholder in the list, so later saves and reloads match it by that
                    // Id.
                    if (newContactCreated == true)
                    {
                        var selectionScroll =
                            ((System.Windows.Data.CollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(_ContactList));
                        ((Contact)selectionScroll.CurrentItem).Id = contactToSave.Id;
                    }

                    // Any binding that re-reads ContactList on this notification runs its getter,
                    // which reloads the list and restores the current contact by Id.
                    onPropertyChanged(this, "ContactList");
                }
            }
            catch (Exception error)
            {
                ClsLogger.Error("SaveContact", "", error.Message);
                ClsGlobal.aErrorWindow.DoMsg(ClsError.StudioErrorEnum.REPORTS_DATABASE_WRITE);
                ClsGlobal.aErrorWindow.Show();
            }
        }

        /// <summary>
        /// Switches the whole control between viewing and editing. The reload, cancel, save and new
        /// paths all go through this setter.
        /// </summary>
        public bool IsInEditMode
        {
            get
            {
                return _IsInEditMode;
            }
            set
            {
                if (value == true)
                {
                    editButton.Visibility = Visibility.Hidden;
                    saveButton.Visibility = Visibility.Visible;
                    cancelButton.Visibility = Visibility.Visible;
                    // The list area is disabled while editing, so the current contact cannot be
                    // changed through it during an edit.
                    ContactListControls.IsEnabled = false;
                }
                else
                {
                    var selectionScroll =
                            ((System.Windows.Data.CollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(_ContactList));
                    // The list buttons come back even with an empty list, so New can be pressed;
                    // Edit is shown only when there is something to act on.
                    ContactListControls.IsEnabled = true;
                    if (selectionScroll.IsEmpty == false)
                    {
                        editButton.Visibility = Visibility.Visible;
                    }
                    else // Nothing in the list for the Edit button to operate on.
                    {
                        editButton.Visibility = Visibility.Hidden;
                    }
                    saveButton.Visibility = Visibility.Hidden;
                    cancelButton.Visibility = Visibility.Hidden;
                }

                // Each detail box is writable exactly when editing; a box added to the form needs
                // a line here and one in SaveContact.
                CityTextBox.IsReadOnly = !value;
                CompanyNameTextBox.IsReadOnly = !value;
                CountryTextBox.IsReadOnly = !value;

                CompanyEmailTextBox.IsReadOnly = !value;
                PersonalEmailTextBox.IsReadOnly = !value;

                FaxTextBox.IsReadOnly = !value;
                FirstNameTextBox.IsReadOnly = !value;
                LastNameTextBox.IsReadOnly = !value;
                MobileTextBox.IsReadOnly = !value;
                NotesTextBox.IsReadOnly = !value;
                TelephoneTextBox.IsReadOnly = !value;
                StateOrRegionTextBox.IsReadOnly = !value;
                Address1stTextBox.IsReadOnly = !value;
                Address2ndTextBox.IsReadOnly = !value;
                Address3rdTextBox.IsReadOnly = !value;
                Address4thTextBox.IsReadOnly = !value;
                WebsiteTextBox.IsReadOnly = !value;
                PostCodeTextBox.IsReadOnly = !value;

                // The backing field is set after the controls, and the notification goes out last,
                // so listeners see the finished state.
                _IsInEditMode = value;
                onPropertyChanged(this, "IsInEditMode");
            }
        }




        /************************************************
         * INotifyPropertyChangeSource
         ************************************************/
        // Declare the event
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given sender; nothing happens when no handler is
        /// attached.
        /// </summary>
        private void onPropertyChanged(Object sender, string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(sender, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }


    }
}
