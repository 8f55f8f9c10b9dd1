/*
 * Builds a home screen of summary tiles, one per kind of record (techniques, rolls, belts,
 * seminars, tournaments, notes, teams, media), each filled from its data manager's latest entry.
 * The constructor fills every tile once and sets up tap handlers that push the matching list page.
 * It also subscribes to MessagingCenter update messages, which re-run the matching tile setter and
 * the media tile on the main thread. Tile status colors come from GetStatus, which measures an
 * entry's age against week intervals read from settings. The media tile can start
 * CheckForOutdatedMedia at most once per page instance; it asks the user whether to delete, or
 * save and delete, media past the storage limit, then uploads.
 */
using Amazon.SimpleEmail;
using Amazon.SimpleEmail.Model;
using rentazo.Droid;
using System;
using Xamarin.Forms;
using rentazo.DataManager;
using Xamarin.Forms.Internals;
using System.Collections.Generic;

namespace rentazo
{
	public partial class rentazoPage : ListBasePage
	{
		/// <summary>
		/// Wraps a single value and raises PropertyChanged on every assignment of Item, including
		/// when the same value is assigned again.
		/// </summary>
		public class ObservedClass<T> : System.ComponentModel.INotifyPropertyChanged
		{
			private T obj;
			public T Item 
			{ 
				get  { return obj; } 
				set  { obj = value; 
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AnyObject")); }
			}
			/// <summary>
			/// Starts with an empty delegate, so the setter can raise the event without checking
			/// for null subscribers.
			/// </summary>
			public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = delegate { };
		}

		/// <summary>
		/// Selects which settings interval GetStatus reads. Notes and teams have no member, so
		/// their tiles get no status color.
		/// </summary>
		private enum EntryType { Technique, Roll, Belt, Tournament, Seminar };

		/// <summary>
		/// Holders for the latest entry of each kind. Only the tile setters assign them, and only
		/// when their collection is non-empty.
		/// </summary>
		private ObservedClass<Technique> technique;
		private ObservedClass<Roll> roll;
		private ObservedClass<Belt> belt;
		private ObservedClass<Seminar> seminar;
		private ObservedClass<Tournament> tournament;
		private ObservedClass<Note> note;
		private ObservedClass<Team> team;
		/// <summary>
		/// Cleared once the media cleanup check has been started, so the prompt runs at most once
		/// per page instance.
		/// </summary>
		private bool askForMediaCleanup = true;

		/// <summary>
		/// Counts techniques dated on today's calendar day by matching year, month and day, so the
		/// time of day is ignored. For example, three matches return "3 techniques today".
		/// </summary>
		private string GetTechniquesToday()
		{
			var result = "";
			var today = 0;
			foreach (var item in TechniqueDataManager.GetTechniques())
			{
				if (item.Date.Year == DateTime.Now.Year &&
					item.Date.Month == DateTime.Now.Month &&
					item.Date.Day == DateTime.Now.Day)
				{
					today++;
				}
			}
			if (today == 0)
			{
				result = "No techniques today";
			}
			else if (today == 1)
			{
				result = "1 technique today";
			}
			else
			{
				result = $"{today} techniques today";
			}
			return result;
		}

		/// <summary>
		/// The denominator counts every submission ID, including IDs that no longer resolve. With 4
		/// IDs, one missing and two by "Opponent", the result is " (2/4)". The leading space lets
		/// it follow the roll's name directly.
		/// </summary>
		private string GetRollsForOpponent(Roll roll)
		{
			var count = 0;
			var onOpponent = 0;
			foreach (var rollSubID in roll.RollSubmission)
			{
				count++;
				var rollSub = RollSubmissionDataManager.GetRollSubmission(rollSubID);
				if (rollSub != null)
				{
					if (rollSub.WhoSubmitted == "Opponent")
					{
						onOpponent++;
					}
				}
			}
			return $" ({onOpponent}/{count})";
		}

