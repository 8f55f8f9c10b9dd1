/*
 * Edit page for a team, built like the member page. The Entry and Editor controls bind to a
 * working copy of the team, and SaveTeam copies that copy back and stores it. The team arrives
 * through the "SetTeam" message and changes through SetNextItem. Saves happen on leaving edit
 * mode, on switching team and on disappearing. The page reports the team through "UpdateTeam" when
 * it closes outside media mode.
 */
using System;

using Xamarin.Forms;

namespace rentazo
{
	public partial class AddEditTeamPage : BasePage
    {
		Team team;
		/// <summary>
		/// Bound copy, kept apart from team so edits land only through SaveTeam.
		/// </summary>
		Team teamBound;

		public AddEditTeamPage()
		{
			InitializeComponent();

			AddGridTapEvent(maingrid);
			AddNotesTapEvent(editNotes);

			editDate.Focused += ((App)Application.Current).GenericSetEditModeCommand;
			editName.Focused += ((App)Application.Current).GenericSetEditModeCommand;
		}

		void LoadTeam(Team item)
		{
			team = item;

			teamBound = new Team();
			team.Clone(teamBound);

			hyperLink.SetupHyperlink(teamBound != null ? teamBound.Notes : "", false);

			editDate.BindingContext =
				editName.BindingContext =
				editNotes.BindingContext = teamBound;

			UpdateNotesEditor(editNotes);
		}

		void SaveTeam()
		{
			// Saves only in edit mode with a team loaded. After a delete, team is null, so nothing
			// is stored again.
			if (!isEditMode || team == null)
			{
				return;
			}

			hyperLink.SetupHyperlink(teamBound != null ? teamBound.Notes : "", false);
			teamBound.Clone(team);

			if (DataManager.TeamDataManager.Exists(team))
			{
				DataManager.TeamDataManager.UpdateListItem(team);
			}
			else
			{
				// A team not yet known to the data manager is added instead of updated.
				DataManager.TeamDataManager.AddListItem(team);
			}
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			isMediaMode = false;

			// Clears the active team member, so the media count set below is not limited to a
			// member.
			MediaDataManager.SetActiveTeamMember(null);

			MessagingCenter.Subscribe<Page, Team>(this, "SetTeam", (sender, arg) =>
			{
				LoadTeam(arg);
				FadeGrid(maingrid);
			});

			BottomToolbar.BtnTwoTextPropertyChanged(bottomToolbar, "", $"Media ({MediaDataManager.GetMediaIDs().Count})");
			BottomToolbar.BtnThreeTextPropertyChanged(bottomToolbar, "", $"Members ({DataManager.TeamMemberDataManager.GetListItems().Count})");
		}

		protected override void OnDisappearing()
		{
			SaveTeam();

			base.OnDisappearing();

			MessagingCenter.Unsubscribe<Page, Team>(this, "SetTeam");

			if(!isMediaMode)
			{
				MessagingCenter.Send<Page, Team>(this, "UpdateTeam", team);
			}
		}

		protected override void SetEditMode(bool isEdit)
		{
			// Called while isEditMode still holds its old value, so only the switch out of edit
			// mode actually saves.
			SaveTeam();

			isEditMode = isEdit;
			editDate.BackgroundColor =
				editName.BackgroundColor =
				editNotes.BackgroundColor = (isEditMode ? ((App)Application.Current).GetEditColor() : maingrid.BackgroundColor);

			if (!isEditMode)
			{
				editDate.Unfocus();
				editNotes.Unfocus();
				editName.Unfocus();
			}

			// Only the Members button follows edit mode here.
			bottomToolbar.SetButtonThreeEnabled(!isEditMode);

			MessagingCenter.Send<Page, bool>(this, "SetMainEditMode", isEditMode);

			if (isNavigationMode)
			{
				Application.Current.MainPage.Navigation.PopAsync();
			}
		}

		public override async void DeleteSelected(object sender, EventArgs e)
		{
			string answer = await DisplayActionSheet("Delete Team?", "Cancel", "Ok");
			if (answer == "Cancel")
			{
				return;
			}

			MessagingCenter.Send<Page, Team>(this, "DeleteTeam", team);
			MessagingCenter.Send<Page, Team>(this, "UpdateTeam", null);

			// With team null, OnDisappearing skips saving and sends "UpdateTeam" with null.
			team = null;

			await Application.Current.MainPage.Navigation.PopAsync();
		}

		protected override void SetNextItem(bool next)
		{
			SaveTeam();

			Team nextTeam = DataManager.TeamDataManager.GetNext(team, next);
			LoadTeam(nextTeam);

			// Media lookups follow the newly shown team, and the refreshed Media count reflects
			// it.
			MediaDataManager.SetActiveTeam(nextTeam);

			BottomToolbar.BtnTwoTextPropertyChanged(bottomToolbar, "", $"Media ({MediaDataManager.GetMediaIDs().Count})");
			BottomToolbar.BtnThreeTextPropertyChanged(bottomToolbar, "", $"Members ({DataManager.TeamMemberDataManager.GetListItems().Count})");
		}
	}
}
