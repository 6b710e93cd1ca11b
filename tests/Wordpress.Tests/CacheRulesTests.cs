/*
 * Checks CacheAdapter's expiry and replacement rules on the shared device. Until polls a condition
 * because cache writes land after the call returns. The first test adds one live entry and one
 * entry that is already expired, then checks Get, IsExpired and EmptyExpired against them. The
 * second test checks that Function.AddToCacheAsync overwrites a kept key. Each test empties the
 * keys it used before it ends.
 */
using Wordpress.Adapters;
using Wordpress.Helpers;
using Xunit;

namespace Wordpress.Tests;

/// The cache the offline feed and the lists' categories and authors rest on: expiry, and replacing a kept entry.
[Collection("device")]
public class CacheRulesTests(DeviceFixture fixture)
{
    /// CacheAdapter.Add is fire-and-forget: waits up to 5 s for what it writes to show.
    internal static async Task Until(Func<Task<bool>> done)
    {
        // Makes at most 50 checks, 100 ms apart, and returns without throwing when time runs out,
        // so the assertion that follows reports the failure.
        for (var i = 0; i < 50 && !await done(); i++) await Task.Delay(100);
    }

    [Fact]
    public async Task ExpiryDecidesWhatGetReturnsAndWhatEmptyExpiredRemoves()
    {
        _ = fixture.Shell;
        const string live = "rules-live", old = "rules-old";
        CacheAdapter.Add(live, new List<string> { "new" }, TimeSpan.FromMinutes(5));
        // A negative lifetime makes the entry expired as soon as it is written, while it still
        // exists in the store.
        CacheAdapter.Add(old, new List<string> { "old" }, TimeSpan.FromMinutes(-5));
        await Until(async () => await CacheAdapter.Exists(live) && await CacheAdapter.Exists(old));
        Assert.False(await CacheAdapter.IsExpired(live));
        Assert.Equal(["new"], await CacheAdapter.Get<List<string>>(live));
        // Asked for a string, Get gives the stored JSON text rather than a deserialized list.
        Assert.Equal("[\"new\"]", await CacheAdapter.Get<string>(live));
        Assert.True(await CacheAdapter.IsExpired(old));
        // An expired entry reads as null, and a key that was never added counts as expired.
        Assert.Null(await CacheAdapter.Get<List<string>>(old));
        Assert.True(await CacheAdapter.IsExpired("rules-none"));

        // EmptyExpired is not awaited, so the removal is polled before it is checked.
        CacheAdapter.EmptyExpired();
        await Until(async () => !await CacheAdapter.Exists(old));
        Assert.False(await CacheAdapter.Exists(old));
        Assert.True(await CacheAdapter.Exists(live));
        // Empty is awaited, so Exists can be checked right after it.
        await CacheAdapter.Empty(live);
        Assert.False(await CacheAdapter.Exists(live));
    }

    [Fact]
    public async Task AddToCacheReplacesTheKeptEntry()
    {
        _ = fixture.Shell;
        const string key = "rules-replace";
        await Function.AddToCacheAsync(key, new List<string> { "old" }, 1);
        await Until(async () => await CacheAdapter.Get<List<string>>(key) is ["old"]);
        Assert.Equal(["old"], await CacheAdapter.Get<List<string>>(key));
        await Function.AddToCacheAsync(key, new List<string> { "new" }, 1);
        await Until(async () => await CacheAdapter.Get<List<string>>(key) is ["new"]);
        // The extra pause gives a late write of the first value time to land, so the last check
        // would catch it overwriting the new one.
        await Task.Delay(500);
        Assert.Equal(["new"], await CacheAdapter.Get<List<string>>(key));
        await CacheAdapter.Empty(key);
    }
}