		/// <summary>
		/// Counts submissions rather than rolls: each submission ID of a roll dated today adds one.
		/// A roll today with no submissions adds nothing, so it can still yield "No rolls today".
		/// Two rolls today with 3 and 2 submissions, one by "Opponent", give "5 rolls today (1/5)".
		/// </summary>
		private string GetRollsToday()
		{
			var result = "";
			var today = 0;
			var onOpponent = 0;
			foreach (var item in RollDataManager.GetRolls())
			{
				if (item.Date.Year == DateTime.Now.Year &&
					item.Date.Month == DateTime.Now.Month &&
					item.Date.Day == DateTime.Now.Day)
				{
					foreach (var rollSubID in item.RollSubmission)
					{
						today++;
						var rollSub = RollSubmissionDataManager.GetRollSubmission(rollSubID);
						if (rollSub != null)
						{
							if (rollSub.WhoSubmitted == "Opponent")
							{
								onOpponent++;
							}
						}
					}
				}
			}
			if (today == 0)
			{
				result = "No rolls today";
			}
			else if (today == 1)
			{
				result = $"{today} roll today ({onOpponent}/{today})";
			}
			else
			{
				result = $"{today} rolls today ({onOpponent}/{today})";
			}
			return result;
		}

		/// <summary>
		/// Uses the same counting as GetRollsForOpponent, applied to matches. Unresolved match IDs
		/// still count toward the total. Five IDs with three "Win" results give "(3/5)".
		/// </summary>
		private string GetTournamentResult(Tournament lastTournament)
		{
			var result = "";
			var wins = 0;
			var matches = 0;
			foreach (var matchID in lastTournament.Match)
			{
				matches++;
				var match = MatchDataManager.GetMatch(matchID);
				if (match != null)
				{
					if (match.Result == "Win")
					{
						wins++;
					}
				}
			}
			result += $"({wins}/{matches})";
			return result;
		}

		/// <summary>
		/// Maps an entry's age to a traffic-light color using the interval from settings for its
		/// kind. An interval of 0 disables the status and returns the theme's tile background.
		/// </summary>
		private Color GetStatus(DateTime date, EntryType type)
		{
			var weeksInterval = 0;
			switch (type)
			{
				case EntryType.Technique:
					weeksInterval = SettingsDataManager.GetSettings().TechniqueStatusWeekInterval;
					break;
				case EntryType.Roll:
					weeksInterval = SettingsDataManager.GetSettings().RollStatusWeekInterval;
					break;
				case EntryType.Belt:
					weeksInterval = SettingsDataManager.GetSettings().BeltStatusWeekInterval;
					break;
				case EntryType.Tournament:
					weeksInterval = SettingsDataManager.GetSettings().TournamentStatusWeekInterval;
					break;
				case EntryType.Seminar:
					weeksInterval = SettingsDataManager.GetSettings().SeminarStatusWeekInterval;
					break;
			}
			// Warning starts at n weeks and alert at 2n weeks, with both bounds inclusive. With n
			// = 2, an entry 30 days old is at or before today minus 28 days and turns red. An
			// entry 20 days old only passes the 14-day bound and turns dark orange. An entry 10
			// days old stays green.
			if (weeksInterval != 0)
			{
				TimeSpan warningInterval = new TimeSpan(weeksInterval * 7, 0, 0, 0);
				TimeSpan alertInterval = new TimeSpan(2 * weeksInterval * 7, 0, 0, 0);
				if (date <= DateTime.Today.Subtract(alertInterval))
				{
					return Color.Red;
				}
				else if (date <= DateTime.Today.Subtract(warningInterval))
				{
					return Color.DarkOrange;
				}
				else
				{
					return Color.Green;
				}
			}
			else
			{
				object o;
				// The cast unboxes the resource, so it requires a "TileBackgroundColor" entry
				// holding a Color.
				Application.Current.Resources.TryGetValue("TileBackgroundColor", out o);
				return (Color)o;
			}
		}

