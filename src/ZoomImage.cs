/*
 * Shows one picture with pinch zoom, double-tap zoom and horizontal swipes to the neighbouring
 * picture. The panning and pinching flags keep pinch and pan from running together, and swipes
 * only count near normal scale. A swipe updates mediaID and sends "MediaToView" from the parent
 * page; the image in this view is not replaced here. Scale is kept within MIN_SCALE and MAX_SCALE
 * by Clamp.
 */
using Android.App;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using FFImageLoading.Forms;
using Android.Graphics;

namespace rentazo
{
  public class ZoomImage : CachedImage
  {
    double StartScale;

    double StartX;
    double StartY;
    double Direction;
    int mediaID;

    Page parentPage;

    public ZoomImage(int id, Page page, string source)
    {
      // Decoded at most 1024x1024 and re-encoded as JPEG so the zoom view holds a bounded bitmap.
      // Each load gets a new stream over the JPEG bytes.
      Bitmap bitmap = BitmapHelpers.LoadAndResizeBitmap (source, 1024, 1024);
      MemoryStream stream = new MemoryStream();
      bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
      bitmap.Recycle();
      stream.Seek (0, SeekOrigin.Begin);
      var imageSource = ImageSource.FromStream(() => new MemoryStream(stream.ToArray()));
      Device.BeginInvokeOnMainThread (() =>
        {
          this.Source = imageSource;
        });

      mediaID = id;
      parentPage = page;
      var pinch = new PinchGestureRecognizer();
      pinch.PinchUpdated += OnPinchUpdated;
      GestureRecognizers.Add(pinch);

      var pan = new PanGestureRecognizer();
      pan.PanUpdated += OnPanUpdated;
      GestureRecognizers.Add(pan);

      var swipeLeftGesture = new SwipeGestureRecognizer()
      {
        Direction = SwipeDirection.Left,
      };
      swipeLeftGesture.Swiped += OnSwipedStarted;
      swipeLeftGesture.Threshold = 10;
      var swipeRightGesture = new SwipeGestureRecognizer()
      {
        Direction = SwipeDirection.Right
      };
      swipeRightGesture.Swiped += OnSwipedStarted;
      swipeRightGesture.Threshold = 10;

      GestureRecognizers.Add (swipeLeftGesture);
      GestureRecognizers.Add (swipeRightGesture);

      var tap = new TapGestureRecognizer {NumberOfTapsRequired = 2};
      tap.Tapped += OnTapped;
      GestureRecognizers.Add(tap);

      // Starts at scale 0 with a top-left anchor; OnMeasure sets scale 1 and clears the offsets on
      // each measure.
      Scale = TranslationX = TranslationY = 0;
      AnchorX = AnchorY = 0;
    }

    protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
    {
      Scale = 1;
      TranslationX = TranslationY = 0;
      AnchorX = AnchorY = 0;

      return base.OnMeasure(widthConstraint, heightConstraint);
    }

