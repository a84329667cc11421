/*
 * Finds the newest numeric serial recorded on purchase or quantity adjustment stock transactions.
 * GetItem ignores its arguments and walks those transactions from the highest Id down. It returns
 * the first Serial that parses as an int, or 0 when none does. Every other member throws
 * NotImplementedException.
 */
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using System.Collections.Generic;
using System.Linq;

namespace GarbeZo.Services
{
    public class SerialNumberService : IServiceBase<SerialNumber>
    {
        public SerialNumber GetItem(string id, string[] includes = null)
        {
            // skipCount counts the non-numeric serials already passed over. If the three newest
            // rows hold A1, B2 and 104, the passes with skip 0 and 1 fail to parse and the pass
            // with skip 2 returns 104.
            var skipCount = 0;
            using (var ctx=new EnterpriseContext())
            {
                StockTransaction latest = null;
                while (true)
                {
                    // Each pass runs a fresh query skipping skipCount rows, so each non-numeric
                    // serial costs one extra round trip.
                    latest = ctx.StockTransactions.Where(x => (x.TransactionType == StockTransactionType.QuantityAdjustment || x.TransactionType == StockTransactionType.Purchase) && !string.IsNullOrEmpty(x.Serial)).OrderByDescending(x => x.Id).Skip(skipCount).FirstOrDefault();
                    // Running out of rows, including the case where no row matches at all, yields
                    // LatestSerialNumber 0.
                    if (latest == null)
                    {
                        return new SerialNumber { LatestSerialNumber=0 };
                    }
                    else
                    {
                        int serial = 0;
                        // Order is by Id, not by serial value, so a larger serial on an older row
                        // is not the one returned.
                        if (int.TryParse(latest.Serial, out serial))
                        {
                            return new SerialNumber { LatestSerialNumber = serial };
                        }
                        skipCount++;
                    }
                }
            }
        }

        public SerialNumber GetItemById(int? id, string[] includes = null)
        {
            throw new System.NotImplementedException();
        }

        public SerialNumber Submit(SerialNumber model)
        {
            throw new System.NotImplementedException();
        }

        public IEnumerable<SerialNumber> GetCollection(string query = null, string[] includes = null)
        {
            throw new System.NotImplementedException();
        }

        public void Delete(SerialNumber item)
        {
            throw new System.NotImplementedException();
        }

        public IResultSet<SerialNumber> Query(QueryModel query)
        {
            throw new System.NotImplementedException();
        }
    }
}
