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
}

[CollectionDefinition("device")]
public sealed class DeviceCollection : ICollectionFixture<DeviceFixture>;
