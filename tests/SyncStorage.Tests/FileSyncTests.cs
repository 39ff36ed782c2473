/*
 * Tests three file-tracking repositories on the init-scripted database. Samples are kept as one
 * row per master. Sample configurations are read from rows inserted directly through the SQLite
 * entity. MDDB entries are keyed by master id plus the time as text. Each test adds, flags for
 * cloud sync, reads and deletes through the repository after InitAsync.
 */
using System;
using System.Threading.Tasks;
using DbPersistentStorage.Win.Models;
using DbPersistentStorage.Win.Services;
using PersistentStorage.Models;
using SQLite;
using Xunit;

namespace SyncStorage.Tests
{
    public class FileSyncTests : StorageTestBase
    {
        [Fact]
        public async Task Sample_Add_Flag_Get_Delete()
        {
            var repository = new SampleSyncRepository(this);
            await repository.InitAsync();
            await repository.AddOrUpdateEntryAsync(new SampleModel { MasterId = "M1", FileName = "s.csv", Size = 3, Time = Time });
            await repository.AddOrUpdateEntryAsync(new SampleModel { MasterId = "M1", FileName = "t.csv", Size = 4, Time = Time });
            // A second AddOrUpdate for the same master replaces the first row, so one row with the
            // later file name remains.
            Assert.Equal("t.csv", Assert.Single(await repository.GetAllModelsAsync()).FileName);

            await repository.SetSyncWithCloudFlagAsync("M1");

            var entry = await repository.GetEntryMasterId("M1");
            Assert.True(entry.IsSyncWithCloud);
            // Setting the sync flag leaves the stored Time unchanged.
            Assert.Equal(Time, entry.Time);
            await repository.DeleteByMasterId("M1");
            Assert.Empty(await repository.GetAllModelsAsync());
        }

        [Fact]
        public async Task SampleConfig_ReadsStoredRows()
        {
            using (var db = new SQLiteConnection(DbPath, false))
            {
                // The row is inserted before InitAsync through the entity type, so the repository
                // reads a row it did not write; PacketSize comes back as the model's Size.
                db.Insert(new SampleConfigSyncEntity { MasterId = "M1", FileName = "c.xml", PacketSize = 5, DownloadTime = Time });
            }
            var repository = new SampleConfigurationSyncRepository(this);
            await repository.InitAsync();

            var model = Assert.Single(await repository.GetAllModelsAsync());
            Assert.Equal(("M1", "c.xml", 5L, Time), (model.MasterId, model.FileName, model.Size, model.Time));
        }

        [Fact]
        public async Task Mddb_KeyedByMasterAndTimeText()
        {
            var repository = new MddbSyncRepository(this);
            await repository.InitAsync();
            await repository.AddOrUpdateEntryAsync(new MddbModel { MasterId = "M1", FileName = "m.xml", Time = Time });
            // The key's text is Time written as year.month.day hour:minute:second. A time one
            // second off matches nothing, and an ISO-style text throws FormatException rather than
            // returning null.
            var key = Tuple.Create("M1", "2026.01.02 03:04:05");

            await repository.SetSyncWithCloudFlagAsync(key);

            Assert.True((await repository.GetEntryMasterId(key)).IsSyncWithCloud);
            Assert.Null(await repository.GetEntryMasterId(Tuple.Create("M1", "2026.01.02 03:04:06")));
            await Assert.ThrowsAsync<FormatException>(() => repository.GetEntryMasterId(Tuple.Create("M1", "2026-01-02T03:04:05")));
            await repository.DeleteByMasterId(key);
            Assert.Empty(await repository.GetAllModelsAsync());
        }
    }
}
