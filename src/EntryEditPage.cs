using System;
using Xamarin.Forms;

namespace rentazo
{
    /// <summary>
    /// What the edit pages share, done as AddEditTeamPage does it for teams: the fields bind to a
    /// copy of the stored entry, which is written back through the manager when edit mode is left,
    /// on a swipe and when the page goes; Delete, swiping to the next entry, the link in the notes
    /// and the bottom bar's counts. Each page's markup names maingrid, editNotes, bottomToolbar and
    /// (on edit pages) hyperLink; its code-behind passes its other fields to SetupFields and
    /// supplies the manager calls. Messages are named after the entry type ("SetBelt",
    /// "UpdateBelt", "DeleteBelt").
    /// </summary>
    public abstract class EntryEditPage<T> : BasePage where T : Entry, new()
    {
        static readonly string name = typeof(T).Name;

        protected T item;
        T itemBound;
        View[] fields;
        Grid maingrid;
        Editor editNotes;
        HyperLink hyperLink;
        BottomToolbar bottomToolbar;

        protected abstract bool ExistsEntry(T entry);
        protected abstract void AddEntry(T entry);
        protected abstract void UpdateEntry(T entry);
        protected abstract T GetNextEntry(T entry, bool next);

        /// <summary>
        /// Makes the entry the one its media and child lists follow; entries without media have
        /// none.
        /// </summary>
        protected virtual void SetActive(T entry)
        {
        }

        /// <summary>
        /// The child list button's text with its count ("Submissions (2)"), or null on entries
        /// without children.
        /// </summary>
        protected virtual string ChildListText => null;

        /// <summary>
        /// Called after InitializeComponent with the fields besides the notes.
        /// </summary>
        protected void SetupFields(params View[] editFields)
        {
            maingrid = (Grid)FindByName("maingrid");
            editNotes = (Editor)FindByName("editNotes");
            hyperLink = (HyperLink)FindByName("hyperLink");
            bottomToolbar = (BottomToolbar)FindByName("bottomToolbar");

            fields = new View[editFields.Length + 1];
            editFields.CopyTo(fields, 0);
            fields[editFields.Length] = editNotes;

            AddGridTapEvent(maingrid);
            AddNotesTapEvent(editNotes);

            foreach (View field in editFields)
                field.Focused += ((App)Application.Current).GenericSetEditModeCommand;
        }

        protected virtual void Load(T entry)
        {
            item = entry;

            // A fresh copy on every load, so unsaved edits to the previous entry are dropped
            // unless saved first.
            itemBound = new T();
            item.Clone(itemBound);

            hyperLink?.SetupHyperlink(itemBound.Notes, false);

            foreach (View field in fields)
                field.BindingContext = itemBound;

            UpdateNotesEditor(editNotes);

            SetActive(item);
            UpdateCounts();
        }

        /// <summary>
        /// Writes the bound copy back in edit mode only; after a delete item is null, so nothing
        /// is re-added. Returns false when the entry cannot be saved yet.
        /// </summary>
        protected virtual bool Save()
        {
            if (!isEditMode || item == null)
            {
                return true;
            }

            hyperLink?.SetupHyperlink(itemBound.Notes, false);
            itemBound.Clone(item);

            if (ExistsEntry(item))
            {
                UpdateEntry(item);
            }
            else
            {
                AddEntry(item);
            }

            return true;
        }

        void UpdateCounts()
        {
            if (typeof(MediaEntry).IsAssignableFrom(typeof(T)))
            {
                BottomToolbar.BtnTwoTextPropertyChanged(bottomToolbar, "", $"Media ({MediaDataManager.GetMediaIDs().Count})");
            }

            if (ChildListText != null)
            {
                BottomToolbar.BtnThreeTextPropertyChanged(bottomToolbar, "", ChildListText);
                bottomToolbar.SetButtonThreeEnabled(!isEditMode);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // On top again, so a child page or the media page has closed.
            isMediaMode = false;

            MessagingCenter.Subscribe<Page, T>(this, "Set" + name, (sender, arg) =>
            {
                Load(arg);
                FadeGrid(maingrid);
            });

            // A picture or video taken from this page is counted at once.
            MessagingCenter.Subscribe<Page, Media>(this, "UpdateMedia", (sender, arg) =>
            {
                UpdateCounts();
            });

            UpdateCounts();
        }

        protected override void OnDisappearing()
        {
            // Saving comes before the Update message, so listeners receive the saved values.
            Save();

            base.OnDisappearing();

            MessagingCenter.Unsubscribe<Page, T>(this, "Set" + name);
            MessagingCenter.Unsubscribe<Page, Media>(this, "UpdateMedia");

            if (!isMediaMode)
            {
                MessagingCenter.Send<Page, T>(this, "Update" + name, item);
            }
        }

        protected override void SetEditMode(bool isEdit)
        {
            // Saving runs before isEditMode changes, so leaving edit mode commits the pending
            // edits; an entry that cannot be saved keeps the page in edit mode.
            if (!Save())
            {
                MessagingCenter.Send<Page, bool>(this, "SetMainEditMode", true);
                return;
            }

            isEditMode = isEdit;

            foreach (View field in fields)
            {
                field.BackgroundColor = isEditMode ? ((App)Application.Current).GetEditColor() : maingrid.BackgroundColor;

                if (!isEditMode)
                {
                    field.Unfocus();
                }
            }

            // The child list opens only outside edit mode.
            if (ChildListText != null)
            {
                bottomToolbar.SetButtonThreeEnabled(!isEditMode);
            }

            MessagingCenter.Send<Page, bool>(this, "SetMainEditMode", isEditMode);

            if (isNavigationMode)
            {
                Application.Current.MainPage.Navigation.PopAsync();
            }
        }

        public override async void DeleteSelected(object sender, EventArgs e)
        {
            string answer = await DisplayActionSheet($"Delete {Title}?", "Cancel", "Ok");
            if (answer != "Ok")
            {
                return;
            }

            // The global handler deletes the entry; item is cleared so the save in OnDisappearing
            // does not write it back.
            MessagingCenter.Send<Page, T>(this, "Delete" + name, item);
            MessagingCenter.Send<Page, T>(this, "Update" + name, null);

            item = null;

            await Application.Current.MainPage.Navigation.PopAsync();
        }

        protected override void SetNextItem(bool next)
        {
            // Saving comes first because Load replaces the bound copy.
            Save();

            T entry = GetNextEntry(item, next);
            if (entry != null)
            {
                Load(entry);
            }
        }
    }
}
