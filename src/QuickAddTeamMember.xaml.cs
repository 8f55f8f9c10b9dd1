/*
 * Edits one team member that arrives through a "SetTeamMember" message while the page is visible,
 * and writes it back through DataManager.TeamMemberDataManager and TeamDataManager. The team
 * picker lists team names, and GetTeamByName turns the chosen name back into a Team. Saving
 * happens when edit mode is switched off, or when the page disappears while still in edit mode.
 * Each save first stores the member, then adds its ID to the chosen team and stores that team.
 * Other pages are notified through "UpdateTeam", "UpdateTeamMember", "SetMainEditMode" and
 * "DeleteTeamMember" messages.
 */
using Xamarin.Forms;
using System.Collections.Generic;
using System;

namespace rentazo
{
    public partial class QuickAddTeamMember : BasePage
    {
        /// <summary>
        /// Set only by the "SetTeamMember" handler; ValidData and SetEditMode treat null as nothing
        /// to save.
        /// </summary>
        TeamMember teamMember;
        /// <summary>
        /// Overwritten by every name lookup in SetTeam, ValidData and SaveTeam, and null when the
        /// selected name matches no team.
        /// </summary>
        Team team = null;
        public QuickAddTeamMember()
        {
            InitializeComponent();
            AddGridTapEvent(maingrid);
            AddNotesTapEvent(editNotes);

            // Setup Tap Events
            editDate.Focused += ((App)App.Current).GenericSetEditModeCommand;
            editTeam.Focused += ((App)App.Current).GenericSetEditModeCommand;
            editLastName.Focused += ((App)App.Current).GenericSetEditModeCommand;
            editFirstName.Focused += ((App)App.Current).GenericSetEditModeCommand;
            
        }

        //Build Lists
        List<string> GetTeamSource()
        {
            // One name per team, in list order; SaveTeam and ValidData later look the team up by
            // this exact string.
            List<Team> teams = DataManager.TeamDataManager.GetListItems();
            List<string> result = new List<string>();
            foreach (Team team in teams)
            {
                result.Add(team.Name);
            }
            return result;
        }

        void LoadTeamMember()
        {
            //Context
            editNotes.BindingContext = teamMember;
            editDate.BindingContext = editFirstName.BindingContext = editLastName.BindingContext = this.teamMember;
            
            //List
            List<string> teamNames = GetTeamSource();
            // With at least one team, the picker always starts on the first team, not on one the
            // member may already belong to.
            editTeam.ItemsSource = teamNames;

            //set index of picker
            if (teamNames.Count > 0)
            {
                // Set to default,first time
                editTeam.SelectedIndex = 0;
            }

            //Load
            UpdateNotesEditor(editNotes);
        }

        /// <summary>
        /// Updates when the member is already stored, otherwise adds it, so saving twice does not
        /// duplicate it.
        /// </summary>
        void SaveTeamMember()
        {
            if (DataManager.TeamMemberDataManager.Exists(this.teamMember))
                DataManager.TeamMemberDataManager.UpdateListItem(this.teamMember);
            else
                DataManager.TeamMemberDataManager.AddTeamMember(this.teamMember);
        }


        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // While true, OnDisappearing skips both saving and the "UpdateTeamMember" message.
            isMediaMode = false;
            #region MessagingCenter Subscribe
            // The record is only received between appearing and disappearing, because the
            // subscription is removed in OnDisappearing.
            MessagingCenter.Subscribe<Page, TeamMember>(this, "SetTeamMember", (sender, arg) => {
                teamMember = arg;
                LoadTeamMember();
                FadeGrid(maingrid);
            });
            #endregion
        }

        protected override void OnDisappearing()
        {
            // The result of SaveTeam is ignored here since the page is leaving anyway.
            if (isEditMode && ValidData() && !isMediaMode)
            {
                SaveTeamMember();
                SaveTeam();
            }

            base.OnDisappearing();

            #region MessagingCenter Unsubscribe
            MessagingCenter.Unsubscribe<Page, TeamMember>(this, "SetTeamMember");
            #endregion
            if (!isMediaMode)
            {
                //Alert Main Team Page if it exists
                MessagingCenter.Send<Page, TeamMember>(this, "UpdateTeamMember", teamMember);
            }
        }

