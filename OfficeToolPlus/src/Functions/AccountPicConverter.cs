/*
 * Loads an account picture as a WPF image by finding the ASCII marker "JFIF" in a file and
 * decoding from six bytes before it, which in a JPEG is where the start-of-image marker sits. If
 * the marker isn't found, it returns the shared user.png from the common application data folder
 * instead. Seek scans the stream byte by byte and leaves it positioned at the match, or back where
 * it started. GetBitmapImage decodes the bytes fully before its memory stream is disposed.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace OfficeToolPlus.Functions
{
    public static class AccountPicConverter
    {
        public static BitmapImage GetImage448(string filePath)
        {
            var fs = new FileStream(filePath, FileMode.Open);
            var pos = Seek(fs, "JFIF", 100);
            if (pos < 0)
            {
                fs.Close(); fs.Dispose();
                return new(new Uri(new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)).FullName + "\\Microsoft\\User Account Pictures\\user.png"));
            }
            // The buffer is the whole file's length, which is at least as many bytes as remain
            // from pos - 6.
            var bytes = new byte[Convert.ToInt32(fs.Length)];
            // Rewinds from the 'J' of "JFIF" to the JPEG start-of-image bytes, so the decoder gets
            // a complete stream.
            fs.Seek(pos - 6, SeekOrigin.Begin);
            fs.Read(bytes, 0, bytes.Length);
            fs.Close(); fs.Dispose();
            return GetBitmapImage(bytes);
        }

        private static BitmapImage GetBitmapImage(byte[] imageBytes)
        {
            var image = new BitmapImage();
            using (var mem = new MemoryStream(imageBytes))
            {
                image.BeginInit();
                image.StreamSource = mem;
                // OnLoad makes EndInit read the whole stream now, so disposing the memory stream
                // when the using ends does not break the image.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                // A frozen image is read-only and can be used from threads other than the one that
                // made it.
                image.Freeze();
            }
            return image;
        }

        private static long Seek(FileStream fs, string searchString, int startIndex)
        {
            var searchChars = searchString.ToCharArray();
            long foundPosition = -1;
            long restartPosition = startIndex;
            long matchedCount = 0;
            var originalPos = fs.Position;
            int readByte;
            while ((readByte = fs.ReadByte()) != -1)
            {
                if (readByte == searchChars[matchedCount])
                {
                    if (restartPosition == -1 && matchedCount > 0 && readByte == searchChars[0]) { restartPosition = fs.Position; }
                    // Gives the index of the first matched character, e.g. after reading "JFIF"
                    // ending at position 10 the result is 6, and leaves the stream there.
                    if (matchedCount + 1 == searchChars.Length) { foundPosition = fs.Position - searchChars.Length; fs.Position = foundPosition; break; }
                    matchedCount++;
                }
                else
                {
                    if (restartPosition > -1) { fs.Position = restartPosition + 1; matchedCount = 1; restartPosition = -1; }
                    else { matchedCount = 0; }
                }
            }

            // On no match the caller gets -1 with the stream back at its starting position.
            if (foundPosition == -1) { fs.Position = originalPos; }
            return foundPosition;
        }
    }
}
