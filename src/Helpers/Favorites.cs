/*
 * Keeps favorite posts in a local SQLite file in the app data directory through one lazily opened,
 * shared async connection. Each public method first ensures the Favorites table exists, then runs
 * a single insert, query or delete on it, so callers need no setup step.
 */
using Microsoft.Maui.Storage;
using SQLite;

namespace Wordpress.Helpers;

public class Database
{
    const string DbName = "com.braritor.hikoora.db";

    static SQLiteAsyncConnection _connection;

    static string DbPath => Path.Combine(FileSystem.AppDataDirectory, DbName);

    /// <summary>
    /// The connection is created on first use and reused afterwards; the flags create the file if
    /// it is missing, and the final true stores DateTime values such as Published as ticks.
    /// </summary>
    static SQLiteAsyncConnection _database => _connection ??= new SQLiteAsyncConnection(DbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache, true);
    static Task CreateTableIfNotExistsAsync<TTable>()
        where TTable : class, new()
    {
        return _database.CreateTableAsync<TTable>();
    }

    public static async Task<bool> AddFavoriteAsync<TTable>(TTable item)
        where TTable : class, new()
    {
        await CreateTableIfNotExistsAsync<Favorites>().ConfigureAwait(false);
        // InsertAsync returns the number of rows added, so true means one row was written.
        return await (_database?.InsertAsync(item)).ConfigureAwait(false) > 0;
    }

    public static async Task<List<Favorites>> GetAll()
    {
        await CreateTableIfNotExistsAsync<Favorites>().ConfigureAwait(false);
        return await (_database?.Table<Favorites>().ToListAsync()).ConfigureAwait(false);
    }

    public static async Task<int> GetKeyByPostIdAsync(string postId)
    {
        await CreateTableIfNotExistsAsync<Favorites>().ConfigureAwait(false);
        return (await (_database?.Table<Favorites>().Where(d => d.PostId == postId).FirstOrDefaultAsync()).ConfigureAwait(false)).Id;
    }

    public static async Task<int> GetKeyByTitleAsync(string title)
    {
        await CreateTableIfNotExistsAsync<Favorites>().ConfigureAwait(false);
        // Matches the title exactly and returns the first match only, so duplicate titles resolve
        // to one arbitrary row. No match gives 0, a key no row has.
        return (await (_database?.Table<Favorites>().Where(d => d.Title == title).FirstOrDefaultAsync()).ConfigureAwait(false))?.Id ?? 0;
    }

    public static async Task<int> CheckExistAsync(string postId)
    {
        await CreateTableIfNotExistsAsync<Favorites>().ConfigureAwait(false);
        // Returns a count rather than a bool; since PostId is not unique, a post saved twice gives
        // 2, so callers should test for greater than zero.
        return await (_database?.Table<Favorites>().Where(d => d.PostId == postId).CountAsync()).ConfigureAwait(false);
    }

    public static async Task DeleteOneAsync(int key)
    {
        await CreateTableIfNotExistsAsync<Favorites>().ConfigureAwait(false);
        // Deletes by primary key; a key of 0, as returned for a missing title, matches no row and
        // deletes nothing.
        await (_database?.DeleteAsync<Favorites>(key)).ConfigureAwait(false);
    }

    public static async Task DeleteAllAsync()
    {
        await CreateTableIfNotExistsAsync<Favorites>().ConfigureAwait(false);
        await (_database?.DeleteAllAsync<Favorites>()).ConfigureAwait(false);
    }

    public class Favorites
    {
        /// <summary>
        /// SQLite assigns Id on insert, starting at 1.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Title { get; set; }
        public string Image { get; set; }
        public string Content { get; set; }
        public string Author { get; set; }
        public string AuthorPic { get; set; }
        public string Category { get; set; }
        public string CategoryId { get; set; }
        /// <summary>
        /// PostId carries no unique constraint, so the same post can be stored more than once.
        /// </summary>
        public string PostId { get; set; }
        public DateTime Published { get; set; }
    }
}
