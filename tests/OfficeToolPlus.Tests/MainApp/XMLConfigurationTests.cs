/*
 * Tests the Office deployment configuration model. It covers a round trip through CreateXMLFile
 * and LoadXMLFile, an old channel name being read as its current one, and the install argument
 * built from channel, edition, languages and excluded apps. The round trip also shows that
 * duplicate languages are dropped while properties and a product's MAK survive.
 */
using System.Xml.Linq;
using OfficeToolPlus.Office;

namespace OfficeToolPlus.Tests.MainApp;

public class XMLConfigurationTests
{
    [Fact]
    public void AWrittenConfigurationLoadsBackTheSame()
    {
        var written = new XMLConfiguration
        {
            Description = "Office for the lab", Channel = "PerpetualVL2021", OfficeClientEdition = "64",
            SourcePath = @"\\server\office", Version = "16.0.14332.20447", MigrateArch = true,
            DisplayLevel = true, AcceptEULA = true, UpdateEnabled = false, TargetVersion = "16.0.14332.20500"
        };
        written.AddProduct(new ProductData
        {
            ProductID = "ProPlus2021Volume", LanguageID = ["en-us", "fr-fr", "en-us"],
            ExcludeApps = ["Access", "OneNote"], MAK = "HFPBN-RYGG8-HQWCW-26CH6-PDPVF"
        });
        written.AddProperty(new PropertyData { Name = "ForceAppShutdown", Value = "TRUE" });
        var folder = Directory.CreateTempSubdirectory("otp-xml-").FullName;

        written.CreateXMLFile(folder, "Configuration.xml");
        // The file is named with a backslash, as on Windows; off Windows that is its whole name.
        var file = folder + "\\Configuration.xml";
        var loaded = new XMLConfiguration();
        loaded.LoadXMLFile(XElement.Load(file));
        File.Delete(file);

        Assert.Equal(written.Description, loaded.Description);
        Assert.Equal(written.Channel, loaded.Channel);
        Assert.Equal("64", loaded.OfficeClientEdition);
        Assert.Equal(written.SourcePath, loaded.SourcePath);
        Assert.Equal(written.Version, loaded.Version);
        Assert.True(loaded.MigrateArch && loaded.DisplayLevel && loaded.AcceptEULA);
        Assert.False(loaded.UpdateEnabled);
        Assert.Equal(written.TargetVersion, loaded.TargetVersion);
        var product = Assert.Single(loaded.GetProductsToAdd());
        Assert.Equal("ProPlus2021Volume", product.ProductID);
        // The second en-us is gone, and first-seen order is kept.
        Assert.Equal(["en-us", "fr-fr"], product.LanguageID);
        Assert.Equal(["Access", "OneNote"], product.ExcludeApps);
        Assert.Equal("HFPBN-RYGG8-HQWCW-26CH6-PDPVF", product.MAK);
        Assert.Equal("TRUE", Assert.Single(loaded.GetProperties()).Value);
    }

    [Fact]
    public void OldChannelNamesLoadAsTheirCurrentOnes()
    {
        var loaded = new XMLConfiguration();
        // An Add element with only a Channel attribute is enough to load, with no product inside.
        loaded.LoadXMLFile(XElement.Parse("<Configuration><Add Channel=\"Monthly\" /></Configuration>"));

        Assert.Equal("Current", loaded.Channel);
    }

    [Fact]
    public void TheInstallArgumentOfAnAddNamesChannelPlatformCultureAppsAndCdn()
    {
        var configuration = new XMLConfiguration { Channel = "PerpetualVL2021", OfficeClientEdition = "64" };
        configuration.AddProduct(new ProductData
        {
            ProductID = "ProPlus2021Volume", LanguageID = ["fr-fr", "en-us"], ExcludeApps = ["Access", "OneNote"]
        });

        const string cdn = "http://officecdn.microsoft.com/pr/5030841d-c919-4594-8d2d-84ae4f96e58e";
        // Traced: PerpetualVL2021 maps to the feed 5030841d-…, which is used for deliverymechanism
        // and both CDN URLs. Edition 64 gives platform=x64. The first language, fr-fr, gives
        // culture and its LCID 1036. Excluded apps are lowercased and comma-joined. productstoadd
        // joins the product with version 16, its languages in order and x-none, separated by
        // underscores.
        Assert.Equal(
            "deliverymechanism=5030841d-c919-4594-8d2d-84ae4f96e58e platform=x64 culture=fr-fr lcid=1036 " +
            "ProPlus2021Volume.excludedapps.16=access,onenote productstoadd=ProPlus2021Volume.16_fr-fr_en-us_x-none " +
            $"updatesenabled.16=True mediatype.16=CDN sourcetype.16=CDN baseurl.16={cdn} cdnbaseurl.16={cdn}",
            configuration.GetInstallArgument());
    }

    [Fact]
    public void AnUnknownChannelLeavesAnEmptyArgumentAndIsRefused()
    {
        var configuration = new XMLConfiguration { Channel = "NoSuchChannel" };
        configuration.AddProduct(new ProductData { ProductID = "ProPlus2021Volume", LanguageID = ["en-us"] });

        // An unknown channel maps to no feed, so building the argument throws an ArgumentException
        // whose parameter name is deliverymechanism.
        Assert.Equal("deliverymechanism", Assert.Throws<ArgumentException>(() => configuration.GetInstallArgument()).ParamName);
    }
}
