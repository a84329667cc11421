using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Grassland.Services
{
    /// <summary>
    /// The generic data service of an entity type: reads and writes T through the
    /// IGrasslandDataContext the container holds under ContainerName. Queries are Entity SQL over
    /// the entity set "[" + entitySetName + "]", with "it" standing for the entity.
    /// </summary>
    public class ServiceBase<T> : IServiceBase<T>, IAsyncServiceBase<T>
        where T : GrasslandEntity, new()
    {
        public ServiceBase()
        {
            // An entity names its data context with [DataContextName]; without one the
            // container's default registration is used.
            this.ContainerName = typeof(T).GetCustomAttribute<DataContextNameAttribute>(true)?.Name;
        }

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public ILicenseManager LicenseManager { get; set; }

        [Dependency]
        public GrasslandAuditService AuditService { get; set; }

        /// <summary>
        /// The name the data context is registered under in the container.
        /// </summary>
        protected string ContainerName { get; set; }

        /// <summary>
        /// The entity set T is stored in; services of irregular plurals override it. Null leaves
        /// the name to the data context (see entitySet).
        /// </summary>
        protected virtual string entitySetName
        {
            get { return null; }
        }

        /// <summary>
        /// Resolved when used, since the document service itself rests on a ServiceBase.
        /// </summary>
        protected GrasslandDocumentService DocumentService
        {
            get { return this.Container.Resolve<GrasslandDocumentService>(); }
        }

        public virtual T GetItemById(int? id, params string[] includes)
        {
            this.recheckLicense();

            using (var entities = this.createContext())
            {
                // Deleted records stay reachable by id, so links to them still resolve.
                var source = include(entities.CreateQuery<T>("[" + this.entitySet(entities) + "]"), includes);

                return source.Where(idEquals(id)).FirstOrDefault();
            }
        }

        /// <summary>
        /// id is the record's Id as text.
        /// </summary>
        public virtual T GetItem(string id, params string[] includes)
        {
            return this.GetItemById(string.IsNullOrEmpty(id) ? (int?)null : Convert.ToInt32(id), includes);
        }

        public virtual IEnumerable<T> GetCollection(string query = null, params string[] includes)
        {
            this.recheckLicense();

            return this.getQueryCollection(query, includes, null, null);
        }

        public virtual IEnumerable<T> GetAsyncCollection(int startIndex, int size, string query = null, string[] includes = null)
        {
            this.recheckLicense();

            return this.getQueryPagedCollection(startIndex, size, query, includes, null, null).Item2;
        }

        public virtual int GetAsyncCollectionCount(string query = null)
        {
            this.recheckLicense();

            using (var entities = this.createContext())
            {
                return filter(this.processCollection(entities), query, new ObjectParameter[0]).Count();
            }
        }

        /// <summary>
        /// Turns the query model into an Entity SQL filter. Query, when given, replaces the other
        /// criteria; each of MultipleFilters (or its own Query, when given) is added with AND, and
        /// AdditionalPredicate with AND to either. A PageSize of 0 returns every match, otherwise
        /// CurrentPage counts from 0.
        /// </summary>
        public virtual IResultSet<T> Query(QueryModel query)
        {
            this.recheckLicense();

            if (query == null)
                return new ResultSet<T>()
                {
                    List = GetCollection()
                };

            var parameters = new List<ObjectParameter>();

            var criteria = new List<string>();

            criteria.Add(criterion(query.QueryType, query.Type, query.SearchText, query.FilterType, query.StartDate, query.EndDate, parameters));

            if (query.MultipleFilters != null)
                query.MultipleFilters.ForEach(x => criteria.Add(string.IsNullOrEmpty(x.Query) ? criterion(x.ParameterType, x.ParameterName, x.QueryText, x.EnumValue, x.StartDate, x.EndDate, parameters) : "(" + x.Query + ")"));

            if (query.Archive != null && query.Archive.Value)
                criteria.Add("it.Archive = true");

            var queryExpression = string.Join(" AND ", criteria.Where(x => !string.IsNullOrEmpty(x)));

            if (!string.IsNullOrEmpty(query.Query))
            {
                queryExpression = query.Query;
                parameters.Clear();
            }

            if (!string.IsNullOrEmpty(query.AdditionalPredicate))
                queryExpression = string.Join(" AND ", new[] { queryExpression, query.AdditionalPredicate }.Where(x => !string.IsNullOrEmpty(x)).Select(x => "(" + x + ")"));

            var queryDirection = query.SortDirection == QuerySortDirection.Descending ? "DESC" : string.Empty;

            if (query.PageSize == 0)
            {
                var data = this.getQueryCollection(queryExpression, query.Includes, query.Sort, queryDirection, parameters.ToArray());

                return new ResultSet<T>()
                {
                    List = data,
                    PageSize = 0,
                    CurrentPage = 1,
                    TotalItems = data.Count()
                };
            }

            var paged = this.getQueryPagedCollection(query.CurrentPage * query.PageSize, query.PageSize, queryExpression, query.Includes, query.Sort, queryDirection, parameters.ToArray());

            return new ResultSet<T>()
            {
                List = paged.Item2,
                PageSize = query.PageSize,
                CurrentPage = query.CurrentPage,
                TotalItems = paged.Item1
            };
        }

        /// <summary>
        /// Stamps the audit of an auditable model and numbers a new document, then hands the model
        /// to SubmitCore; the saved model is returned with its Id set.
        /// </summary>
        public virtual T Submit(T model)
        {
            this.recheckLicense();

            if (model is IAuditable)
                this.AuditService.RecordAudit(model as IAuditable);

            var isNew = (model as IDocumentable)?.Document.Serial == 0;
            if (model is IDocumentable)
                this.DocumentService.AssignDocumentId((model as IDocumentable).Document);

            using (var entities = this.createContext())
            {
                try
                {
                    this.SubmitCore(entities, model);
                }
                catch when (isNew)
                {
                    // A new document its save refuses gives back the number it took.
                    this.DocumentService.ReleaseDocumentId((model as IDocumentable).Document);
                    throw;
                }
            }

            return model;
        }

        /// <summary>
        /// An auditable item is only flagged as deleted; any other item is removed.
        /// </summary>
        public virtual void Delete(T item)
        {
            this.recheckLicense();

            if (item is IAuditable)
            {
                this.AuditService.Delete(item as IAuditable);
            }
            else if (item is IGrasslandChangeTracker)
            {
                (item as IGrasslandChangeTracker).EntityHandler.MarkAsDeleted();
            }

            using (var entities = this.createContext())
            {
                entities.ApplyChanges(item);
                entities.Save();
            }
        }

        /// <summary>
        /// Writes the model through the data context; overrides prepare related items first.
        /// </summary>
        protected virtual void SubmitCore(IGrasslandDataContext entities, T model)
        {
            entities.ApplyChanges(model);
            entities.Save();
        }

        /// <summary>
        /// The records of T a listing sees: an auditable record flagged as deleted is left out.
        /// </summary>
        protected virtual IQueryable<T> processCollection(IGrasslandDataContext entities)
        {
            var source = entities.CreateQuery<T>("[" + this.entitySet(entities) + "]");

            if (typeof(IAuditable).IsAssignableFrom(typeof(T)))
                source = source.Where("it.Audit.Deleted = False");

            return source;
        }

        /// <summary>
        /// query is an Entity SQL predicate over "it"; sort a property path of T; direction "DESC"
        /// or empty.
        /// </summary>
        protected IEnumerable<T> getQueryCollection(string query, string[] includes, string sort, string direction, params ObjectParameter[] parameters)
        {
            using (var entities = this.createContext())
            {
                var source = filter(include(this.processCollection(entities), includes), query, parameters);

                if (!string.IsNullOrEmpty(sort))
                    source = source.OrderBy(orderKeys(sort, direction));

                return source.ToList();
            }
        }

        /// <summary>
        /// Returns the number of all matches and the take matches after the first skip, ordered by
        /// sort (by Id when none is given).
        /// </summary>
        protected Tuple<int, IEnumerable<T>> getQueryPagedCollection(int skip, int take, string query, string[] includes, string sort, string direction, params ObjectParameter[] parameters)
        {
            using (var entities = this.createContext())
            {
                var source = filter(include(this.processCollection(entities), includes), query, parameters);

                var total = source.Count();

                var keys = orderKeys(string.IsNullOrEmpty(sort) ? "Id" : sort, direction);

                var objectQuery = source as ObjectQuery<T>;
                if (objectQuery != null)
                {
                    source = objectQuery.Skip(keys, "@skip", new ObjectParameter("skip", skip))
                        .Top("@take", new ObjectParameter("take", take));
                }

                return Tuple.Create(total, (IEnumerable<T>)source.ToList());
            }
        }

        /// <summary>
        /// entitySetName, else the set of T in an Entity Framework context's model (e.g.
        /// "ProductCategories"), else the type name with an s.
        /// </summary>
        private string entitySet(IGrasslandDataContext entities)
        {
            var adapter = entities as IObjectContextAdapter;
            if (this.entitySetName != null || adapter == null)
                return this.entitySetName ?? typeof(T).Name + "s";

            var objectContext = adapter.ObjectContext;
            var container = objectContext.MetadataWorkspace.GetEntityContainer(objectContext.DefaultContainerName, DataSpace.CSpace);
            return container.BaseEntitySets.FirstOrDefault(x => x.ElementType.Name == typeof(T).Name)?.Name ?? typeof(T).Name + "s";
        }

        private IGrasslandDataContext createContext()
        {
            return this.Container.Resolve<IGrasslandDataContext>(this.ContainerName);
        }

        /// <summary>
        /// A licence found invalid on a recheck stops the call: Validate throws.
        /// </summary>
        private void recheckLicense()
        {
            if (this.LicenseManager.Rechecking)
                this.LicenseManager.Validate();
        }

        /// <summary>
        /// One criterion of a query model: a date range, an enum member, or a text match on the
        /// property path; empty when the model carries none.
        /// </summary>
        private static string criterion(string queryType, string path, string text, string enumValue, DateTime start, DateTime end, List<ObjectParameter> parameters)
        {
            if (string.IsNullOrEmpty(path))
                return string.Empty;

            var name = "p" + parameters.Count;

            if (queryType == "DateTime")
            {
                parameters.Add(new ObjectParameter(name + "s", start));
                parameters.Add(new ObjectParameter(name + "e", end));
                return string.Format("it.{0} BETWEEN @{1}s AND @{1}e", path, name);
            }

            if (queryType == "Enum")
                return string.IsNullOrEmpty(enumValue) ? string.Empty : string.Format("it.{0} = {1}", path, enumValue);

            if (string.IsNullOrEmpty(text))
                return string.Empty;

            parameters.Add(new ObjectParameter(name, "%" + text + "%"));
            return string.Format("it.{0} LIKE @{1}", path, name);
        }

        private static string orderKeys(string sort, string direction)
        {
            return ("it." + sort + " " + direction).Trim();
        }

        private static IQueryable<T> include(IQueryable<T> source, string[] includes)
        {
            if (includes != null)
                includes.ToList().ForEach(x => source = source.Include(x));

            return source;
        }

        /// <summary>
        /// Only an Entity Framework query is filtered, as with IQueryableEx.Where.
        /// </summary>
        private static IQueryable<T> filter(IQueryable<T> source, string query, ObjectParameter[] parameters)
        {
            var objectQuery = source as ObjectQuery<T>;

            if (string.IsNullOrEmpty(query) || objectQuery == null)
                return source;

            return objectQuery.Where(query, parameters);
        }

        /// <summary>
        /// it =&gt; it.Id == id, with id read from a closure so Entity Framework sends it as a
        /// parameter.
        /// </summary>
        private static Expression<Func<T, bool>> idEquals(int? id)
        {
            var it = Expression.Parameter(typeof(T), "it");
            Expression<Func<int?>> value = () => id;

            var property = Expression.Convert(Expression.Property(it, "Id"), typeof(int?));

            return Expression.Lambda<Func<T, bool>>(Expression.Equal(property, value.Body), it);
        }
    }
}
