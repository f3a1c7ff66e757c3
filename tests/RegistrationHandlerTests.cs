using System;
using System.IO;
using System.IO.Packaging;
using ArcGIS.Desktop.AddIns;
using ArcGIS.Desktop.AddIns.Properties;
using ArcGIS.Desktop.Internal.AddIns;
using Xunit;

namespace Security.Tests
{
  public class RegistrationHandlerTests : IDisposable
  {
    private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public RegistrationHandlerTests()
    {
      Directory.CreateDirectory(_folder);
    }

    public void Dispose()
    {
      Directory.Delete(_folder, true);
    }

    /// <summary>
    /// Writes an unsigned archive with the core properties that the dialog shows.
    /// </summary>
    private string MakeArchive(string fileName, string category)
    {
      string path = Path.Combine(_folder, fileName);
      using (Package package = Package.Open(path, FileMode.Create))
      {
        package.PackageProperties.Title = "Sample Tools";
        package.PackageProperties.Creator = "Jane Doe";
        package.PackageProperties.Version = "1.2";
        package.PackageProperties.Description = "Adds sample tools.";
        package.PackageProperties.Category = category;
      }
      return path;
    }

    [Theory]
    [InlineData(null, false)]
    [InlineData("Configuration", true)]
    public void DialogShowsTheArchiveDetailsAndTheUnsignedWarning(string category, bool isConfiguration)
    {
      var viewModel = new MainDlgViewModel(new RegistrationHandler(MakeArchive("sample.zip", category)));

      Assert.Equal("Sample Tools", viewModel.Name);
      Assert.Equal("Jane Doe", viewModel.Author);
      Assert.Equal("1.2", viewModel.Version);
      Assert.Equal("Adds sample tools.", viewModel.Description);
      Assert.Equal(isConfiguration, viewModel.IsConfiguration);
      string kind = isConfiguration ? Resources.Configuration : Resources.AddIn;
      foreach (string label in new[] { viewModel.Title, viewModel.InstallLabel, viewModel.NotSignedLabel, viewModel.ValidationLabel })
        Assert.Contains(kind, label);
      Assert.True(viewModel.DoesntHaveSignatures);
      Assert.True(viewModel.AuthenticationFailed);
      Assert.False(viewModel.ShowCert.CanExecute(null));
    }

    [Fact]
    public void InstallCopiesAnAddInAndAConfigurationIntoTheirFolders()
    {
      string dataHome = Path.Combine(_folder, "data");
      Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
      string addIns = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AddIns");
      Assert.StartsWith(dataHome, addIns);
      // An earlier copy of the add-in is replaced.
      Directory.CreateDirectory(addIns);
      File.WriteAllText(Path.Combine(addIns, "tools.zip"), "old");

      new RegistrationHandler(MakeArchive("tools.zip", null)).Register();
      new RegistrationHandler(MakeArchive("settings.zip", "Configuration")).Register();

      Assert.Equal(File.ReadAllBytes(Path.Combine(_folder, "tools.zip")), File.ReadAllBytes(Path.Combine(addIns, "tools.zip")));
      Assert.True(File.Exists(Path.Combine(addIns, "Configurations", "settings.zip")));
      Assert.False(File.Exists(Path.Combine(addIns, "settings.zip")));
    }
  }
}
