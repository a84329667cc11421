using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Seeds;
using Grassland.Services;
using System.Collections.Generic;
using System.ServiceModel;

namespace Grassland.Host
{
    /// <summary>
    /// The generic CRUD contract over IServiceBase&lt;T&gt;: typeName is the assembly-qualified
    /// name of the entity type T. Entities travel as GrasslandEntity, their types known through
    /// EntityProvider. It also carries the general seeds of a type.
    /// </summary>
    [ServiceContract]
    [ServiceKnownType("GetTypes", typeof(EntityProvider))]
    public interface IGrasslandCenter
    {
        [OperationContract]
        GrasslandEntity GetItemById(string typeName, int? id, string[] includes);

        [OperationContract]
        GrasslandEntity GetItem(string typeName, string id, string[] includes);

        [OperationContract]
        List<GrasslandEntity> GetCollection(string typeName, string query, string[] includes);

        [OperationContract]
        ResultSet<GrasslandEntity> Query(string typeName, QueryModel query);

        [OperationContract]
        List<GrasslandEntity> GetAsyncCollection(string typeName, int startIndex, int size, string query, string[] includes);

        [OperationContract]
        int GetAsyncCollectionCount(string typeName, string query);

        [OperationContract]
        GrasslandEntity Submit(string typeName, GrasslandEntity model);

        [OperationContract]
        void Delete(string typeName, GrasslandEntity item);

        [OperationContract]
        GenericSeed Retrieve(string typeFullName);

        [OperationContract]
        void Save(GenericSeed seeds);
    }
}
