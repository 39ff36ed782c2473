/*
 * Tests the PDE and blackbox repositories, which store process records by UUID and master together
 * with status flags. Records are added in bulk. Setting a flag moves a record out of the
 * not-synchronised query, or into and out of the requested-deletion query. Deleting by UUID
 * removes the record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DbPersistentStorage.Win.Services;
using PersistentStorage.Enums;
using PersistentStorage.Models;
using Xunit;

namespace SyncStorage.Tests
{
    public class ProcessDataTests : StorageTestBase
    {
        /// <summary>
        /// Builds a record whose file name is its UUID and whose stop time is one minute after
        /// Time.
        /// </summary>
        private static PdeModel Pde(string uuid, string master) =>
            new PdeModel { Uuid = uuid, MasterId = master, OpMode = "Auto", StartTime = Time, StopTime = Time.AddMinutes(1), Time = Time, Size = 7, FileName = uuid };

        [Fact]
        public async Task Pde_NotSynchronised_Flags_RequestedDeletion_Delete()
        {
            var repository = new PdeSyncRepository(this);
            await repository.InitAsync();
            await repository.AddEntriesAsync(new[] { Pde("a", "M1"), Pde("b", "M1"), Pde("c", "M2") });

            Assert.Equal(2, (await repository.GetNotSynchronizedGuidsAsync("M1")).Count);
            // An empty master id applies no filter, so all three records of both masters come
            // back.
            Assert.Equal(3, (await repository.GetNotSynchronizedGuidsAsync("")).Count);

            var a = (await repository.GetAllPdeOfMachineAsync("M1")).Where(p => p.Uuid == "a").ToList();
            // StopTime reads back as text in month/day/year form, with the added minute.
            Assert.Equal("01/02/2026 03:05:05", a[0].StopTime);
            await repository.SetFlagAsync(a, DataStatusFlagEnum.IsSyncWithCloud);
            // The sync flag takes "a" out of the not-synchronised list, and the deletion request
            // puts it on the requested-to-delete list.
            await repository.SetFlagAsync(a, DataStatusFlagEnum.IsMasterDeletionRequested);
            Assert.Equal(new[] { "b" }, (await repository.GetNotSynchronizedGuidsAsync("M1")).Select(p => p.Uuid));
            Assert.Equal(new[] { "a" }, (await repository.GetRequestedToDeleteGuidsAsync("M1")).Select(p => p.Uuid));

            // The deleted-on-master flag takes the record off the requested list again.
            await repository.SetFlagAsync(a, DataStatusFlagEnum.IsDeletedOnMaster);
            Assert.Empty(await repository.GetRequestedToDeleteGuidsAsync("M1"));

            await repository.DeleteByGuid("a");
            Assert.Null(await repository.GetEntryByGuid("a"));
            // Across both masters, "b" and "c" remain unsynchronised once "a" is deleted.
            Assert.Equal(2, (await repository.GetNotSynchronizedModelsAsync()).Count);
        }

        [Fact]
        public async Task Blackbox_FlagsByGuid_NotSynchronised_Delete()
        {
            var repository = new BlackboxSyncRepository(this);
            await repository.InitAsync();
            Guid first = Guid.NewGuid(), second = Guid.NewGuid();
            await repository.AddEntriesAsync(new[] { first, second }.Select(g => new BlackboxModel { Uuid = g.ToString(), MasterId = "M1", Time = Time, StartTime = Time, StopTime = Time }));

            await repository.SetFlagAsync(new HashSet<Guid> { first }, DataStatusFlagEnum.IsSyncWithCloud);
            // Blackbox flags are set through sets of Guids. Deleted-on-client does not count as
            // synchronised, so "second" stays in the not-synchronised results with that flag set.
            await repository.SetFlagAsync(new HashSet<Guid> { second }, DataStatusFlagEnum.IsDeletedOnClient);

            Assert.Equal(new[] { second.ToString() }, (await repository.GetNotSynchronizedGuidsAsync("M1")).Select(p => p.Uuid));
            Assert.True((await repository.GetNotSynchronizedModelsAsync()).Single().IsDeletedOnClient);
            // GetGuidsAsync returns both records whatever their flags.
            Assert.Equal(2, (await repository.GetGuidsAsync("M1")).Count);

            await repository.DeleteByGuid(second.ToString());
            Assert.Null(await repository.GetEntryByGuid(second.ToString()));
        }
    }
}
