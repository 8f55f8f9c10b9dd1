/*
 * Edits one roll submission that arrives through a "SetRollSubmission" message while the page is
 * visible, and writes it back through RollSubmissionDataManager and RollDataManager. The roll
 * picker shows each roll as text, and that text is turned back into a Roll by GetRollBySelection.
 * Saving happens when edit mode is switched off, or when the page disappears while still in edit
 * mode. Each save first stores the submission, then adds its ID to the chosen roll and stores that
 * roll. Other pages learn of changes through "UpdateRoll", "UpdateRollSubmission",
 * "SetMainEditMode" and "DeleteRollSubmission" messages.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace rentazo
{
    public partial class QuickAddRollSubmission : BasePage
    {
        /// <summary>
        /// Set only by the "SetRollSubmission" handler and null until that message arrives, which
        /// is why ValidData and SetEditMode check it first.
        /// </summary>
        RollSubmission rollSubmission;
        /// <summary>
        /// Overwritten by every picker lookup in SetRoll, ValidData and SaveRoll, so it always
        /// holds the most recent lookup result, which may be null.
        /// </summary>
        Roll roll;
        public QuickAddRollSubmission()
        {
            InitializeComponent();
            editWhoSubmitted.ItemsSource = GetResultSource();
            AddGridTapEvent(maingrid);
            AddNotesTapEvent(editNotes);

            // Setup Tap Events
            editRoll.Focused += ((App)App.Current).GenericSetEditModeCommand;
            editSubmission.Focused += ((App)App.Current).GenericSetEditModeCommand;
            editWhoSubmitted.Focused += ((App)App.Current).GenericSetEditModeCommand;
        }

        //Build Lists
        List<string> GetResultSource()
        {
            List<string> result = new List<string>();
            result.Add("Self");
            result.Add("Opponent");
            return result;
        }
        /// <summary>
        /// Produces one entry per roll in RollDataManager.Rolls, in the same order; for example, a
        /// roll rolled with "Partner" gives "Partner, " followed by its date in the current
        /// culture's short format. SaveRoll, ValidData and SetRoll pass this exact text to
        /// GetRollBySelection, so changing the format changes what those lookups receive.
        /// </summary>
        List<string> GetRollSource()
        {
            List<Roll> sources = RollDataManager.Rolls;
            List<string> result = new List<string>();

            foreach (Roll source in sources)
            {
                result.Add(string.Format("{0}, {1:d}", source.RolledWith, source.Date));
            }
            return result;
        }

        //Load, Save
        void LoadRollSubmission()
        {
            //Context
            editNotes.BindingContext = editWhoSubmitted.BindingContext = editSubmission.BindingContext = this.rollSubmission;

            //List
            List<string> sourceList = GetRollSource();
            // Whenever the list is non-empty, the picker is reset to the first roll, whatever roll
            // the submission was stored under before; with an empty list the index is left alone
            // and later lookups use "".
            editRoll.ItemsSource = sourceList;

            //set index of picker
            if (sourceList.Count > 0)
            {
                // Set to default,first time
                editRoll.SelectedIndex = 0;
            }

            //Load
            UpdateNotesEditor(editNotes);
        }
        /// <summary>
        /// Inserts on first save and updates afterwards, so repeated saves keep a single stored
        /// record.
        /// </summary>
        void SaveRollSubmission()
        {
            if (RollSubmissionDataManager.Exists(rollSubmission))
                RollSubmissionDataManager.UpdateRollSubmission(rollSubmission);
            else
                RollSubmissionDataManager.AddRollSubmission(rollSubmission);
        }
        /// <summary>
        /// Returns false without storing anything when no roll is selected (the lookup gets "") or
        /// the text matches no roll. The Contains check keeps the submission's ID listed only once,
        /// however often it is saved.
        /// </summary>
        bool SaveRoll()
        {
            //Get selection string
            string selection = editRoll.SelectedIndex == -1 ? "" : editRoll.ItemsSource[editRoll.SelectedIndex].ToString();

            //GetRoll
            roll = RollDataManager.GetRollBySelection(selection);
            if (roll == null)
                return false;

            //Add new RollSubmission to roll, once however often it is saved
            if (!roll.RollSubmission.Contains(rollSubmission.ID))
                roll.RollSubmission.Add(rollSubmission.ID);

            if (RollDataManager.Exists(roll))
                RollDataManager.UpdateRoll(roll);
            else
                RollDataManager.AddRoll(roll);

            //Alert Roll Page
            MessagingCenter.Send<Page, Roll>(this, "UpdateRoll", roll);
            return true;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Cleared on every appearance; while it is true, OnDisappearing neither saves nor
            // sends "UpdateRollSubmission".
            isMediaMode = false;
            #region MessagingCenter Subscribe
            // Subscribed here and removed in OnDisappearing, so a record is received only while
            // this page is showing; the sender must publish after the page has appeared.
            MessagingCenter.Subscribe<Page, RollSubmission>(this, "SetRollSubmission", (sender, arg) => {
                rollSubmission = arg;
                LoadRollSubmission();
                FadeGrid(maingrid);
            });
            #endregion
        }

        protected override void OnDisappearing()
        {
            // The result of SaveRoll is not checked here because the page is leaving anyway.
            if (isEditMode && ValidData() && !isMediaMode)
            {
                SaveRollSubmission();
                SaveRoll();
            }

            base.OnDisappearing();

            #region MessagingCenter Unsubscribe
            MessagingCenter.Unsubscribe<Page, RollSubmission>(this, "SetRollSubmission");
            #endregion
            if (!isMediaMode)
            {
                //Alert Main Roll Page if it exists
                MessagingCenter.Send<Page, RollSubmission>(this, "UpdateRollSubmission", rollSubmission);
            }
        }

        /// <summary>
        /// Besides validating, this sets roll from the current picker selection.
        /// </summary>
        bool ValidData()
        {
            if (rollSubmission == null)
                return false;

            //Get selection string
            string selection = editRoll.SelectedIndex == -1 ? "" : editRoll.ItemsSource[editRoll.SelectedIndex].ToString();

            //GetRoll
            roll = RollDataManager.GetRollBySelection(selection);
            if (roll == null)
                return false;

            return true;
        }

        /// <summary>
        /// ValidData and SaveRoll do the same lookup, so if the selected roll does not resolve,
        /// nothing is stored, the main page is told to stay in edit mode, and this page's mode,
        /// colours and focus are left unchanged.
        /// </summary>
        protected override void SetEditMode(bool isEdit)
        {
            if (!isEdit && rollSubmission != null)
            {
                if (ValidData())
                    SaveRollSubmission();
                if (!SaveRoll())
                {
                    //If error on save, switch back to edit mode
                    MessagingCenter.Send<Page, bool>(this, "SetMainEditMode", true);
                    return;
                }
            }

            isEditMode = isEdit;
            // The chained assignment gives all four editors the same colour: the app's edit colour
            // while editing, otherwise the grid's background so they blend in.
            Color color = editRoll.BackgroundColor = editSubmission.BackgroundColor = editWhoSubmitted.BackgroundColor = isEditMode ? ((App)App.Current).GetEditColor() : maingrid.BackgroundColor;
            editNotes.BackgroundColor = color;
            if (!isEditMode)
            {
                editNotes.Unfocus();
                editRoll.Unfocus();
                editWhoSubmitted.Unfocus();
                editSubmission.Unfocus();
            }

            //Alert Main Roll Page if it exists
            MessagingCenter.Send<Page, bool>(this, "SetMainEditMode", isEditMode);

            // In navigation mode every edit-mode change also pops the page, which then runs
            // OnDisappearing; the returned task is discarded.
            if (isNavigationMode)
            {
                _ = Application.Current.MainPage.Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Any answer other than exactly "Cancel" goes on to delete. Sending null as the update
        /// tells listeners there is no current submission before the page is popped.
        /// </summary>
        public async override void DeleteSelected(object sender, EventArgs e)
        {
            string result = await DisplayActionSheet("Delete submission?", "Cancel", "Ok");
            if (result == "Cancel")
                return;

            //Update main page list and collectionView
            MessagingCenter.Send<Page, RollSubmission>(this, "DeleteRollSubmission", rollSubmission);

            //Update page
            MessagingCenter.Send<Page, RollSubmission>(this, "UpdateRollSubmission", null);

            await Application.Current.MainPage.Navigation.PopAsync();
        }

        /// <summary>
        /// Keeps roll in step with the picker, and ignores a cleared selection so roll keeps its
        /// last value.
        /// </summary>
        void SetRoll(object sender, EventArgs e)
        {

            //Get selection string
            string selection = editRoll.SelectedIndex == -1 ? "" : editRoll.ItemsSource[editRoll.SelectedIndex].ToString();

            if (selection == "")
                return;

            //GetRoll
            roll = RollDataManager.GetRollBySelection(selection);
        }
    }
}