    /// <summary>
    /// Walks the stored IDs in reverse, skipping videos and missing records; the first picture
    /// after the current one is the previous picture in stored order. With pictures 3, 5, 8 and
    /// current 5 it goes to 3; from 3, or if the current ID is not found, nothing is sent.
    /// </summary>
    void OnRightSwipe()
    {
      List<int> mediaIDs = MediaDataManager.GetMediaIDs();
      mediaIDs.Reverse();
      Media m = null;
      bool isMatch = false;
      foreach (int i in mediaIDs)
      {
        m = MediaDataManager.GetMedia (i);
        if (m != null && m.Type != MediaType.Video)
        {
          if (isMatch || i == mediaID)
          {
            if (!isMatch)
            {
              isMatch = true;
            }
            else
            {
              mediaID = i;
              MessagingCenter.Send<Page, Media> (parentPage, "MediaToView", m);
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Same walk in stored order: from 5 in 3, 5, 8 it goes to 8, and from the last picture nothing
    /// happens.
    /// </summary>
    void OnLeftSwipe()
    {
      List<int> mediaIDs = MediaDataManager.GetMediaIDs();
      Media m = null;
      bool isMatch = false;
      foreach (int i in mediaIDs)
      {
        m = MediaDataManager.GetMedia (i);
        if (m != null && m.Type != MediaType.Video)
        {
          if (isMatch || i == mediaID)
          {
            if (!isMatch)
            {
              isMatch = true;
            }
            else
            {
              mediaID = i;
              MessagingCenter.Send<Page, Media> (parentPage, "MediaToView", m);
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// A double tap toggles between normal size and MAX_SCALE, centred on the view.
    /// </summary>
    void OnTapped(object sender, EventArgs e)
    {
      if (Scale > 1)
      {
        Scale = 1;
      }
      else
      {
        AnchorX = AnchorY = 0.5;
        Scale = MAX_SCALE;
      }
    }

    bool panning;
    bool pinching;

    void OnPanUpdated(object sender, PanUpdatedEventArgs e)
    {
      if (pinching)
      {
        return;
      }

      switch (e.StatusType)
      {
        case GestureStatus.Started:
          panning = true;
          pinching = false;

          StartX = (1 - AnchorX) * Width;
          StartY = (1 - AnchorY) * Height;
          break;

        case GestureStatus.Running:
          // Direction is the drag as a fraction of the width, clamped to -1..1.
          Direction = Clamp (1 - (StartX + e.TotalX) / Width, -1, 1);
          break;

        case GestureStatus.Completed:
        case GestureStatus.Canceled:
          panning = false;
          pinching = false;
          break;
      }
    }

    void OnSwipedStarted(object sender, SwipedEventArgs e)
    {
      if (pinching)
      {
        return;
      }

      // The cast truncates, so any scale below 2 still allows swiping: 1.8 passes, 2.1 does not.
      if ((int)Scale != 1)
      {
        return;
      }

      switch (e.Direction)
      {
        case SwipeDirection.Right:
          this.OnRightSwipe ();
          break;
        case SwipeDirection.Left:
          this.OnLeftSwipe ();
          break;
      }
    }

    /// <summary>
    /// Per-gesture bounds for the pinch step; they start equal, and the first running update widens
    /// one side.
    /// </summary>
    double eScaleMin = 1;
    double eScaleMax = 1;

    void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
    {
      if (panning)
      {
        return;
      }
      switch (e.Status)
      {
        case GestureStatus.Started:
          panning = false;
          pinching = true;

          StartScale = Scale;
          AnchorX = e.ScaleOrigin.X;
          AnchorY = e.ScaleOrigin.Y;
          eScaleMin = 1;
          eScaleMax = 1;
          break;

        case GestureStatus.Running:

          // The first update fixes the direction: a grow allows steps in [1, 2], so later shrink
          // steps clamp to 1 and do nothing; otherwise [0, 1] applies. An e.Scale of exactly 1
          // picks the shrink range.
          if ((int)eScaleMax == (int)eScaleMin)
          {
            if (e.Scale > 1)
            {
              eScaleMax = 2;
            }
            else
            {
              eScaleMin = 0;
            }
          }

          var eScale = Clamp(e.Scale, eScaleMin, eScaleMax);
          // With StartScale 2, Scale 2 and a step of 1.1, this gives 2 + 0.1 × 2 = 2.2, then
          // clamped to 1..4.
          double current = Scale + (eScale - 1) * StartScale;
          Scale = Clamp(current, MIN_SCALE, MAX_SCALE);

          break;

        case GestureStatus.Completed:
        case GestureStatus.Canceled:

          if (Scale > MAX_SCALE)
          {
            this.ScaleTo (MAX_SCALE, 250, Easing.SpringOut);
          }

          if (Scale < MIN_SCALE)
          {
            this.ScaleTo (MIN_SCALE, 250, Easing.SpringOut);
          }

          this.panning = false;
          this.pinching = false;
          break;
      }
    }

    const double MIN_SCALE = 1;
    const double MAX_SCALE = 4;
    const double OVERSHOOT = 0.15;

    /// <summary>
    /// The minimum is checked first, so if minimum is above maximum, any value below minimum
    /// returns minimum.
    /// </summary>
    T Clamp<T>(T value, T minimum, T maximum) where T : IComparable
    {
      if (value.CompareTo(minimum) < 0)
        return minimum;
      else if (value.CompareTo(maximum) > 0)
        return maximum;
      else
        return value;
    }
  }
}
