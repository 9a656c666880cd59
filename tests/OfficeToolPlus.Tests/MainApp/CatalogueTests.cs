/*
 * Checks three static catalogue lookups: whether the deployment tool supports a product, a
 * product's key, and the mapping between channels and feeds.
 */
using OfficeToolPlus.Office;

namespace OfficeToolPlus.Tests.MainApp;

public class CatalogueTests
{
    [Fact]
    public void ProductsListKnowsWhichProductsTheDeploymentToolInstalls()
    {
        // A lowercased product ID is still recognised.
        Assert.True(ProductsList.IsODTSupported("proplus2021volume"));
        Assert.False(ProductsList.IsODTSupported("HomeBusinessPipcRetail"));
        // An unknown product is reported as unsupported rather than raising an error.
        Assert.False(ProductsList.IsODTSupported("NoSuchProduct"));
    }

    [Fact]
    public void KeyListFindsAProductsKeyIgnoringCase()
    {
        Assert.Equal("HFPBN-RYGG8-HQWCW-26CH6-PDPVF", KeyList.GetKey("proplus2021VOLUME"));
        // A product with no key gives an empty string, not null.
        Assert.Equal(string.Empty, KeyList.GetKey("NoSuchProduct"));
    }

    [Fact]
    public void ChannelListMapsChannelIdsToFeedsAndBack()
    {
        Assert.Equal("5030841d-c919-4594-8d2d-84ae4f96e58e", ChannelList.GetFFN("PerpetualVL2021"));
        // Unlike key lookup, channel names are matched with case, so a lowercased name finds
        // nothing. An unknown feed gives null.
        Assert.Equal(string.Empty, ChannelList.GetFFN("perpetualvl2021"));
        Assert.Equal("Production::MEC", ChannelList.GetChannelInfo("55336b82-a18d-4dd6-b5f6-9e5095c314a6").Branch);
        Assert.Null(ChannelList.GetChannelInfo("unknown"));
    }
}