		private void SetTechniqueTile()
		{
			// The empty case resets the labels and returns before GetLatestTechnique, so the
			// latest lookup only runs when at least one technique exists. The other tile setters
			// follow the same order.
			if (TechniqueDataManager.Techniques.Count == 0)
			{
				lblTechniqueDate.Text = "";
				lblTechniqueName.Text = "No Techniques";
				lblTechniquesToday.Text = "";
				object o;
				Application.Current.Resources.TryGetValue("TileBackgroundColor", out o);
				lblTechniqueStatus.BackgroundColor = (Color)o;

				return;
			}
			technique.Item = TechniqueDataManager.GetLatestTechnique();
			lblTechniqueDate.Text = $"{technique.Item.Date:M/d/yyyy}";
			lblTechniqueName.Text = Statics.GetMaxString(technique.Item.Name, 20);
			lblTechniquesToday.Text = GetTechniquesToday();
			lblTechniqueStatus.BackgroundColor = GetStatus(technique.Item.Date, EntryType.Technique);
		}
		private void SetRollTile()
		{
			if (RollDataManager.Rolls.Count == 0)
			{
				lblRollDate.Text = "";
				lblRollRolledWith.Text = "No Rolls";
				lblRollsToday.Text = "";
				object o;
				Application.Current.Resources.TryGetValue("TileBackgroundColor", out o);
				lblRollStatus.BackgroundColor = (Color)o;

				return;
			}
			roll.Item = RollDataManager.GetLatestRoll();
			lblRollDate.Text = $"{roll.Item.Date:M/d/yyyy}";
			// The name is shortened before the submission ratio from GetRollsForOpponent is
			// appended, so the ratio suffix itself is never cut.
			lblRollRolledWith.Text = Statics.GetMaxString(roll.Item.RolledWith, 15) + GetRollsForOpponent(roll.Item);
			lblRollsToday.Text = GetRollsToday();
			lblRollStatus.BackgroundColor = GetStatus(roll.Item.Date, EntryType.Roll);
		}
		private void SetBeltTile()
		{
			if (BeltDataManager.ListItems.Count == 0)
			{
				lblBeltDate.Text = "";
				lblBeltColor.Text = "No Belts";
				lblBeltStripe.Text = "";
				object o;
				Application.Current.Resources.TryGetValue("TileBackgroundColor", out o);
				lblBeltStatus.BackgroundColor = (Color)o;

				return;
			}
			belt.Item = BeltDataManager.GetLatestListItem();
			lblBeltDate.Text = $"{belt.Item.Date:M/d/yyyy}";
			lblBeltColor.Text = belt.Item.Color;
			// An empty stripe string leaves the stripe label blank instead of showing " stripe".
			lblBeltStripe.Text = belt.Item.Stripe != "" ? $"{belt.Item.Stripe} stripe" : "";
			lblBeltStatus.BackgroundColor = GetStatus(belt.Item.Date, EntryType.Belt);
		}
		private void SetSeminarTile()
		{
			if (SeminarDataManager.Seminars.Count == 0)
			{
				lblSeminarDate.Text = "";
				lblSeminarSubject.Text = "No Seminars";
				object o;
				Application.Current.Resources.TryGetValue("TileBackgroundColor", out o);
				lblSeminarStatus.BackgroundColor = (Color)o;

				return;
			}
			seminar.Item = SeminarDataManager.GetLatestSeminar();
			lblSeminarDate.Text = $"{seminar.Item.Date:M/d/yyyy}";
			lblSeminarSubject.Text = Statics.GetMaxString(seminar.Item.Subject, 20);
			lblSeminarStatus.BackgroundColor = GetStatus(seminar.Item.Date, EntryType.Seminar);
		}
		private void SetTournamentTile()
		{
			if (TournamentDataManager.Tournaments.Count == 0)
			{
				lblTournamentDate.Text = "";
				lblTournamentName.Text = "";
				lblTournamentResult.Text = "No Tournaments";
				object o;
				Application.Current.Resources.TryGetValue("TileBackgroundColor", out o);
				lblTournamentStatus.BackgroundColor = (Color)o;

				return;
			}
			tournament.Item = TournamentDataManager.GetLatestTournament();
			lblTournamentDate.Text = $"{tournament.Item.Date:M/d/yyyy}";
			lblTournamentName.Text = Statics.GetMaxString(tournament.Item.Name, 20);
			lblTournamentResult.Text = GetTournamentResult(tournament.Item);
			lblTournamentStatus.BackgroundColor = GetStatus(tournament.Item.Date, EntryType.Tournament);
		}
		/// <summary>
		/// Notes and teams show only text and have no status color.
		/// </summary>
		private void SetNoteTile()
		{
			if (NoteDataManager.Notes.Count == 0)
			{
				lblNoteDate.Text = "";
				lblNoteSubject.Text = "No Notes";
				lblNoteText.Text = "";

				return;
			}
			note.Item = NoteDataManager.GetLatestNote();
			lblNoteDate.Text = $"{note.Item.Date:M/d/yyyy}";
			lblNoteSubject.Text = Statics.GetMaxString(note.Item.Subject, 20);
			lblNoteText.Text = Statics.GetMaxString(note.Item.Notes, 20);
		}

