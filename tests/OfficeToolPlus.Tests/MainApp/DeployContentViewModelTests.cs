/*
 * Checks that the deploy view model, given the path of an XML configuration, fills its display
 * fields and keeps the parsed configuration for deployment.
 */
using OfficeToolPlus.Modules.Deploy.ViewModels;

namespace OfficeToolPlus.Tests.MainApp;

public class DeployContentViewModelTests
{
    [Fact]
    public void LoadingTheIsoConfigurationShowsItAndKeepsItForDeploy()
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory("otp-iso-").FullName, "ConfigForISO.xml");
        File.WriteAllText(file, """
            <Configuration>
              <Info Description="Lab machines" />
              <Add OfficeClientEdition="64" Channel="PerpetualVL2021">
                <Product ID="ProPlus2021Volume"><Language ID="en-us" /><Language ID="de-de" /></Product>
              </Add>
            </Configuration>
            """);
        var viewModel = new DeployContentViewModel();

        viewModel.LoadConfiguration(file);

        Assert.Equal("Lab machines", viewModel.Description);
        // Each product is shown as its ID followed by its languages in file order, joined with
        // commas inside parentheses.
        Assert.Equal(["ProPlus2021Volume (en-us, de-de)"], viewModel.Products);
        Assert.Equal("PerpetualVL2021", viewModel.Configuration.Channel);
        // The kept configuration holds exactly the one product from the file.
        Assert.Equal("ProPlus2021Volume", Assert.Single(viewModel.Configuration.GetProductsToAdd()).ProductID);
    }
}
