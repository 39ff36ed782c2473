/*
 * Records downloaded packets in the sync.sqlite database as MddbSyncEntity rows and maps them to
 * MddbModel, renaming PacketSize to Size and DownloadTime to Time. Rows are found by a tuple whose
 * first item is the master id and whose second is the download time as text. The lookup, flag and
 * delete methods parse that text the same way, and a row is matched only when both parts agree.
 * InitAsync passes the shared file name to the base, and every other method casts that base's
 * connection and uses it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using ApplicationFolderManager.Interfaces;
using DbPersistentStorage.Win.Models;
using PersistentStorage.Interfaces;
using PersistentStorage.Models;
using SQLite;

namespace DbPersistentStorage.Win.Services
{
  public class MddbSyncRepository : IMddbSyncRepository
  {
    private readonly IRepository  _repositoryBase;
    private const   string MddbSyncDbName = "sync.sqlite";

    public MddbSyncRepository(IFolderManager folderManager)
    {
      _repositoryBase = new RepositoryBase<MddbSyncEntity>(folderManager);
    }

    public async Task InitAsync()
    {
      await _repositoryBase.InitAsync(MddbSyncDbName);
    }

    public async Task<List<MddbModel>> GetAllModelsAsync()
    {
      var db   = (SQLiteAsyncConnection) _repositoryBase.GetConnetion();
      var mCom = await db.Table<MddbSyncEntity>().ToListAsync();
      // Returns every row; an empty table gives an empty list.
      return mCom.Select(element => new MddbModel
                                    {
                                      MasterId = element.MasterId,
                                      FileName = element.FileName,
                                      IsSyncWithCloud = element.IsSyncWithCloud,
                                      Liuid = element.Liuid,
                                      Size = element.PacketSize,
                                      Time = element.DownloadTime
                                    })
                 .ToList();
    }

    public async Task SetSyncWithCloudFlagAsync(Tuple<string, string> tuple)
    {
      var db = (SQLiteAsyncConnection) _repositoryBase.GetConnetion();
      var queryResult = db.Table<MddbSyncEntity>();
      // Item2 must have exactly this form: four-digit year, month and day separated by dots, a
      // space, then 24-hour hours, minutes and seconds with colons. Any other form throws
      // FormatException before the query runs.
      var parsedTime = DateTime.ParseExact(tuple.Item2, "yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
      // Both the master id and the download time must match. The time is compared for equality
      // with the parsed value, which carries no fractional seconds.
      var entity = await queryResult.Where(o => o.MasterId == tuple.Item1 && o.DownloadTime == parsedTime)
                                         .FirstOrDefaultAsync();

      if (entity != null)
      {
        // The flag is only ever set to true here. When no row matches, nothing is written.
        entity.IsSyncWithCloud = true;
        await db.UpdateAsync(entity);
      }
    }

    public async Task AddOrUpdateEntryAsync(MddbModel model)
    {
      var db = (SQLiteAsyncConnection) _repositoryBase.GetConnetion();
      var entity = new MddbSyncEntity
                   {
                     DownloadTime = model.Time,
                     FileName = model.FileName,
                     IsSyncWithCloud = model.IsSyncWithCloud,
                     Liuid = model.Liuid,
                     MasterId = model.MasterId,
                     PacketSize = model.Size
                   };
      // Inserts a new row on each call without looking up an existing one.
      await db.InsertAsync(entity);
    }

    public async Task DeleteByMasterId(Tuple<string, string> tuple)
    {
      var db = (SQLiteAsyncConnection) _repositoryBase.GetConnetion();
      var queryResult = db.Table<MddbSyncEntity>();
      var parsedTime = DateTime.ParseExact(tuple.Item2, "yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
      var entity = await queryResult.Where(o=>o.MasterId == tuple.Item1 && o.DownloadTime == parsedTime).FirstOrDefaultAsync();
      if (entity != null)
      {
        await db.DeleteAsync(entity);
      }
    }

    public async Task<MddbModel> GetEntryMasterId(Tuple<string, string> tuple)
    {
      var db = (SQLiteAsyncConnection) _repositoryBase.GetConnetion();
      var queryResult = db.Table<MddbSyncEntity>();
      var parsedTime = DateTime.ParseExact(tuple.Item2, "yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
      var entity = await queryResult.Where(o=>o.MasterId == tuple.Item1 && o.DownloadTime == parsedTime).FirstOrDefaultAsync();
      if (entity != null)
      {
        return new MddbModel
               {
                 MasterId = entity.MasterId,
                 FileName = entity.FileName,
                 IsSyncWithCloud = entity.IsSyncWithCloud,
                 Liuid = entity.Liuid,
                 Size = entity.PacketSize,
                 Time = entity.DownloadTime
               };
      }

      // Null signals that no row has this master id and time.
      return null;
    }
  }
}
