/*
 * Shrinks encoded image bytes with Android's bitmap API and returns them re-encoded as JPEG. The
 * aspect ratio is kept, so the longer side matches its target size.
 */
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;

namespace MemoCourses.ViewModels
{
    public static class ImageResizer
    {
        static ImageResizer()
        {
        }
        /// <summary>
        /// Runs the resize synchronously and returns an already finished task.
        /// </summary>
        public static async Task<byte[]> ResizeImage(byte[] imageData, float width, float height)
        {
            return ResizeImageAndroid(imageData, width, height);
            
        }

        public static byte[] ResizeImageAndroid(byte[] imageData, float width, float height)
        {
            // Load the bitmap
            Bitmap originalImage = Android.Graphics.BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
            float newHeight = 0;
            float newWidth = 0;
            int originalHeight = originalImage.Height;
            int originalWidth = originalImage.Width;

            // Example: a 400x200 picture with width 50 takes the else branch, where sampleSize =
            // 400 / 50 = 8 and newHeight = 200 / 8 = 25, giving 50x25. A square picture also takes
            // this branch.
            if (originalHeight > originalWidth)
            {
                newHeight = height;
                // height is a float, so this is not integer division; the (int) casts below then
                // drop any fraction, so 15.9 becomes 15.
                float sampleSize = originalHeight / height;
                newWidth = originalWidth / sampleSize;
            }
            else
            {
                newWidth = width;
                float sampleSize = originalWidth / width;
                newHeight = originalHeight / sampleSize;
            }

            // Resize the bitmap
            Bitmap resizedImage = Bitmap.CreateScaledBitmap(originalImage, (int)newWidth, (int)newHeight, false);

            // Save the resized bitmap to a memory stream
            using (MemoryStream ms = new MemoryStream())
            {
                // Quality 100 is the highest JPEG setting; JPEG keeps no transparency.
                resizedImage.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
                // Frees both bitmaps' native memory, which each converted picture would otherwise
                // keep.
                originalImage.Recycle();
                resizedImage.Recycle();


                return ms.ToArray();
            }
        }
    }

}
