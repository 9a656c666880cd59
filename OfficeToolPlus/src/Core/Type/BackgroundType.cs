namespace OfficeToolPlus.Core.Type
{
    public enum BackgroundType
    {
        None,

        Image,

        Bing,

        Acrylic,

        AcrylicWithImage
    }
}
