/*
 * Loads an image file at reduced resolution and turns it upright. LoadAndResizeBitmap reads only
 * the stored dimensions first, then decodes again with a whole-number sample factor. It then asks
 * GetCameraPhotoOrientation for the EXIF rotation and, when that is nonzero, hands the bitmap to
 * RotateOrientationCall, which returns a rotated copy.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Java.IO;

public static class BitmapHelpers
{
    public static Bitmap LoadAndResizeBitmap(string fileName, int width, int height)
    {
        // First we get the the dimensions of the file on disk
		BitmapFactory.Options options = new BitmapFactory.Options { InJustDecodeBounds = true };
	    BitmapFactory.DecodeFile(fileName, options);

        int outHeight = options.OutHeight;
        int outWidth = options.OutWidth;
        // Next we calculate the ratio that we need to resize the image by
        // in order to fit the requested dimensions.
        int inSampleSize = 1;

	    // Example: a 4000x3000 file with an 800x600 target is wider than tall, so the factor is
	    // 3000/600 = 5; only the shorter side and its matching target are used.
	    if (outHeight > height || outWidth > width)
	    {
		    inSampleSize = outWidth > outHeight
			    ? outHeight / height
			    : outWidth / width;
	    }

	    // Now we will load the image and have BitmapFactory resize it for us.
	    options.InSampleSize = inSampleSize;
	    // Must be switched back off, or the second decode would again return sizes only and no
	    // pixels.
	    options.InJustDecodeBounds = false;
	    Bitmap resizedBitmap = BitmapFactory.DecodeFile(fileName, options);
		int rotate = GetCameraPhotoOrientation(Android.Net.Uri.FromFile(new Java.IO.File(fileName)),fileName);
		if (rotate != 0)
		{
			resizedBitmap = RotateOrientationCall(resizedBitmap, rotate);
		}

	    return resizedBitmap;
    }
	public static int GetCameraPhotoOrientation(Android.Net.Uri imageUri, string imagePath)
    {  
        int rotate = 0;   
        // Any failure while reading the tag, such as a missing file, leaves rotate at 0, so the
        // image comes back unrotated.
        try  
        {  
	        var exif = new Android.Media.ExifInterface(new Java.IO.File(imagePath).AbsolutePath);
            // Orientation values other than the three plain rotations, mirrored ones included,
            // fall to the default and give 0.
            int orientation =  exif.GetAttributeInt(Android.Media.ExifInterface.TagOrientation,(int)Android.Media.Orientation.Normal);

            switch (orientation)  
            {  
                case (int)Android.Media.Orientation.Rotate90:  
                    rotate = 90;  
                    break;  
                case (int)Android.Media.Orientation.Rotate180:  
                    rotate = 180;  
                    break;  
                case (int)Android.Media.Orientation.Rotate270:  
                    rotate = 270;  
                    break;  
                default:  
                    rotate = 0;   
                    break;  
            }  
        }
        catch (Exception ex)
        {
            // not found  
        }  
        return rotate;  
    }
	public static Bitmap RotateOrientationCall(Bitmap src, float degree)
    {  
        Matrix matrix = new Matrix();
        matrix.PostRotate(degree);
        // Filtering is on, and for 90 or 270 degrees the result's width and height are swapped
        // relative to src.
        return Bitmap.CreateBitmap(src, 0, 0, src.Width, src.Height, matrix, true);  
    }
}
