/*
 * Loads an image picked through a content URI, shrinks it and turns it upright using its EXIF
 * orientation. getRealPathFromURI finds a file path because ExifInterface reads from a file, while
 * the pixels themselves come through the content resolver's stream. DecreaseImageSize scales the
 * image to a target size in dp times the screen density, and exifToDegrees turns the EXIF tag into
 * the rotation applied at the end.
 */
using System;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Java.IO;

namespace JalsaNor.Handlers
{
    public static class ImageHandler
    {
        /// <summary>
        /// The longer side is set to imageviewSize times the density and the aspect ratio is kept.
        /// For example, a 400x200 image with size 24 at density 3 has ar = 2, so it becomes 72x36.
        /// Square and portrait images take the else branch and fix the height instead.
        /// </summary>
        public static Bitmap DecreaseImageSize(Bitmap image, float imageviewSize)
        {
            float height, width;
            width = image.Width;
            height = image.Height;

            float ar = width / height;

            if (ar > 1)
            {
                width = imageviewSize * Helpers.StorageHelper.GetScreenDensity();
                // The derived side is cut to a whole number of pixels before the final cast.
                height = (int)(width / ar);
            }
            else
            {
                height = imageviewSize * Helpers.StorageHelper.GetScreenDensity();
                width = (int)(height * ar);
            }


            return Bitmap.CreateScaledBitmap(image, (int)width, (int)height, true);
        }

        /// <summary>
        /// Reads the "_data" column of the content provider. If there is no cursor, no such column,
        /// or no row, the URI's own path is returned instead.
        /// </summary>
        public static String getRealPathFromURI(Android.Net.Uri contentURI, Context context)
        {
            String result;
            ICursor cursor = context.ContentResolver.Query(contentURI, null,
                null, null, null);
            if (cursor == null)
            { // Source is Dropbox or other similar local file
              // path
                result = contentURI.Path;
            }
            else
            {
                try
                {
                    int idx = cursor
                        .GetColumnIndex("_data");
                    result = (idx >= 0 && cursor.MoveToFirst()) ? cursor.GetString(idx) : contentURI.Path;
                }
                finally
                {
                    // The finally block closes the cursor even if reading the row throws.
                    cursor.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// Only the three rotation values are mapped. Every other EXIF value, including the flip
        /// values and Normal, gives 0.
        /// </summary>
        public static int exifToDegrees(int exifOrientation)
        {
            if (exifOrientation == (int)Android.Media.Orientation.Rotate90)
            {
                return 90;
            }
            else if (exifOrientation == (int)Android.Media.Orientation.Rotate180)
            {
                return 180;
            }
            else if (exifOrientation == (int)Android.Media.Orientation.Rotate270)
            {
                return 270;
            }

            return 0;
        }

        public static Bitmap GetBitmapFromUri(Android.Net.Uri uri, Context context)
        {
            string filepath = getRealPathFromURI(uri, context);

            File imageFile = new File(filepath);
            System.IO.Stream stream = context.ContentResolver.OpenInputStream(uri);
            var imagebmp = BitmapFactory.DecodeStream(stream);

            // The image is scaled before it is rotated, so the matrix works on the small bitmap.
            // The 24 is the target size in dp.
            Bitmap bitmap = DecreaseImageSize(imagebmp, 24);

            // EXIF is read from the resolved file path, not from the stream. The path must
            // therefore point to a readable file.
            ExifInterface exifInterface = new ExifInterface(imageFile.AbsolutePath);
            int orientation = exifInterface.GetAttributeInt(ExifInterface.TagOrientation, (int)Android.Media.Orientation.Normal);

            int rotationInDegrees = exifToDegrees(orientation);

            Matrix matrix = new Matrix();
            // For the Normal orientation exifToDegrees gives 0, so the prerotation is by zero
            // degrees and the bitmap stays as it is.
            if (orientation != 0)
            {
                matrix.PreRotate(rotationInDegrees);
            }

            return Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
        }
    }
}
