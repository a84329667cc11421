using Grassland.Enterprise.Domain.DTO.Accounts;
using System;
using System.Collections.Generic;

namespace ObsaLin.Services
{
    /// <summary>
    /// The rest of IServiceBase for the cash book transaction export: as with CashBookExportService,
    /// only Query is implemented; every other member throws NotImplementedException.
    /// </summary>
    public partial class CashBookTransactionExportService
    {
        public CashBookTransactionExport GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public CashBookTransactionExport GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public CashBookTransactionExport Submit(CashBookTransactionExport model)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<CashBookTransactionExport> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public void Delete(CashBookTransactionExport item)
        {
            throw new NotImplementedException();
        }
    }
}