		private void SetTeamTile()
		{
			if (TeamDataManager.ListItems.Count == 0)
			{
				lblTeamDate.Text = "";
				lblTeamName.Text = "No Teams";

				return;
			}
			team.Item = TeamDataManager.GetLatestListItem();
			lblTeamDate.Text = $"{team.Item.Date:M/d/yyyy}";
			lblTeamName.Text = Statics.GetMaxString(team.Item.Name, 20);
		}

		/// <summary>
		/// Counts media by type, treating every type other than Picture as a video.
		/// </summary>
		private void SetMediaTile()
		{
			var medias = MediaDataManager.Medias;
			var picCount = 0;
			var vidCount = 0;
			foreach (var item in medias)
			{
				switch (item.Type)
				{
					case MediaType.Picture:
						picCount++;
						break;
					default:
						vidCount++;
						break;
				}
			}
			// Returning here means the cleanup check never runs while there is no media.
			if (picCount == 0 && vidCount == 0)
			{
				lblMediaData.Text = "No Media";
				return;
			}
			else
			{
				lblMediaData.Text = $"{picCount} Pictures / {vidCount} Videos";
			}

			// Requires loaded settings, a logged-in user and finished downloads. If any is
			// missing, the flag stays set and the check is retried on a later SetMediaTile call,
			// which every update message triggers. The flag is cleared as soon as the async check
			// reaches its first await, so an update arriving while the prompt is open does not
			// show a second one.
			if (askForMediaCleanup && SettingsDataManager.GetSettings() != null
				&& LoginManager.IsLoggedIn() && SyncManager.DownloadsCompleted())
			{
				CheckForOutdatedMedia();
				askForMediaCleanup = false;
			}
		}

		public rentazoPage()
		{
			InitializeComponent();

			NavigationPage.SetBackButtonTitle(this, "");
			NavigationPage.SetTitleIcon(this, "LogoTitle.png");

			// The holders must exist before the Set*Tile calls below, which assign their Item.
			technique = new ObservedClass<Technique>();
			roll = new ObservedClass<Roll>();
			belt = new ObservedClass<Belt>();
			seminar = new ObservedClass<Seminar>();
			tournament = new ObservedClass<Tournament>();
			note = new ObservedClass<Note>();
			team = new ObservedClass<Team>();

			SetTechniqueTile();
			SetRollTile();
			SetBeltTile();
			SetSeminarTile();
			SetTournamentTile();
			SetNoteTile();
			SetTeamTile();
			SetMediaTile();

			AddGestureRecogs();

			// Each handler posts its work to the main thread, where label updates are made. Every
			// handler also refreshes the media tile.
			MessagingCenter.Subscribe<Page, Technique>(this, "UpdateTechnique", (msgSender, arg) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					SetTechniqueTile();
					SetMediaTile();
				});
			});

