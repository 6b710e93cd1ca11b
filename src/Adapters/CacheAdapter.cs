/*
 * Keeps a key-value cache in a SQLite file in the app data folder, with each entry stored as JSON
 * text and a UTC expiry. Every public method first awaits Init, which opens the shared connection
 * and creates the table once, and then works on the rows that match a key. Failures are swallowed,
 * so reads fall back to false, default or expired.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using SQLite;
using Wordpress.Helpers;

namespace Wordpress.Adapters;

public static class CacheAdapter
{
    /// <summary>
    /// Shared by every call and null until the first Init, which then keeps it for the life of the
    /// process.
    /// </summary>
    private static SQLiteAsyncConnection _database;

    private static async Task Init()
    {
        if (_database != null)
        {
            return;
        }

        // The third argument stores DateTime values as ticks, and FullMutex serializes use of this
        // one connection across threads.
        _database = new SQLiteAsyncConnection(Path.Combine(FileSystem.AppDataDirectory, AppInfo.PackageName + "-Cache.db"),
            SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex | SQLiteOpenFlags.ReadWrite, true);


        await _database.CreateTableAsync<CacheContent>().ConfigureAwait(false);
    }

    /// <summary>
    /// This is fire-and-forget, so callers cannot await the insert or see its errors. A key that
    /// already has rows gets one more row rather than a replacement, and null data is not stored.
    /// </summary>
    public static async void Add<T>(string key, T data, TimeSpan expireIn)
    {
        try
        {
            if (data == null)
            {
                return;
            }

            await Init().ConfigureAwait(false);
 
            var ent = new CacheContent
            {
                Key = key,
                ExpirationDate = GetExpiration(expireIn),
                CacheData = GetJson.SerializeData(data),
            };

            await _database.InsertAsync(ent).ConfigureAwait(false);
        }
        catch (Exception)
        {
            //ignore
        }
    }

    public static async Task<bool> Exists(string key)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException("Key can not be null or empty.", nameof(key));
            }

            await Init().ConfigureAwait(false);
            // Counts any row, expired or not, so this can be true while Get returns default for
            // the same key.
            var count = await _database.Table<CacheContent>().Where(d => d.Key == key).CountAsync().ConfigureAwait(false);
            return count > 0;
        }
        catch (Exception)
        {
            // do nothing
        }

        return false;
    }

    public static async Task<T> Get<T>(string key)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException("Key can not be null or empty.", nameof(key));
            }

            T result = default;
            await Init().ConfigureAwait(false);

            var ent = await _database.Table<CacheContent>().Where(d => d.Key == key).FirstOrDefaultAsync();
            // IsExpired does its own lookup, so a missing row, a past expiry or a failed check all
            // return default here.
            if (ent == null || await IsExpired(key).ConfigureAwait(false))
            {
                return result;
            }

            // Strings come back as the stored text. For a value type with null data, the unboxing
            // cast throws and the catch returns default.
            return !IsString<T>() && ent.CacheData != null ? GetJson.DeserializeData<T>(ent.CacheData) : (T)(object)ent.CacheData;
        }
        catch (Exception)
        {
            // do nothing
        }

        return default;
    }

    private static bool IsString<T>()
    {
        var t = typeof(T);
        // Unwraps Nullable<T> first, so int? is judged as int.
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>))
        {
            t = Nullable.GetUnderlyingType(t);
        }

        return Type.GetTypeCode(t) == TypeCode.String;
    }

    public static async Task<bool> IsExpired(string key)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException("Key can not be null or empty.", nameof(key));
            }

            await Init().ConfigureAwait(false);
            var ent = await _database.Table<CacheContent>().Where(d => d.Key == key).FirstOrDefaultAsync();
            // An expiry equal to the current instant does not yet count as expired.
            return ent == null || (DateTime.UtcNow > ent.ExpirationDate.ToUniversalTime());
        }
        catch (Exception)
        {
            return true;
        }
    }

    public static async void EmptyExpired()
    {
        try
        {
            await Init().ConfigureAwait(false);
            // Fire-and-forget like Add: it loads every expired row, then deletes each one by Id.
            var data = await _database.Table<CacheContent>().Where(d => d.ExpirationDate < DateTime.UtcNow).ToListAsync();
            foreach (var v in data)
            {
                await _database.DeleteAsync<CacheContent>(v.Id).ConfigureAwait(false);
            }
        }
        catch (Exception)
        {
            //ignore
        }
    }

    public static async Task Empty(params string[] key)
    {
        try
        {
            foreach (var k in key)
            {
                if (string.IsNullOrWhiteSpace(k))
                {
                    continue;
                }

                await Init().ConfigureAwait(false);
                // Removes every row with this key, including repeats left by earlier Add calls.
                await _database.Table<CacheContent>().DeleteAsync(d => d.Key == k);
            }
        }
        catch (Exception)
        {
            //ignore
        }
    }

    private static DateTime GetExpiration(TimeSpan timeSpan)
    {
        DateTime expire;
        try
        {
            expire = DateTime.UtcNow;
            // When the sum leaves DateTime's range, Add throws and the catch clamps by the sign of
            // the span's Milliseconds component. For TimeSpan.MaxValue that component is 477,
            // which gives DateTime.MaxValue.
            expire = expire.Add(timeSpan);
        }
        catch
        {
            if (timeSpan.Milliseconds < 0)
            {
                expire = DateTime.MinValue;
            }
            else
            {
                expire = DateTime.MaxValue;
            }
        }

        return expire;
    }
  
    /// <summary>
    /// Key is neither unique nor indexed, so several rows may share a key and lookups read the
    /// first match.
    /// </summary>
    private record CacheContent
    {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }
        public string Key { get; init; }
        public string CacheData { get; init; }
        public DateTime ExpirationDate { get; init; }
    }
}
