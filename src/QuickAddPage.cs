using System.Collections.Generic;
using Xamarin.Forms;

namespace rentazo
{
    /// <summary>
    /// A quick add: a new child entry T whose parent P is picked from a list. Saving the child
    /// also adds its ID to the picked parent; with no parent to pick the page stays in edit mode.
    /// </summary>
    public abstract class QuickAddPage<T, P> : EntryEditPage<T> where T : Entry, new() where P : Entry
    {
        static readonly string parentName = typeof(P).Name;

        Picker parentPicker;
        List<P> parents = new List<P>();

        /// <summary>All entries that can be picked as the parent.</summary>
        protected abstract List<P> GetParents();
        protected abstract string ParentText(P parent);
        /// <summary>The parent's list of child IDs.</summary>
        protected abstract List<int> ChildIDs(P parent);
        protected abstract void UpdateParent(P parent);

        /// <summary>The parent whose text the picker shows.</summary>
        protected virtual P GetParentBySelection(string selection)
        {
            return parents.Find(parent => ParentText(parent) == selection);
        }

        /// <summary>
        /// Called after InitializeComponent with the parent picker and the other fields besides
        /// the notes.
        /// </summary>
        protected void SetupQuickAdd(Picker picker, params View[] editFields)
        {
            parentPicker = picker;

            View[] allFields = new View[editFields.Length + 1];
            allFields[0] = picker;
            editFields.CopyTo(allFields, 1);
            SetupFields(allFields);
        }

        protected override void Load(T entry)
        {
            base.Load(entry);

            // The picker is filled on each load, with the first parent picked.
            parents = GetParents();
            parentPicker.ItemsSource = parents.ConvertAll(ParentText);

            if (parents.Count > 0)
            {
                parentPicker.SelectedIndex = 0;
            }
        }

        protected override bool Save()
        {
            if (!isEditMode || item == null)
            {
                return true;
            }

            // Nothing picked, or no parent has the picked text: nothing is written.
            P parent = GetParentBySelection(parentPicker.SelectedItem as string);
            if (parent == null)
            {
                return false;
            }

            base.Save();

            if (!ChildIDs(parent).Contains(item.ID))
            {
                ChildIDs(parent).Add(item.ID);
            }

            UpdateParent(parent);

            MessagingCenter.Send<Page, P>(this, "Update" + parentName, parent);
            return true;
        }

        protected override T GetNextEntry(T entry, bool next)
        {
            return null;
        }

        protected override void SetNextItem(bool next)
        {
            // A quick add holds one new entry: swipes do not page.
        }
    }
}
