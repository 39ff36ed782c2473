/*
 * Reads every SampleConfigSyncEntity row from the sync.sqlite database through a RepositoryBase
 * and returns them as SampleConfigModel objects, mapping PacketSize to Size and DownloadTime to
 * Time. InitAsync passes the file name to the base, whose connection GetAllModelsAsync casts to
 * SQLiteAsyncConnection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ApplicationFolderManager.Interfaces;
using DbPersistentStorage.Win.Models;
using PersistentStorage.Interfaces;
using PersistentStorage.Models;
using SQLite;

namespace DbPersistentStorage.Win.Services
{
  public class SampleConfigurationSyncRepository : ISampleConfigurationSyncRepository
  {
    private readonly IRepository _repositoryBase;
    private const string SampleSyncDbName = "sync.sqlite";

    public SampleConfigurationSyncRepository(IFolderManager folderManager)
    {
      _repositoryBase = new RepositoryBase<SampleConfigSyncEntity>(folderManager);
    }

    public async Task InitAsync()
    {
      await _repositoryBase.InitAsync(SampleSyncDbName);
    }

    public async Task<List<SampleConfigModel>> GetAllModelsAsync()
    {
      var db        = (SQLiteAsyncConnection)_repositoryBase.GetConnetion();
      var mCom      = await db.Table<SampleConfigSyncEntity>().ToListAsync();
      // All rows are loaded into memory before mapping. An empty table gives an empty list, and no
      // filter or sync flag is involved.
      return mCom.Select(element => new SampleConfigModel
                                    {
                                      MasterId = element.MasterId,
                                      FileName = element.FileName,
                                      Liuid = element.Liuid,
                                      Size = element.PacketSize,
                                      Time = element.DownloadTime
                                    })
                 .ToList();
    }
  }
}
