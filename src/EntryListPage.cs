using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace rentazo
{
    /// <summary>
    /// What the twelve list pages share: the search, the list of the manager's entries, the select
    /// mode with Mark All and Delete, and a tap opening the entry's edit page. Each page's markup
    /// names searchBar, listView and bottomToolbar and wires OnSearch, OnScrolled and
    /// OnItemTapped; its code-behind supplies the manager calls, the edit page and the active
    /// entry. Messages are named after the entry type ("UpdateRoll", "SetRollSubmission", ...).
    /// </summary>
    public abstract class EntryListPage<T> : ListBasePage where T : Entry
    {
        /// <summary>
        /// A row of the list: the entry and whether it is selected in select mode.
        /// </summary>
        public class Row : INotifyPropertyChanged
        {
            bool selected;

            public T Item { get; set; }

            public bool Selected
            {
                get => selected;
                set
                {
                    selected = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Mark)));
                }
            }

            public string Mark => selected ? "✓" : "";

            public event PropertyChangedEventHandler PropertyChanged;
        }

        readonly ToolbarItem selectItem = new ToolbarItem { Text = "Select" };
        List<Row> rows = new List<Row>();
        bool isSelectMode;

        protected static App app => (App)Application.Current;

        ListView listView => (ListView)FindByName("listView");
        SearchBar searchBar => (SearchBar)FindByName("searchBar");
        BottomToolbar bottomToolbar => (BottomToolbar)FindByName("bottomToolbar");

        /// <summary>Sets the manager's search filter and returns its filtered, sorted entries.</summary>
        protected abstract IEnumerable<T> GetEntries(string filter);
        protected abstract void DeleteEntry(T entry);
        protected abstract Page NewEditPage();
        /// <summary>Makes the entry the active one for its media and child lists.</summary>
        protected virtual void SetActive(T entry)
        {
        }

        protected EntryListPage()
        {
            NavigationPage.SetBackButtonTitle(this, "");
            app.AddHomeButton(this);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            MessagingCenter.Subscribe<Page, T>(this, "Update" + typeof(T).Name, (sender, arg) =>
            {
                Device.BeginInvokeOnMainThread(LoadEntries);
            });

            MessagingCenter.Subscribe<Page, bool>(this, "SetListEditMode", (sender, arg) =>
            {
                SetEditMode(arg);
            });

            LoadEntries();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<Page, T>(this, "Update" + typeof(T).Name);
            MessagingCenter.Unsubscribe<Page, bool>(this, "SetListEditMode");

            // As on the media page: leaving ends the select mode, and the entry page that opened
            // a child list may tear down again when it goes.
            SetEditMode(false);
            MessagingCenter.Send<Page, bool>(this, "SetMediaMode", false);

            // A closed list page leaves its manager unfiltered, so the home tiles count all
            // entries; while an edit page is pushed on top, the search stays.
            if (!Navigation.NavigationStack.Contains(this))
                GetEntries("");
        }

        void LoadEntries()
        {
            rows = GetEntries(searchBar.Text ?? "").Select(entry => new Row { Item = entry }).ToList();
            listView.ItemsSource = rows;

            app.HandleEditButton(this, selectItem, rows.Count);
        }

        protected override void SetEditMode(bool isEdit)
        {
            isSelectMode = isEdit;
            selectItem.Text = isEdit ? "Cancel" : "Select";
            bottomToolbar.SetListButtonsState(isEdit);

            foreach (Row row in rows)
                row.Selected = false;

            // Keeps the App's isListEditMode in step when the page leaves select mode itself.
            MessagingCenter.Send<Page, bool>(this, "SetMainListEditMode", isEdit);
        }

        protected void OnSearch(object sender, TextChangedEventArgs e)
        {
            LoadEntries();
        }

        protected void OnScrolled(object sender, ScrolledEventArgs e)
        {
            View_Scrolled(listView, searchBar, e.ScrollY);
        }

        protected async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            listView.SelectedItem = null;
            Row row = (Row)e.Item;

            if (isSelectMode)
            {
                row.Selected = !row.Selected;
                return;
            }

            // Active before the push, so the edit page's media and child counts follow the entry.
            SetActive(row.Item);

            Page page = NewEditPage();
            page.BindingContext = app;
            await Navigation.PushAsync(page);

            // An existing entry opens in view mode.
            app.isEditMode = false;
            MessagingCenter.Send(app.MainPage, "SetEditMode", false);
            MessagingCenter.Send(app.MainPage, "SetNavigationMode", false);
            MessagingCenter.Send<Page, T>(app.MainPage, "Set" + typeof(T).Name, row.Item);
        }

        public override void MarkAll(object sender, EventArgs e)
        {
            // Selects all unless all are selected, then none.
            bool select = rows.Any(r => !r.Selected);

            foreach (Row row in rows)
                row.Selected = select;
        }

        public override async void DeleteSelected(object sender, EventArgs e)
        {
            string answer = await DisplayActionSheet($"Delete selected {Title.ToLower()}?", "Cancel", "Ok");
            if (answer != "Ok")
            {
                return;
            }

            foreach (Row row in rows.Where(r => r.Selected))
                DeleteEntry(row.Item);

            SetEditMode(false);
            LoadEntries();

            // The home tiles follow.
            MessagingCenter.Send<Page, T>(this, "Update" + typeof(T).Name, null);
        }
    }
}
