using Host;
using Xunit;

namespace Wordpress.Tests;

/// One booted device (the stand-in phone, the web stand-ins and WordPress) shared by every test:
/// the device is one per process, so the tests run one after another in this collection.
public sealed class DeviceFixture : IAsyncLifetime
{
    public Shell Shell { get; private set; }

    public async Task InitializeAsync()
    {
        var data = Path.Combine(Path.GetTempPath(), "wp-tests-" + Guid.NewGuid().ToString("N"));
        Shell = await Shell.StartAsync(data);
    }

    public Task DisposeAsync() => Task.CompletedTask;

    /// Closes what is on top of the news screen (windows, other activities, a category's or author's posts, which
    /// stay over the drawer's screens until back closes them) and selects the drawer's home item; anew, by way of the
    /// settings, so a new news screen opens (its feed first shows the kept page 1). Gives the screen.
    public string Home(bool anew = false)
    {
        for (var i = 0; i < 5 && Shell.Invoke(() => StandIn.Device.Windows.Count > 0 || StandIn.Device.TopActivity is not Wordpress.Activities.MainActivity); i++) Shell.Run("back");
        for (var i = 0; i < 3 && Shell.Run("screen").Contains("#detailRecyle"); i++) Shell.Run("back");
        if (anew) Shell.Run("nav nav_setting");
        Shell.Run("nav nav_home");
        Shell.Run("log");
        return Shell.Run("screen");
    }

    /// Leaves the screen shown for the news screen and comes back to it by back (its view is made again, the
    /// fragment kept), then switches the connection off and on. Gives the log of that.
    public string BackAndReconnect()
    {
        Shell.Run("nav nav_home");
        Shell.Run("back");
        Shell.Run("log");
        Shell.Run("offline");
        Shell.Run("online");
        return Shell.Run("log");
    }
}

[CollectionDefinition("device")]
public sealed class DeviceCollection : ICollectionFixture<DeviceFixture>;
