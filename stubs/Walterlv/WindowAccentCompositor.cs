// Stand-in for Walterlv.Windows.Effects: a window effect, not rebuilt here. Setting it changes
// nothing on the window.
using System.Windows;

namespace Walterlv.Windows.Effects;

public class WindowAccentCompositor
{
    public WindowAccentCompositor(Window window)
    {
    }

    public System.Drawing.Color Color { get; set; }

    public bool? IsEnabled { get; set; }
}
