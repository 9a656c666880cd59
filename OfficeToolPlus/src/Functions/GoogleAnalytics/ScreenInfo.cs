/*
 * Reads the desktop size in pixels by asking GDI for the desktop device context's resolution, and
 * releases the context before returning.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace OfficeToolPlus.Functions.GoogleAnalytics
{
    public class ScreenInfo
    {
        /// <summary>
        /// Queried again on every access with nothing cached, so a changed display setting shows up
        /// on the next read.
        /// </summary>
        public static Size DESKTOP // 以像素为单位的屏幕尺寸
        {
            get
            {
                var desktopDC = GetDC(IntPtr.Zero); // 抓住桌面DC
                // 为了在大型显示器上获得正确的大小值，调用GetDeviceCaps获取DESKTOPVERTRES和DESKTOPHORZRES的大小
                var size = new Size();
                size.Width = GetDeviceCaps(desktopDC, DESKTOPHORZRES);
                size.Height = GetDeviceCaps(desktopDC, DESKTOPVERTRES);
                // Every GetDC must be matched by a ReleaseDC, or the shared desktop context leaks.
                ReleaseDC(IntPtr.Zero, desktopDC);
                return size;
            }
        }

        [DllImport("user32.dll", EntryPoint = "GetDC")]
        private static extern IntPtr GetDC(IntPtr ptr);

        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
        private static extern int GetDeviceCaps(
            IntPtr hdc, // 设备上下文的句柄
            int nIndex // 返回信息
        );

        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        private static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDc);

        private const int DESKTOPVERTRES = 117; // 设备上下文（DC）以像素为单位的高度
        private const int DESKTOPHORZRES = 118; // 设备上下文（DC）以像素为单位的宽度
    }
}
