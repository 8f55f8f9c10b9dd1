/*
 * Shows the stored media as a list and lets the user open, select, delete or save items, talking
 * to the page model and other pages through MessagingCenter messages. OnAppearing subscribes the
 * handlers and OnDisappearing removes them. LoadImages asks the MediaPageModel to reload, and the
 * model answers by sending "ProcessSelectionData" back, which edits the list items and
 * selectedMedia. The isTakingPicture and closePage flags decide which subscriptions survive while
 * the camera is open and whether the page is torn down when it disappears.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Timers;
using Android;
using Android.Content;
using Android.Provider;
using Android.Runtime;
using Android.Widget;
using Xamarin.Forms;
using Xamvvm;

namespace rentazo
{
  public partial class MediaPage : ListBasePage, IBasePage<MediaPageModel>
  {
    /// <summary>
    /// True while a camera flow started here is running; it keeps the "UpdateMedia" and
    /// "ProcessSelectionData" handlers subscribed across the disappear/appear the camera causes.
    /// </summary>
    bool isTakingPicture;
    bool isEditMode;
    bool isSelectAll;
    /// <summary>
    /// Media chosen in edit mode, which delete and save act on. Each item's Selected value mirrors
    /// membership: 0.3 when in the list, 1 when not.
    /// </summary>
    List<Media> selectedMedia;

    /// <summary>
    /// When true, OnDisappearing drops Content and BindingContext; it is set false before pushing
    /// the viewer or opening the camera so the page survives being covered.
    /// </summary>
    bool closePage;

    public MediaPage ()
    {
      InitializeComponent ();
      NavigationPage.SetBackButtonTitle(this, "");
      ((App)Application.Current).AddHomeButton (this);

      isTakingPicture = false;
      isEditMode = false;
      isSelectAll = false;
      selectedMedia = new List<Media>();
      bottomToolbar.SetButtonTwoEnabled (false);
			bottomToolbar.SetButtonThreeEnabled (false);
			bottomToolbar.SetButtonFourEnabled (false);
    }

    protected override void OnAppearing ()
    {
      base.OnAppearing ();
      bottomToolbar.SetButtonTwoEnabled (false);
      bottomToolbar.SetButtonThreeEnabled (false);
      bottomToolbar.SetButtonFourEnabled (false);

      if (!isTakingPicture)
      {
        this.closePage = true;
      }

      // open selected item page
      MessagingCenter.Subscribe<Page, MediaPageModel.ItemModel> (this, "ItemClicked", (sender, arg) =>
      {
        // An ID of 0 is treated as not found, and the tap is ignored.
        Media media = MediaDataManager.GetMedia (arg.MediaID);
        if (media.ID == 0)
        {
          return;
        }

        if (isEditMode)
        {
          if (selectedMedia.Contains (media))
          {
            arg.Selected = 1;
            selectedMedia.Remove (media);
          }
          else
          {
            arg.Selected = 0.3;
            selectedMedia.Add (media);
          }

          bottomToolbar.SetButtonThreeEnabled(selectedMedia.Count > 0);
			    bottomToolbar.SetButtonFourEnabled(selectedMedia.Count > 0);
        }
        else
        {
          // The viewer is pushed first, then "MediaToView" carries the media to its subscribers.
          this.closePage = false;
          Application.Current.MainPage.Navigation.PushAsync (new PhotoViewer () { BindingContext = Application.Current });
          MessagingCenter.Send<Page, Media> (this, "MediaToView", media);
        }
      });

      // listen for media page to be opened to take a picture
      MessagingCenter.Subscribe<Page, bool> (this, "SetMediaMode", (sender, arg) => { isTakingPicture = arg; });

      MessagingCenter.Subscribe<Page, bool> (this, "SetListEditMode", (sender, arg) => { this.SetEditMode(arg, false); });

      // Skipped on return from the camera, because OnDisappearing left these two subscriptions in
      // place.
      if (!isTakingPicture)
      {
        MessagingCenter.Subscribe<Page, SelectionData> (this, "ProcessSelectionData", (sender, arg) =>
        {
          ProcessSelectionData(arg);
        });

        // listen for media to change
        MessagingCenter.Subscribe<Page, Media> (this, "UpdateMedia", (msgSender, arg) =>
        {
          // The message can come from DeleteMedia's worker thread, so the reload is moved to the
          // UI thread.
          Device.BeginInvokeOnMainThread (() =>
          {
            LoadImages (false, false, arg);
            isTakingPicture = false;
          });
        });
      }

      // This must follow the "ProcessSelectionData" subscription, because ReloadData replies
      // through that message.
      if (XamvvmCore.CurrentFactory.GetPageModel<MediaPageModel> (this) == null)
      {
        LoadImages (false, false, null);
      }
    }

    /// <summary>
    /// With a media, a deleted ID removes the matching item (nothing if absent), while a stored ID
    /// appends a new item at the end. Without a media, every item is set to 0.3 or 1 per selectAll,
    /// and selectedMedia is rebuilt to match, so selectAll over 4 items leaves 4 entries.
    /// </summary>
    void ProcessSelectionData(SelectionData arg)
    {
      if (arg.media != null)
      {
        if (!MediaDataManager.GetMediaIDs().Contains(arg.media.ID))
        {
          int thisIndex = -1;
          foreach (MediaPageModel.ItemModel item in arg.listItems)
          {
            if (item.MediaID == arg.media.ID)
            {
              thisIndex = arg.listItems.IndexOf (item);
              break;
            }
          }
          if (thisIndex != -1)
          {
            arg.listItems.RemoveAt (thisIndex);
          }
        }
        else
        {
          arg.listItems.Add (MediaPageModel.NewItemModelFromMedia (arg.media));
        }
      }
      else
      {
        selectedMedia.Clear ();
        foreach (var item in arg.listItems)
        {
          item.Selected = arg.selectAll ? 0.3 : 1;
          if (arg.selectAll)
          {
            selectedMedia.Add(MediaDataManager.GetMedia(item.MediaID));
          }
        }
      }
    }

    /// <summary>
    /// Marks the page as covered so it is not torn down and keeps its update subscriptions.
    /// </summary>
    public override async void CameraClicked (object sender, EventArgs e)
    {
      this.closePage = false;
      this.isTakingPicture = true;
      ((App)Application.Current).OnClickAddMedia ();
    }

    void LoadImages (bool selectAll, bool setCheckboxesOnly, Media media)
    {
      IBaseFactory factory = XamvvmCore.CurrentFactory;
      MediaPageModel collectionModel = factory.GetPageModel<MediaPageModel> (this);
      if (collectionModel == null)
      {
        factory.SetPageModel<MediaPageModel> (this, new MediaPageModel ());
        collectionModel = factory.GetPageModel<MediaPageModel> (this);
      }

      collectionModel.ReloadData (selectAll, setCheckboxesOnly, media);
    }

    protected override void OnDisappearing ()
    {
      base.OnDisappearing ();

      // Media page unsubscribe
      MessagingCenter.Unsubscribe<Page, MediaPageModel.ItemModel> (this, "ItemClicked");
      MessagingCenter.Unsubscribe<Page, bool> (this, "SetMediaMode");
      MessagingCenter.Unsubscribe<Page, bool> (this, "SetListEditMode");

      // These stay subscribed while the camera is open so the new media still reaches this page.
      if (!isTakingPicture)
      {
        MessagingCenter.Unsubscribe<Page, Media> (this, "UpdateMedia");
        MessagingCenter.Unsubscribe<Page, SelectionData> (this, "ProcessSelectionData");
      }

      // Camera unsubscribe
      MessagingCenter.Unsubscribe<Page, Technique> (this, "SetTechnique");
      MessagingCenter.Unsubscribe<Page, Roll> (this, "SetRoll");
      MessagingCenter.Unsubscribe<Page, Belt> (this, "SetBelt");
      MessagingCenter.Unsubscribe<Page, Seminar> (this, "SetSeminar");
      MessagingCenter.Unsubscribe<Page, Tournament> (this, "SetTournament");

      // Note unsubscribe
      MessagingCenter.Unsubscribe<Page, Note> (this, "SetNote");

      // Team unsubcribe
      MessagingCenter.Unsubscribe<Page, Team> (this, "SetTeam");

      // This page has just unsubscribed from "SetMediaMode", so this send does not change its own
      // flag.
      MessagingCenter.Send<Page, bool> (this, "SetMainListEditMode", false);
      MessagingCenter.Send<Page, bool> (this, "SetMediaMode", false);

      if (closePage)
      {
        Content = null;
        BindingContext = null;
        GC.Collect (1);
      }
    }

    /// <summary>
    /// When leaving edit mode, reload false only resets the selection marks; reload true rebuilds
    /// the whole list from storage.
    /// </summary>
    void SetEditMode (bool isEdit, bool reload)
    {
      isEditMode = isEdit;
      btnSelectMedia.Text = isEditMode ? "Cancel" : "Select";

      bottomToolbar.SetButtonOneEnabled(!isEditMode);
      bottomToolbar.SetButtonTwoEnabled (isEditMode);
      bottomToolbar.SetButtonThreeEnabled (false);
			bottomToolbar.SetButtonFourEnabled (false);

      if (!isEdit)
      {
        isSelectAll = false;
        selectedMedia.Clear();
        LoadImages (false, !reload, null);
      }

      MessagingCenter.Send<Page, bool> (this, "SetMainListEditMode", isEditMode);
    }

    // delete selected clicked
    public override async void DeleteSelected (object sender, EventArgs e)
    {
      // Only an answer equal to "Cancel" aborts.
      var userAnswer = await DisplayActionSheet("Delete selected media?", "Cancel", "Ok");
      if (userAnswer == "Cancel")
      {
        return;
      }

      int numSelected = selectedMedia.Count;
      Device.BeginInvokeOnMainThread (() =>
      {
        Toast.MakeText (Android.App.Application.Context, "Busy deleting " + numSelected.ToString() + " pictures/videos...", ToastLength.Long).Show ();
      });

      await DeleteMedia ();
    }

    /// <summary>
    /// Runs on a worker thread over a copy of the selection. Under five items, each deletion sends
    /// "UpdateMedia" to remove its tile and SetEditMode then only resets the marks. From five items
    /// up, those messages are skipped and SetEditMode(false, true) rebuilds the list once: 3 items
    /// give 3 messages, 7 give one reload.
    /// </summary>
    async Task DeleteMedia()
    {
      await Task.Run (() =>
      {
        int numSelected = selectedMedia.Count;
        // A copy, since taps on the UI thread may change the selection meanwhile.
        foreach (var item in selectedMedia.ToArray())
        {
          MediaDataManager.DeleteMedia (item);

          string filename = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.Personal), item.Source);

          // For an existing video the cached tile is its thumbnail, so "clip.mp4" becomes
          // "clip.png".
          if (item.Type == MediaType.Video)
          {
            if (File.Exists (filename))
            {
              filename = filename.Remove (filename.Length - 3);
              filename = filename + "png";
            }
          }

          FFImageLoading.Forms.CachedImage.InvalidateCache (filename, FFImageLoading.Cache.CacheType.All, true);

          if (numSelected < 5)
          {
            MessagingCenter.Send<Page, Media> (this, "UpdateMedia", item);
          }
        }

        MediaDataManager.UploadMedias ();
        MediaDataManager.UploadActiveEntity ();

        Device.BeginInvokeOnMainThread (() =>
        {
          SetEditMode (false, numSelected >= 5);
        });
      });
    }

    public override async void SaveSelected (object sender, EventArgs e)
    {
      var userAnswer = await DisplayActionSheet("Save selected media to library?", "Cancel", "Ok");
      if (userAnswer == "Cancel")
      {
        return;
      }

      // save to gallery
      int numSelected = selectedMedia.Count;
      // The count is taken first because SetEditMode below clears the list.
      foreach (var item in selectedMedia)
      {
        // A picture is saved as a photo (.jpg), any other type as a video (.mp4); the names depend
        // only on the media ID.
        string jpgName = string.Format ("norrotec_{0}.jpg", item.ID);
        string mp4Name = string.Format ("norrotec_{0}.mp4", item.ID);
        rentazo.Droid.MainActivity.Instance.SaveMedia(item.Type == MediaType.Picture ? jpgName : mp4Name);
      }

      Device.BeginInvokeOnMainThread (() =>
        {
          Toast.MakeText (Android.App.Application.Context, numSelected + " items saved to Gallery", ToastLength.Long).Show ();
        });

      SetEditMode (false, false);
    }

    void Timer_Elapsed(object sender, ElapsedEventArgs e)
    {

    }

    /// <summary>
    /// The toolbar is set from selectedMedia after LoadImages, so it relies on the
    /// "ProcessSelectionData" reply having already updated the selection.
    /// </summary>
    public override async void MarkAll (object sender, EventArgs e)
    {
      isSelectAll = !isSelectAll;
      if (!isSelectAll)
      {
        selectedMedia.Clear ();
      }
      LoadImages (isSelectAll, true, null);

      bottomToolbar.SetButtonThreeEnabled(selectedMedia.Count > 0);
			bottomToolbar.SetButtonFourEnabled(selectedMedia.Count > 0);
    }
  }
}