        /// <summary>
        /// Also sets team as a side effect of the name lookup.
        /// </summary>
        bool ValidData()
        {
            if (teamMember == null)
                return false;

            //Get selection string
            string selection = editTeam.SelectedIndex == -1 ? "" : editTeam.ItemsSource[editTeam.SelectedIndex].ToString();

            //GetTeam
            this.team = DataManager.TeamDataManager.GetTeamByName(selection);
            if (team == null)
                return false;

            return true;
        }


        protected override void SetEditMode(bool isEdit)
        {
            // isEditMode takes the new value before saving, so after a failed save it already
            // holds false while the colours, focus and toolbar stay as they were.
            isEditMode = isEdit;
            if (!isEditMode && teamMember != null)
            {
                if (ValidData())
                    SaveTeamMember();
                // SaveTeam repeats ValidData's lookup, so a name that matches no team stores
                // nothing and asks the main page to return to edit mode.
                if (!SaveTeam())
                {
                    //If error on save, switch back to edit mode
                    MessagingCenter.Send<Page, bool>(this, "SetMainEditMode", true);
                    return;
                }
            }

            editTeam.BackgroundColor = editNotes.BackgroundColor = editDate.BackgroundColor = editLastName.BackgroundColor = editFirstName.BackgroundColor = isEditMode ? ((App)App.Current).GetEditColor() : maingrid.BackgroundColor;
            if (!isEditMode)
            {
                editNotes.Unfocus();
                editTeam.Unfocus();
                editDate.Unfocus();
                editLastName.Unfocus();
                editFirstName.Unfocus();
            }

            // Both toolbar buttons work only outside edit mode.
            bottomToolbar.SetButtonOneEnabled(!isEditMode);
            bottomToolbar.SetButtonTwoEnabled(!isEditMode);

            //Alert Main Team Member Page if it exists
            MessagingCenter.Send<Page, bool>(this, "SetMainEditMode", isEditMode);

            // The pop runs OnDisappearing; the returned task is not awaited.
            if (isNavigationMode)
            {
                _ = Application.Current.MainPage.Navigation.PopAsync();
            }
        }

        public async override void DeleteSelected(object sender, EventArgs e)
        {
            // Any answer except exactly "Cancel" deletes, then a null update is sent and the page
            // is popped.
            string result = await DisplayActionSheet("Delete Team Member?", "Cancel", "Ok");
            if (result == "Cancel")
                return;

            //Update main page list and collectionView
            MessagingCenter.Send<Page, TeamMember>(this, "DeleteTeamMember", this.teamMember);

            //Update page
            MessagingCenter.Send<Page, TeamMember>(this, "UpdateTeamMember", null);

            await Application.Current.MainPage.Navigation.PopAsync();
        }

        /// <summary>
        /// Picker handler; a cleared selection leaves team unchanged.
        /// </summary>
        void SetTeam(object sender, EventArgs e)
        {

            //Get selection string
            string selection = editTeam.SelectedIndex == -1 ? "" : editTeam.ItemsSource[editTeam.SelectedIndex].ToString();

            if (selection == "")
                return;

            //GetTeam
            team = DataManager.TeamDataManager.GetTeamByName(selection);
        }


        /// <summary>
        /// Returns false when no team matches the selected name. The Contains check keeps the
        /// member's ID in the team's list only once, and "UpdateTeam" is sent only after the team
        /// has been stored.
        /// </summary>
        bool SaveTeam()
        {
            //Get selection string
            string selection = editTeam.SelectedIndex == -1 ? "" : editTeam.ItemsSource[editTeam.SelectedIndex].ToString();
            //GetTeam
            this.team = DataManager.TeamDataManager.GetTeamByName(selection);
            if (this.team == null)
                return false;

            //Add new team member to team, once however often it is saved
            if (!this.team.TeamMember.Contains(this.teamMember.ID))
                this.team.TeamMember.Add(this.teamMember.ID);

            if (DataManager.TeamDataManager.Exists(this.team))
                DataManager.TeamDataManager.UpdateListItem(this.team);
            else
                DataManager.TeamDataManager.AddListItem(this.team);

            //Alert Team Page
            MessagingCenter.Send<Page, Team>(this, "UpdateTeam", team);
            return true;
        }
    }
}
