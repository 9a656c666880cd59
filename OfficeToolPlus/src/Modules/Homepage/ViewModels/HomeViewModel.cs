using System.Collections.Generic;
using System.Linq;
using System.Windows;
using OfficeToolPlus.Office;

namespace OfficeToolPlus.Modules.Homepage.ViewModels
{
    /// <summary>
    /// The installed Office, as OfficeConfiguration reads it from the registry.
    /// </summary>
    public class HomeViewModel
    {
        public HomeViewModel()
        {
            var configuration = new OfficeConfiguration();
            OfficeVisibility = configuration.HasOffice ? Visibility.Visible : Visibility.Collapsed;
            NoOfficeVisibility = configuration.HasOffice ? Visibility.Collapsed : Visibility.Visible;
            // Without Office the constructor stops here, so the list and strings keep their empty
            // defaults.
            if (!configuration.HasOffice) return;

            // A product missing from ProductsList is shown by its raw ProductID.
            Products = configuration.InstalledProductsList.Select(product => new InstalledProduct(
                ProductsList.GetProductInfo(product.ProductID)?.ProductName ?? product.ProductID, product.Version,
                string.Join(", ", product.ExcludeApps))).ToList();
            Languages = string.Join(", ", configuration.Languages);
            Platform = configuration.OfficePlatform;
            // The channel is stored as its CDN address, which ends with the channel's FFN.
            var ffn = configuration.UpdateChannel.Split('/').Last();
            // An FFN missing from the catalog shows the whole stored address.
            UpdateChannel = ChannelList.GetChannelInfo(ffn)?.DisplayName ?? configuration.UpdateChannel;
        }

        public Visibility OfficeVisibility { get; }

        public Visibility NoOfficeVisibility { get; }

        public List<InstalledProduct> Products { get; } = new();

        public string Languages { get; } = string.Empty;

        public string Platform { get; } = string.Empty;

        public string UpdateChannel { get; } = string.Empty;

        public record InstalledProduct(string Name, string Version, string ExcludedApps);
    }
}
