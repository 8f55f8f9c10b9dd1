/*
 * Holds the media page's list items and bound commands. ReloadData either rebuilds Items from
 * every stored media, or, for one updated media or a selection change, hands the current Items to
 * the page through "ProcessSelectionData". NewItemModelFromMedia turns one Media into an ItemModel
 * and, for a video, writes a PNG thumbnail next to the video file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Input;
using Android.Graphics;
using Android.Media;
using Android.Provider;
using Xamarin.Forms;
using Xamvvm;

namespace rentazo
{
  public class MediaPageModel : BasePageModel
  {
    #region INotifyPropertyChanged Impl

    public ICommand cmdSelectMedia
    {
      get { return GetField<ICommand>(); }
      set { SetField<ICommand>(value); }
    }

    public ICommand ItemTappedCommand
    {
      get { return GetField<ICommand>(); }
      set { SetField<ICommand>(value); }
    }

    public object LastTappedItem {
      get { return GetField<object> (); }
      set { SetField<object> (value); }
    }

    public ObservableCollection<ItemModel> Items
    {
      get { return GetField<ObservableCollection<ItemModel>> (); }
      set { this.SetField<ObservableCollection<ItemModel>> (value); }
    }

    /// <summary>
    /// Pictures point at their own file, and videos at a thumbnail path made by replacing the last
    /// three characters with "png" (".../a.mp4" gives ".../a.png"). A missing video leaves the path
    /// empty and writes nothing. The thumbnail is rewritten on each call, so every full reload
    /// regenerates it.
    /// </summary>
    public static ItemModel NewItemModelFromMedia(Media media)
    {
      string filename = System.IO.Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.Personal), media.Source);
      string thumbnailPath = "";

      if (media.Type == MediaType.Video)
      {
        if (File.Exists (filename))
        {
          thumbnailPath = filename.Remove (filename.Length - 3);
          thumbnailPath = thumbnailPath + "png";

          using (var stream = new MemoryStream())
          {
            using (Bitmap thumb = ThumbnailUtils.CreateVideoThumbnail (filename, ThumbnailKind.MicroKind))
            {
              // null when the video cannot be decoded: the thumbnail stays empty.
              thumb?.Compress (Bitmap.CompressFormat.Png, 100, stream);
              stream.Seek (0, SeekOrigin.Begin);
            }

            using (var fileStream = new FileStream (thumbnailPath, FileMode.Create))
            {
              stream.CopyTo (fileStream);
              stream.Seek(0, SeekOrigin.Begin);
            }
          }
        }
      }

      // 1 is the page's unselected value.
      return new ItemModel {
        Selected = 1,
        MediaID = media.ID,
        ImageUrl = media.Type == MediaType.Video ? thumbnailPath : filename,
        Duration = media.Type == MediaType.Video ? media.VideoDuration : ""
      };
    }

    #endregion

    public MediaPageModel ()
    {
      cmdSelectMedia = new BaseCommand (
        (param) =>
        {
          ((App)Xamarin.Forms.Application.Current).OnClickSelectMedia();
        });

      // Reads the tap from LastTappedItem rather than the command parameter, and sends with the
      // top navigation page cast to MediaPage as sender, so the list page must be on top.
      ItemTappedCommand = new BaseCommand (
        (param) =>
        {
          var itemModel = LastTappedItem as MediaPageModel.ItemModel;
          if (itemModel != null)
          {
            int thisIndex = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
            MessagingCenter.Send<Page, MediaPageModel.ItemModel>((MediaPage)Application.Current.MainPage.Navigation.NavigationStack[thisIndex], "ItemClicked", itemModel);
          }
        });
    }

    /// <summary>
    /// Replies to the top navigation page, or, when casting it throws, to the page just below it.
    /// </summary>
    public void ReloadData(bool selectAll, bool setCheckboxesOnly, Media mediaUpdated)
    {
      int thisIndex = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
      MediaPage thisMediaPage;

      try
      {
        thisMediaPage = (MediaPage)Application.Current.MainPage.Navigation.NavigationStack[thisIndex];
      }
      catch (Exception)
      {
        thisIndex--;
        thisMediaPage = (MediaPage)Application.Current.MainPage.Navigation.NavigationStack[thisIndex];
      }

      // Partial update: the page edits the existing collection instead of a rebuild.
      if (setCheckboxesOnly || mediaUpdated != null)
      {
        // SelectionData is a value type, so its fields are assigned without construction.
        SelectionData data;
        data.selectAll = selectAll;
        data.media = mediaUpdated;
        data.listItems = this.Items;
        MessagingCenter.Send<Page, SelectionData>(thisMediaPage, "ProcessSelectionData", data);
        return;
      }

      List<int> mediaIDs = MediaDataManager.GetMediaIDs();
      ObservableCollection<ItemModel> partList = new ObservableCollection<ItemModel>();
      List<Media> medias = MediaDataManager.GetMedias (mediaIDs);
      foreach (Media item in medias)
      {
        partList.Add (NewItemModelFromMedia (item));
      }

      // The new collection has no selection marks, and the message below clears the page's
      // selectedMedia to match.
      this.Items = partList;

      {
        SelectionData data;
        data.selectAll = false;
        data.media = null;
        data.listItems = this.Items;
        MessagingCenter.Send<Page, SelectionData>(thisMediaPage, "ProcessSelectionData", data);
      }
    }

    #region ItemModel

    /// <summary>
    /// One list tile. Selected is 1 when unselected and 0.3 when selected; Duration is empty for
    /// non-video media.
    /// </summary>
    public class ItemModel : BaseModel
    {
      double selected;
      int mediaID;
      string imageUrl;
      string duration;

      public double Selected
      {
        get { return selected; }
        set { this.SetField<double> (ref selected, value); }
      }

      public int MediaID
      {
        get { return mediaID; }
        set { this.SetField<int> (ref mediaID, value); }
      }

      public string ImageUrl
      {
        get { return imageUrl; }
        set {this.SetField<string> (ref imageUrl, value); }
      }

      public string Duration
      {
        get { return duration; }
        set { this.SetField<string> (ref duration, value); }
      }
    }

    #endregion
  }
}
