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
            var bytes = new byte[Convert.ToInt32(fs.Length)];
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
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                image.Freeze();
            }
            return image;
        }

        private static long Seek(FileStream fs, string searchString, int startIndex)
        {
            var s = searchString.ToCharArray();
            long r = -1;
            long m = startIndex;
            long c = 0;
            var originalPos = fs.Position;
            int b;
            while ((b = fs.ReadByte()) != -1)
            {
                if ((ushort)b == s[c])
                {
                    if (m == -1 && c > 0 && (ushort)b == s[0]) { m = fs.Position; }
                    if (c + 1 == s.Length) { r = fs.Position - s.Length; fs.Position = r; break; }
                    c++;
                }
                else
                {
                    if (m > -1) { fs.Position = m + 1; c = 1; m = -1; }
                    else { c = 0; }
                }
            }

            if (r == -1) { fs.Position = originalPos; }
            return r;
        }
    }
}
