/*
 * Resolves the path of a SQLite file in the application's database folder and hands out
 * connections to it for entity type T. InitAsync must run exactly once: before it, GetConnetion
 * and DeleteEntriesAsync throw InvalidOperationException, and a second InitAsync throws as well.
 * Every GetConnetion call builds a new SQLiteAsyncConnection on the stored path.
 */
using ApplicationFolderManager.Enums;
using ApplicationFolderManager.Interfaces;
using PersistentStorage.Interfaces;
using SQLite;
using System;
using System.Threading.Tasks;
using IOPath = System.IO.Path;

namespace DbPersistentStorage.Win.Services
{
    public class RepositoryBase<T> : IRepository
        where T : new()
    {
        private readonly IFolderManager _folderManager;
        private bool _isInitiated = false;
        private string _dbPath;

        public RepositoryBase(IFolderManager folderManager)
        {
            _folderManager = folderManager;
        }

        public async Task InitAsync(string dbName)
        {
            if (_isInitiated)
            {
                throw new InvalidOperationException($"{typeof(T)} was already initialized");
            }

            var folder = _folderManager.GetAppFolder(AppFolderEnum.Database);
            _dbPath = IOPath.Combine(_folderManager.ConvertLocalNameToGlobal(folder), dbName);
            _isInitiated = true;
        }

        public async Task DeleteEntriesAsync()
        {
            var connection = (SQLiteAsyncConnection)GetConnetion();
            // Dropping and then recreating T's table empties it and rebuilds the schema from T's
            // attributes.
            await connection.DropTableAsync<T>();
            await connection.CreateTableAsync<T>();
        }

        public object GetConnetion()
        {
            if (!_isInitiated)
            {
                throw new InvalidOperationException($"{typeof(T)} was not initialized");
            }

            // The false argument turns off storeDateTimeAsTicks, so DateTime columns are read and
            // written as text rather than as ticks.
            return new SQLiteAsyncConnection(_dbPath, false);
        }
    }
}
