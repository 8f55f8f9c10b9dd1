/*
 * Edit page for one team member, whose Entry and Editor controls bind to a working copy; edits
 * reach the stored member only through SaveTeamMember, which copies the working copy back. Another
 * page delivers the member through the "SetTeamMember" message, and the toolbar's previous and
 * next actions switch members through SetNextItem. Every exit path (leaving edit mode, switching
 * member, disappearing) saves first. When the page closes it reports the member back through
 * "UpdateTeamMember", unless media mode is set.
 */
using System;

using Xamarin.Forms;

namespace rentazo
{
	public partial class AddEditTeamMemberPage : BasePage
    {
		/// <summary>
		/// The member being edited, and the one that is saved and reported back. It is null after a
		/// delete.
		/// </summary>
		TeamMember teamMember;
		/// <summary>
		/// Working copy the controls bind to, so edits made outside edit mode are never written to
		/// teamMember.
		/// </summary>
		TeamMember teamMemberBound;

		public AddEditTeamMemberPage()
		{
			InitializeComponent();

			AddGridTapEvent(maingrid);
			AddNotesTapEvent(editNotes);

			editDate.Focused += ((App)Application.Current).GenericSetEditModeCommand;
			editFirstName.Focused += ((App)Application.Current).GenericSetEditModeCommand;
			editLastName.Focused += ((App)Application.Current).GenericSetEditModeCommand;
		}

		/// <summary>
		/// Replaces both the original and the working copy, then rebinds the controls to the new
		/// copy.
		/// </summary>
		void LoadTeamMember(TeamMember item)
		{
			teamMember = item;

			teamMemberBound = new TeamMember();
			teamMember.Clone(teamMemberBound);

			hyperLink.SetupHyperlink(teamMemberBound != null ? teamMemberBound.Notes : "", false);

			editDate.BindingContext =
				editFirstName.BindingContext =
				editLastName.BindingContext =
				editNotes.BindingContext = teamMemberBound;

			UpdateNotesEditor(editNotes);
		}

		void SaveTeamMember()
		{
			// Nothing is saved unless the page is in edit mode and a member is loaded. This makes
			// the call harmless after a delete and when entering edit mode.
			if (!isEditMode || teamMember == null)
			{
				return;
			}

			hyperLink.SetupHyperlink(teamMemberBound != null ? teamMemberBound.Notes : "", false);
			teamMemberBound.Clone(teamMember);

			// The data manager decides between insert and update, so a newly created member is
			// added on its first save.
			if (DataManager.TeamMemberDataManager.Exists(teamMember))
			{
				DataManager.TeamMemberDataManager.UpdateListItem(teamMember);
			}
			else
			{
				DataManager.TeamMemberDataManager.AddTeamMember(teamMember);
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

			// The subscription lives only while the page is visible. OnDisappearing removes it, so
			// a hidden page never reloads.
			MessagingCenter.Subscribe<Page, TeamMember>(this, "SetTeamMember", (sender, arg) =>
			{
				LoadTeamMember(arg);
				FadeGrid(maingrid);
			});

			BottomToolbar.BtnOneTextPropertyChanged(bottomToolbar, "", $"Attend ({DataManager.AttendanceDataManager.GetListItems().Count})");
			BottomToolbar.BtnTwoTextPropertyChanged(bottomToolbar, "", $"Promote ({DataManager.BeltPromotionDataManager.GetListItems().Count})");
		}

		protected override void OnDisappearing()
		{
			// Saves before the subscription is removed and before teamMember is reported to
			// listeners.
			SaveTeamMember();

			base.OnDisappearing();

			MessagingCenter.Unsubscribe<Page, TeamMember>(this, "SetTeamMember");

			if(!isMediaMode)
			{
				MessagingCenter.Send<Page, TeamMember>(this, "UpdateTeamMember", teamMember);
			}
		}

		protected override void SetEditMode(bool isEdit)
		{
			// Runs before isEditMode changes, so leaving edit mode (still true) saves, while
			// entering it (still false) returns early.
			SaveTeamMember();

			isEditMode = isEdit;
			editDate.BackgroundColor =
				editFirstName.BackgroundColor =
				editLastName.BackgroundColor =
				editNotes.BackgroundColor = (isEditMode ? ((App)Application.Current).GetEditColor() : maingrid.BackgroundColor);

			if (!isEditMode)
			{
				editDate.Unfocus();
				editNotes.Unfocus();
				editLastName.Unfocus();
				editFirstName.Unfocus();
			}

			// The Attend and Promote buttons are usable only outside edit mode.
			bottomToolbar.SetButtonOneEnabled(!isEditMode);
			bottomToolbar.SetButtonTwoEnabled(!isEditMode);

			MessagingCenter.Send<Page, bool>(this, "SetMainEditMode", isEditMode);

			if (isNavigationMode)
			{
				Application.Current.MainPage.Navigation.PopAsync();
			}
		}

		public override async void DeleteSelected(object sender, EventArgs e)
		{
			string answer = await DisplayActionSheet("Delete Team Member?", "Cancel", "Ok");
			// Any answer other than the literal "Cancel" goes on to delete.
			if (answer == "Cancel")
			{
				return;
			}

			MessagingCenter.Send<Page, TeamMember>(this, "DeleteTeamMember", teamMember);
			MessagingCenter.Send<Page, TeamMember>(this, "UpdateTeamMember", null);

			// Clearing the member makes the SaveTeamMember call in OnDisappearing return early, so
			// the deleted member is not re-added, and OnDisappearing's "UpdateTeamMember" message
			// then carries null.
			teamMember = null;

			await Application.Current.MainPage.Navigation.PopAsync();
		}

		protected override void SetNextItem(bool next)
		{
			// Saves the current member before GetNext moves away from it.
			SaveTeamMember();

			TeamMember nextTeamMember = DataManager.TeamMemberDataManager.GetNext(teamMember, next);
			LoadTeamMember(nextTeamMember);

			MediaDataManager.SetActiveTeamMember(nextTeamMember);

			BottomToolbar.BtnOneTextPropertyChanged(bottomToolbar, "", $"Attend ({DataManager.AttendanceDataManager.GetListItems().Count})");
			BottomToolbar.BtnTwoTextPropertyChanged(bottomToolbar, "", $"Promote ({DataManager.BeltPromotionDataManager.GetListItems().Count})");
		}
	}
}