			MessagingCenter.Subscribe<Page, Roll>(this, "UpdateRoll", (msgSender, arg) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					SetRollTile();
					SetMediaTile();
				});
			});

			// Roll submissions feed the roll tile's ratios, so this message refreshes the roll
			// tile.
			MessagingCenter.Subscribe<Page, RollSubmission>(this, "UpdateRollSubmission", (msgSender, arg) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					SetRollTile();
					SetMediaTile();
				});
			});

			MessagingCenter.Subscribe<Page, Belt>(this, "UpdateBelt", (msgSender, arg) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					SetBeltTile();
					SetMediaTile();
				});
			});

			MessagingCenter.Subscribe<Page, Seminar>(this, "UpdateSeminar", (msgSender, arg) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					SetSeminarTile();
					SetMediaTile();
				});
			});

			MessagingCenter.Subscribe<Page, Tournament>(this, "UpdateTournament", (msgSender, arg) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					SetTournamentTile();
					SetMediaTile();
				});
			});

			// Match results feed the tournament tile's win ratio, so this message refreshes the
			// tournament tile.
			MessagingCenter.Subscribe<Page, Match>(this, "UpdateMatch", (msgSender, arg) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					SetTournamentTile();
					SetMediaTile();
				});
			});

			MessagingCenter.Subscribe<Page, Note>(this, "UpdateNote", (msgSender, arg) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					SetNoteTile();
					SetMediaTile();
				});
			});

			MessagingCenter.Subscribe<Page, Team>(this, "UpdateTeam", (msgSender, arg) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					SetTeamTile();
					SetMediaTile();
				});
			});

			MessagingCenter.Subscribe<Page, Media>(this, "UpdateMedia", (msgSender, arg) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					SetMediaTile();
				});
			});

			// Refreshes the media tile only when the mode is switched off (arg false).
			MessagingCenter.Subscribe<Page, bool>(this, "SetMediaMode", (sender, arg) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					if (!arg)
						SetMediaTile();
				});
			});

			// Turns the tile grid red while arg is true, and otherwise restores the
			// "ButtonTextColor" resource.
			MessagingCenter.Subscribe<Page, bool>(this, "SetSyncIndicator", (sender, arg) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					object o;
					Application.Current.Resources.TryGetValue("ButtonTextColor", out o);
					tileGrid.BackgroundColor = (arg) ? Color.Red : (Color)o;
				});
			});
		}

		/// <summary>
		/// Undoes what OnAppearing adds: it hides the Android title bar image and removes the login
		/// button.
		/// </summary>
		protected override void OnDisappearing()
		{
			MainActivity.TitleBarImage.Visibility = Android.Views.ViewStates.Invisible;
			LoginManager.RemoveLoginButton();
			base.OnDisappearing();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Pages narrower than 330 units use 14-point button text, and wider pages use 16.
			int font = (this.Width < 330) ? 14 : 16;
			btnTechniques.FontSize = font;
			btnRolls.FontSize = font;
			btnBelts.FontSize = font;
			btnSeminars.FontSize = font;
			btnNotes.FontSize = font;
			btnTeams.FontSize = font;
			btnTournaments.FontSize = font;

			// The argument is true when no user name is set, whether it is empty or null.
			bottomToolbar.SetSettingsButtonsState(LoginManager.GetUserName() == "" || LoginManager.GetUserName() == null);

			(Application.Current as App).AddLoginButton(this);
			MainActivity.TitleBarImage.Visibility = Android.Views.ViewStates.Visible;
			// Collects generations 0 and 1 each time the page appears.
			GC.Collect(1);
		}

		public async void RateApp()
		{
			// "Ok" is passed as the destruction button. Only that answer opens the rating flow,
			// and cancelling returns something other than "Ok".
			var answer = await DisplayActionSheet("Would you like to rate My Bjj Notes in Google Play?", "Cancel", "Ok");
			if (answer == "Ok")
			{
				MainActivity.Instance.RateAndReview();
			}
		}

		/// <summary>
		/// Last allocated size, used to skip recomputing the grid when the size has not changed.
		/// </summary>
		private double _height = 0;
		private double _width = 0;

		/// <summary>
		/// Clearing each tile's recognizers before adding one keeps repeated calls from stacking
		/// duplicate handlers. Every handler removes the login button before pushing a new page
		/// bound to Application.Current.
		/// </summary>
		private void AddGestureRecogs()
		{
			tileTechnique.GestureRecognizers.Clear();
			tileTechnique.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command((o) =>
				{
					LoginManager.RemoveLoginButton();
					Application.Current.MainPage.Navigation.PushAsync(new TechniquesPage { BindingContext = Application.Current });
				})
			});

			tileRoll.GestureRecognizers.Clear();
			tileRoll.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command((o) =>
				{
					LoginManager.RemoveLoginButton();
					Application.Current.MainPage.Navigation.PushAsync(new RollsPage { BindingContext = Application.Current });
				})
			});

			tileBelt.GestureRecognizers.Clear();
			tileBelt.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command((o) =>
				{
					LoginManager.RemoveLoginButton();
					Application.Current.MainPage.Navigation.PushAsync(new BeltsPage { BindingContext = Application.Current });
				})
			});

			tileSeminar.GestureRecognizers.Clear();
			tileSeminar.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command((o) =>
				{
					LoginManager.RemoveLoginButton();
					Application.Current.MainPage.Navigation.PushAsync(new SeminarsPage { BindingContext = Application.Current });
				})
			});

			tileTournament.GestureRecognizers.Clear();
			tileTournament.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command((o) =>
				{
					LoginManager.RemoveLoginButton();
					Application.Current.MainPage.Navigation.PushAsync(new TournamentsPage { BindingContext = Application.Current });
				})
			});

			tileNote.GestureRecognizers.Clear();
			tileNote.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command((o) =>
				{
					LoginManager.RemoveLoginButton();
					Application.Current.MainPage.Navigation.PushAsync(new NotesPage { BindingContext = Application.Current });
				})
			});

			tileTeam.GestureRecognizers.Clear();
			tileTeam.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command((o) =>
				{
					LoginManager.RemoveLoginButton();
					Application.Current.MainPage.Navigation.PushAsync(new TeamsPage { BindingContext = Application.Current });
				})
			});

			tileMedia.GestureRecognizers.Clear();
			tileMedia.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command((o) =>
				{
					LoginManager.RemoveLoginButton();
					// Active media objects are reset before the media page opens.
					MediaDataManager.ResetActiveObjects();
					Application.Current.MainPage.Navigation.PushAsync(new MediaPage { BindingContext = Application.Current });
				})
			});
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			// The grid is recomputed when either dimension changes.
			if (_height != height || _width != width)
			{
				_height = height;
				_width = width;
				// Splits the height left after 180 units into four equal star rows. For example, a
				// height of 780 gives (780 - 180) / 4 = 150 per row.
				tileGrid.BindingContext = new { rowHeight = new GridLength((height - 180) / 4, GridUnitType.Star) };
			}
		}

		/// <summary>
		/// Collects media dated on or before today minus MaxStorageWeeks weeks, then lets the user
		/// keep them, delete them, or save each to the library and delete it.
		/// </summary>
		private async void CheckForOutdatedMedia()
		{
			// Zero disables cleanup entirely. Negative values pass this check but collect nothing,
			// because of the greater-than-zero test in the loop.
			if (SettingsDataManager.GetSettings().MaxStorageWeeks == 0)
				return;

			List<Media> medias = MediaDataManager.Medias;

			List<Media> mediasToRemove = new List<Media>();
			foreach (var item in medias)
			{
				// With 4 weeks, the cutoff is today minus 28 days, and media dated exactly on that
				// day is included.
				TimeSpan maxStorageTime = new TimeSpan(SettingsDataManager.GetSettings().MaxStorageWeeks * 7, 0, 0, 0);
				if (SettingsDataManager.GetSettings().MaxStorageWeeks > 0)
				{
					if (item.Date <= DateTime.Today.Subtract(maxStorageTime))
					{
						mediasToRemove.Add(item);
					}
				}
			}

			if (mediasToRemove.Count > 0)
			{
				// "Keep" is the destruction button. "Cancel" or a dismissed sheet falls to the
				// default branch, which also returns without changes.
				var result = await DisplayActionSheet("Cleanup media older than the max time setting?", "Cancel", "Keep", new string[] { "Delete", "Save to Library and Delete" });
				var saveToLib = false;
				switch (result)
				{
					case "Keep":
						return;
					case "Save to Library and Delete":
					case "Delete":
						saveToLib = result == "Save to Library and Delete";
						foreach (var item in mediasToRemove)
						{
							if (saveToLib)
							{
								// The saved file name is built from the media ID. Any type other
								// than Picture is saved under the .mp4 name.
								string filepicture = $"norrotec_{item.ID}.jpg";
								string filevideo = $"norrotec_{item.ID}.mp4";
								MainActivity.Instance.SaveMedia((item.Type == MediaType.Picture) ? filepicture : filevideo);
							}
							MediaDataManager.DeleteMedia(item);
						}
						break;
					default:
						return;
				}
				// Uploads run only after a delete branch has removed entries.
				MediaDataManager.UploadMedias();
				MediaDataManager.UploadActiveEntity();
			}
		}
	}
}
