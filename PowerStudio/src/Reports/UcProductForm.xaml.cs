/*
 * Provides a WPF user control for browsing, creating, editing and soft-deleting Product records
 * through short-lived PMReportsContainer contexts. The in-memory _ProductList and the current item
 * of its default CollectionView act as the shared selection that the ProductList getter,
 * SetProductFromId, cancel, delete and save all read or move. The IsInEditMode setter switches the
 * edit, save and cancel buttons and the read-only state of the text boxes between browsing and
 * editing, so the handlers change mode through it. A nested manufacturer contact form supplies the
 * manufacturer for saves, and this control raises its own NewSelection and CloseDropDown events so
 * a hosting drop-down can react.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Data.Entity;
using PowerStudio.Error;
using PowerStudio.Logger;

namespace PowerStudio.Reports
{
    /// <summary>
    /// Interaction logic for UcProductForm.xaml
    /// </summary>
    public partial class UcProductForm : UserControl, INotifyPropertyChanged
    {

        #region Variables
        //
        // Database data
        //

        private ObservableCollection<Product> _ProductList = new ObservableCollection<Product>();



        /// <summary>
        /// Bound list of non-deleted products. Every read of the getter reloads it from the
        /// database, so raising PropertyChanged for this name forces a fresh, re-sorted load.
        /// </summary>
        public ObservableCollection<Product> ProductList
        {
            get
            {
                try
                {
                    // In a designer the default of IsInDesignModeProperty is true, so the database
                    // is not touched there and the empty list is returned.
                    if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue == false)
                    {

                        using (PMReportsContainer dataContext = new PMReportsContainer())
                        {
                            // The current item is remembered by Id rather than by reference,
                            // because the reload replaces every Product instance; -1 stands for
                            // nothing selected.
                            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(_ProductList);
                            long previouslyID = -1;
                            if (view.IsEmpty == false)
                            {
                                previouslyID = ((Product)view.CurrentItem).Id;
                            }

                            Product match = null;
                            // Clearing the list also empties the selection, which is why the
                            // previous Id had to be read first.
                            _ProductList.Clear();
                            // Include loads each product's Manufacturer with it, so the
                            // manufacturer is available after the context is disposed; ordering by
                            // Description gives the sorted list.
                            var query = from p in dataContext.Products.Include(p => p.Manufacturer)
                                        where p.Deleted == false
                                        orderby p.Description ascending
                                        select p;

                            // For example, if product 7 was current before the reload and is still
                            // not deleted, match becomes the new instance with Id 7.
                            foreach (Product product in query)
                            {
                                _ProductList.Add(product);

                                if (product.Id == previouslyID)
                                {
                                    match = product;
                                }
                            }
                            // Any reload ends editing and resets the buttons for the reloaded
                            // list.
                            IsInEditMode = false;
                            view.Refresh();

                            // Falls back to the first item when no loaded product has the previous
                            // Id.
                            if (match != null)
                            {
                                view.MoveCurrentTo(match);
                            }
                            else
                            {
                                view.MoveCurrentToFirst();
                            }


                        }
                    }
                }
                catch (Exception ex)
                {
                    // Read failures are logged and shown in the shared error window, and the
                    // getter still returns the list, which may be empty or partly filled.
                    ClsLogger.Error("ProductList", "Get", ex.Message, ClsLogger.Levels.WARN);
                    ClsGlobal.aErrorWindow.DoMsg(ClsError.StudioErrorEnum.REPORTS_DATABASE_READ);
                    ClsGlobal.aErrorWindow.Show();
                }
                return _ProductList;
            }
            set
            {
                _ProductList = value;
                this.onPropertyChanged(this, "ProductList");
            }
        }



        #endregion

        #region New Selection

        /// <summary>
        /// Subscribes to the nested manufacturer form, so that choosing a contact updates the
        /// current product and a close request shuts the manufacturer drop-down. Until a product is
        /// selected, only New is enabled, and edit, save and cancel are hidden.
        /// </summary>
        public UcProductForm()
        {
            this.InitializeComponent();
            this.ManufacturerContactForm.NewSelection += new EventHandler(OnNewManufacturerSelection);
            this.ManufacturerContactForm.CloseDropDown += new EventHandler(OnCloseManufacturerDropDown);


            this.selectButton.IsEnabled = false;
            this.deleteButton.IsEnabled = false;
            this.newButton.IsEnabled = true;

            this.editButton.Visibility = Visibility.Collapsed;
            this.saveButton.Visibility = Visibility.Collapsed;
            this.cancelButton.Visibility = Visibility.Collapsed;
        }


        //
        // Event raised when the user clicks on a new selection in the list box
        //
        public event EventHandler NewSelection;
        /// <summary>
        /// Current item of the list's default view, the same view the reload methods move; null
        /// when the list is empty.
        /// </summary>
        public Product SelectedProduct
        {
            get
            {
                CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(_ProductList);
                if (view.IsEmpty == true) return null;
                return (Product)view.CurrentItem;

            }
        }

        /// <summary>
        /// Reloads the product list and makes the product with the given Id current, falling back
        /// to the first product when none matches. Errors are only logged, not shown to the user.
        /// </summary>
        public void SetProductFromId(long value)
        {
            try
            {

                using (PMReportsContainer dataContext = new PMReportsContainer())
                {
                    Product match = null;
                    _ProductList.Clear();
                    var query = from p in dataContext.Products.Include(p => p.Manufacturer)
                                where p.Deleted == false
                                orderby p.Description ascending
                                select p;

                    foreach (Product product in query)
                    {
                        _ProductList.Add(product);

                        if (product.Id == value)
                        {
                            match = product;
                        }
                    }
                    // Leaving edit mode here also updates the buttons for the reloaded list.
                    this.IsInEditMode = false;

                    CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(_ProductList);
                    if (match != null)
                    {
                        view.MoveCurrentTo(match);
                    }
                    else
                    {
                        view.MoveCurrentToFirst();
                    }
                }
            }
            catch (Exception e)
            {
                ClsLogger.Error("SetProductFromId", "", e.Message, ClsLogger.Levels.WARN);
            }
        }

        /// <summary>
        /// Assigns the chosen contact to the current product in memory only. The database changes
        /// when SaveProduct runs, and it takes the manufacturer Id from the form, not from this
        /// object.
        /// </summary>
        public void OnNewManufacturerSelection(object sender, EventArgs e)
        {
            using (PMReportsContainer dataContext = new PMReportsContainer())
            {
                CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(_ProductList);
                Product CurrentProduct = (Product)view.CurrentItem;
                CurrentProduct.Manufacturer = this.ManufacturerContactForm.SelectedContact;
                // Refresh makes the list show the new manufacturer.
                view.Refresh();
 
            }

        }

        #endregion

        #region Close Drop Down Event

        //
        // Event raised to close the manufacturer contact selection drop down menu
        //
        public event EventHandler CloseDropDown;

        /// <summary>
        /// Closes the manufacturer popup when the nested form raises its close request.
        /// </summary>
        public void OnCloseManufacturerDropDown(object sender, EventArgs e)
        {
            this.ManufacturerDropDown.IsOpen = false;
        }

        #endregion

        #region Selection Buttons

        private void selectionListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, which also happens while a reload
            // clears the list.
            if (this.selectionListBox.SelectedIndex == -1)
            {
                this.editButton.Visibility = Visibility.Collapsed;
                this.saveButton.Visibility = Visibility.Collapsed;
                this.cancelButton.Visibility = Visibility.Collapsed;
                this.selectButton.IsEnabled = false;
                this.deleteButton.IsEnabled = false;
                this.newButton.IsEnabled = true;
            }
            else
            {
                // Moving to another product ends any edit without saving it.
                if (IsInEditMode) IsInEditMode = false;
                // The manufacturer form follows the product, so a save keeps its manufacturer.
                this.ManufacturerContactForm.SetContactFromId(((Product)this.selectionListBox.SelectedItem).ManufacturerId);
                // Lets a host react to the newly selected product.
                if (NewSelection != null) NewSelection(this, new EventArgs());
                this.editButton.Visibility = Visibility.Visible;
                this.productScrollViewer.ScrollToHome();

                this.selectButton.IsEnabled = true;
                this.deleteButton.IsEnabled = true;
                this.newButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// One handler serves Edit and Save: in edit mode it saves, otherwise it enters edit mode.
        /// </summary>
        private void editOrSaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsInEditMode == true)
            {
                // Save the product
                this.IsInEditMode = false;
                // Edit mode is left before saving. SaveProduct reads the text boxes' Text, which
                // read-only does not change, and the reload that ends SaveProduct sets edit mode
                // to false again anyway.
                this.SaveProduct();
            }
            else
            {
                //Edit the product
                this.IsInEditMode = true;
            }
        }

        /// <summary>
        /// Cancelling discards unsaved changes by reloading every product from the database and
        /// reselecting the current one by Id.
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsInEditMode == true)
            {
                // Step one, get the previously selected ID from the collection
                CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(_ProductList);
                long previouslyID = ((Product)view.CurrentItem).Id;
                Product match = null;
                // Get the collection from the database once again
                using (PMReportsContainer dataContext = new PMReportsContainer())
                {
                    _ProductList.Clear();
                    var query = from p in dataContext.Products.Include(p => p.Manufacturer)
                                where p.Deleted == false
                                orderby p.Description ascending
                                select p;

                    foreach (Product product in query)
                    {
                        _ProductList.Add(product);

                        if (product.Id == previouslyID)
                        {
                            match = product;
                        }
                    }
                    IsInEditMode = false;
 

                }

                // A product added by New and never saved has no matching row, so no match is found
                // and the first product becomes current; the placeholder itself disappears with
                // the reload.
                if (match != null)
                {
                    view.MoveCurrentTo(match);
                }
                else
                {
                    view.MoveCurrentToFirst();
                }

            }

        }

        /// <summary>
        /// Adds an unsaved placeholder Product to the list and enters edit mode. Nothing reaches
        /// the database until SaveProduct runs.
        /// </summary>
        private void newButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (PMReportsContainer dataContext = new PMReportsContainer())
                {

                    //Set up some default attributes
                    Product newProduct = new Product();
                    newProduct.Description = "<new product>";
                    // The placeholder is appended, not sorted in; order by Description comes back
                    // with the reload after a save.
                    _ProductList.Add(newProduct);
                    CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(_ProductList);
                    view.MoveCurrentTo(newProduct);

                    //Change the GUI mode
                    this.productScrollViewer.ScrollToHome();
                    // Focusing the description and selecting its text lets typing replace the
                    // placeholder text.
                    DescriptionTextBox.Focus();
                    DescriptionTextBox.SelectAll();
                    IsInEditMode = true;
                }

                
            }
            catch (Exception ex)
            {
                ClsLogger.Error("NewProduct", "", ex.Message, ClsLogger.Levels.WARN);
                ClsGlobal.aErrorWindow.DoMsg(ClsError.StudioErrorEnum.REPORTS_DATABASE_WRITE);
                ClsGlobal.aErrorWindow.Show();
            }

        }   

        /// <summary>
        /// Select and double-click both raise CloseDropDown, so a host showing this form in a
        /// drop-down can close it, as this control does for its own manufacturer form.
        /// </summary>
        private void selectButton_Click(object sender, RoutedEventArgs e)
        {
            if (CloseDropDown != null) CloseDropDown(this, new EventArgs());
        }



        private void selectionListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (CloseDropDown != null) CloseDropDown(this, new EventArgs());
        }

        /// <summary>
        /// Deletion is soft: the row's Deleted flag is set, and every query here filters out
        /// deleted rows.
        /// </summary>
        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (PMReportsContainer dataContext = new PMReportsContainer())
                {
                    CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(_ProductList);
                    Product SelectedProduct = (Product)view.CurrentItem;
                    // The row is looked up by Id in a fresh context, because the list items came
                    // from a disposed context and are not tracked by this one.
                    Product ProductToDelete = dataContext.Products.Find(SelectedProduct.Id);
                    ProductToDelete.Deleted = true;
                    dataContext.SaveChanges();
                    // The item leaves the list only after SaveChanges succeeds; if saving throws,
                    // it stays and the write error is shown.
                    _ProductList.Remove(SelectedProduct);
                    view.MoveCurrentToFirst();
                }
            }
            catch (Exception ex)
            {
                ClsLogger.Error("DeleteProduct", "", ex.Message, ClsLogger.Levels.WARN);
                ClsGlobal.aErrorWindow.DoMsg(ClsError.StudioErrorEnum.REPORTS_DATABASE_WRITE);
                ClsGlobal.aErrorWindow.Show();
            }


        }
        #endregion

        #region Save Data
        /// <summary>
        /// Writes the text boxes and the chosen manufacturer to the database. It inserts a new row
        /// when the current item has no stored counterpart and updates the existing row otherwise.
        /// </summary>
        private void SaveProduct()
        {
            try
            {
                using (PMReportsContainer dataContext = new PMReportsContainer())
                {
                    Product CurrentProduct = null;
                    if (this._ProductList.Count > 0)
                    {
                        CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(_ProductList);
                        CurrentProduct = (Product)view.CurrentItem;
                        if (CurrentProduct == null)
                        {
                            // There is nothing to save
                            ClsLogger.Error("SaveProduct", "", "Cannot save the current product because it is null.", ClsLogger.Levels.WARN);
                            return;
                        }

                    }

                    bool addToDB = false;

                    // The list item is not tracked, so the row is fetched by Id. Find returns null
                    // for an item added by New whose Id has no row, and that leads to an insert.
                    CurrentProduct = dataContext.Products.Find(CurrentProduct.Id);
                    if (CurrentProduct == null) // Product is a new one
                    {
                        CurrentProduct = new Product();
                        // DateCreated is set only on insert, so later saves keep the original
                        // time.
                        CurrentProduct.DateCreated = DateTime.Now;
                        dataContext.Products.Add(CurrentProduct);
                        addToDB = true;
                    }
                    //
                    // Update the product
                    //
                    CurrentProduct.ManufacturerId = this.ManufacturerContactForm.SelectedContact.Id;
                    // Values come from the trimmed text boxes, not from the list item; for example
                    // " A-100 " is stored as "A-100".
                    CurrentProduct.Description = this.DescriptionTextBox.Text.Trim();
                    CurrentProduct.Model = this.ModelTextBox.Text.Trim();
                    CurrentProduct.PartNumber = this.PartNumberTextBox.Text.Trim();
                    CurrentProduct.SerialNum = this.SerialNumberTextBox.Text.Trim();
                    CurrentProduct.HardwareRev = this.HardwareRevTextBox.Text.Trim();
                    CurrentProduct.FirmwareVer = this.FirmwareVerTextBox.Text.Trim();
                    CurrentProduct.RatedVoltage = this.RatedVoltageTextBox.Text.Trim();
                    CurrentProduct.RatedFrequency = this.RatedFrequencyTextBox.Text.Trim();
                    CurrentProduct.DocsReference = this.DocsReferenceTextBox.Text.Trim();
                    CurrentProduct.ConfigDescription = this.ConfigDescrTextBox.Text.Trim();
                    CurrentProduct.Notes = this.NotesTextBox.Text.Trim();
                    //
                    // Commit the data to the database
                    //
                    dataContext.SaveChanges();
                    dataContext.Dispose();

                    //
                    // In some cases the ID may not be set properly by EF - so set it manually
                    //
                    if (addToDB == true)
                    {
                        // After SaveChanges the inserted entity holds its generated key. Copying
                        // it to the list item matters because the ProductList reload raised below
                        // reselects by Id; without it, the new product would not stay selected.
                        CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(_ProductList);
                        Product product = (Product)view.CurrentItem;
                        product.Id = CurrentProduct.Id;
                    }
                    //
                    // Update the collection so a new item sorting is triggered
                    //
                    this.onPropertyChanged(this, "ProductList");
                }
            }
            catch (Exception ex)
            {
                // Write failures are logged and reported through the shared error window.
                ClsLogger.Error("SaveProduct", "", ex.Message, ClsLogger.Levels.WARN);
                ClsGlobal.aErrorWindow.DoMsg(ClsError.StudioErrorEnum.REPORTS_DATABASE_WRITE);
                ClsGlobal.aErrorWindow.Show();
            }
        }
        #endregion

        #region GUI State
        //
        // Indicates the GUI is allowing the user to make changes and save them
        // to the database.
        //
        private bool _IsInEditMode;
        /// <summary>
        /// Switches the form between browsing and editing. The setter reapplies all of its control
        /// changes on every assignment, even when the value does not change.
        /// </summary>
        public bool IsInEditMode
        {
            get { return _IsInEditMode; }
            set
            {
                //
                // Change enabled/visible state of controls on the main page
                //
                if (value == true)
                {
                    // While editing, the list controls are disabled so the selection cannot move
                    // away from the product being edited.
                    this.editButton.Visibility = Visibility.Collapsed;
                    this.saveButton.Visibility = Visibility.Visible;
                    this.cancelButton.Visibility = Visibility.Visible;
                    this.ProductListControls.IsEnabled = false;                    
                }
                else
                {
                    //
                    // If the collection is not empty - show the edit button
                    // otherwise hide it
                    //
                    CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(_ProductList);
 

                    // The list controls are enabled again only when the view has items, and the
                    // edit button is hidden when there is nothing to edit.
                    if (view.IsEmpty == false)
                    {
                        this.editButton.Visibility = Visibility.Visible;
                        this.ProductListControls.IsEnabled = true;
                    }
                    else
                    {
                        this.editButton.Visibility = Visibility.Collapsed;
                    }

                    this.saveButton.Visibility = Visibility.Collapsed;
                    this.cancelButton.Visibility = Visibility.Collapsed; 
                }
                //
                // Change Enabled/Writeable control state of controls on the main page
                //
                ManufacturerDropDown.IsEnabled = value;
                // The text boxes are writable only in edit mode, and the manufacturer drop-down is
                // enabled only then.
                this.DescriptionTextBox.IsReadOnly = !value;
                this.ModelTextBox.IsReadOnly = !value;
                this.PartNumberTextBox.IsReadOnly = !value;
                this.SerialNumberTextBox.IsReadOnly = !value;
                this.HardwareRevTextBox.IsReadOnly = !value;
                this.FirmwareVerTextBox.IsReadOnly = !value;
                this.RatedVoltageTextBox.IsReadOnly = !value;
                this.RatedFrequencyTextBox.IsReadOnly = !value;
                this.DocsReferenceTextBox.IsReadOnly = !value;
                this.ConfigDescrTextBox.IsReadOnly = !value;
                this.NotesTextBox.IsReadOnly = !value;
               

                // The field is stored after the controls change, and then bindings are notified.
                _IsInEditMode = value;
                onPropertyChanged(this, "IsInEditMode");
             }
        }
         
        #endregion

        #region Property Event Handler
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is subscribed.
        /// </summary>
        private void onPropertyChanged(object sender, string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

    
    }
}
