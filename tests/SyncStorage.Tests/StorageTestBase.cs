/*
 * Gives each test instance its own temporary folder and SQLite file. The class acts as the
 * IFolderManager the repositories take, so every folder request resolves to that folder. The
 * constructor runs the init script synchronously unless asked not to.
 */
using System;
using System.IO;
using ApplicationFolderManager.Enums;
using ApplicationFolderManager.Interfaces;
using DbPersistentStorage.Win.Services;

namespace SyncStorage.Tests
{
    /// <summary>
    /// A fresh database folder with the shipped init script run, as the library's caller does.
    /// </summary>
    public abstract class StorageTestBase : IFolderManager
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "syncstorage-" + Guid.NewGuid().ToString("N"));
        protected string DbPath => Path.Combine(Folder, "sync.sqlite");
        protected static readonly string InitScript = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts", "001_Init.sql"));

        protected StorageTestBase(bool runInitScript = true)
        {
            Directory.CreateDirectory(Folder);
            if (runInitScript)
            {
                // Wait blocks until the script has run, so each test starts with the tables in
                // place; a failing script makes the constructor throw.
                new DbScriptService().RunScript(DbPath, InitScript, "001_Init").Wait();
            }
        }

        public string GetAppFolder(AppFolderEnum folder) => Folder;

        public string ConvertLocalNameToGlobal(string folder) => Path.GetFullPath(folder);

        protected static readonly DateTime Time = new DateTime(2026, 1, 2, 3, 4, 5);
    }
}
