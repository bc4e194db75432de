/*
 * Checks that settings written by UserSettingsCrud load back unchanged, that an empty data folder
 * yields default values, and how ChangeProcessModel.IsFileInFolder reports present, absent and
 * missing-folder cases.
 */
using JRDBer4TF.Models;
using JRDBer4TF.Services.Settings;

namespace JRDBer4TF.Tests;

public class SettingsTests
{
    [Fact]
    public void SavedSettingsLoadBack()
    {
        UserSettingsCrud.SaveSettings(new UserSettings { JrdbId = "member", Password = "secret", TfjvPath = @"C:\TFJV", Mark03 = 12, KyIdm = true });

        var loaded = UserSettingsCrud.LoadSettings();

        Assert.Equal(("member", "secret", @"C:\TFJV", 12, true), (loaded.JrdbId, loaded.Password, loaded.TfjvPath, loaded.Mark03, loaded.KyIdm));
    }

    [Fact]
    public void MissingSettingsFileLoadsDefaults()
    {
        // A fresh empty folder holds no settings file, so LoadSettings has to fall back to
        // defaults: empty ID, zero mark, false flag.
        var dataHome = TestSetup.NewFolder();
        var previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
        try
        {
            var loaded = UserSettingsCrud.LoadSettings();

            Assert.Equal(("", 0, false), (loaded.JrdbId, loaded.Mark02, loaded.OddsFile));
        }
        finally
        {
            // Restored in finally because every other test shares this variable; tests run one at
            // a time, so this swap stays local.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
        }
    }

    [Fact]
    public void IsFileInFolder()
    {
        var folder = TestSetup.NewFolder();
        File.WriteAllText(Path.Combine(folder, "KYI250105.zip"), "");
        var model = new ChangeProcessModel();

        Assert.True(model.IsFileInFolder(folder, "KYI250105.zip"));
        Assert.False(model.IsFileInFolder(folder, "CYB250105.zip"));
        // A folder that does not exist gives false rather than an exception.
        Assert.False(model.IsFileInFolder(Path.Combine(folder, "absent"), "KYI250105.zip"));
    }
}
