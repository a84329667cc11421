/*
 * Saves audit log entries and answers filtered, sorted and paged queries over them. Submit first
 * tries to e-mail the configuration's notification address about the logged action, then always
 * stores the entry through the base service. Query turns the QueryModel fields into one Entity
 * SQL-style predicate over the alias it and adds a gateway filter taken from the payload. It then
 * hands the predicate to the base class's query helpers, either whole or paged.
 */
using FileOrganizer.Domains;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Services;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FileOrganizer.Services
{
    public class AuditLogService : ServiceBase<AuditLog>
    {
        [Dependency]
        public AccessAuthorizer AccessAuthorizer { get; set; }

        [Dependency]
        public ServiceBase<FileOrganizerConfiguration> FileOrganizerConfigurations { get; set; }

        [Dependency]
        public IServiceBase<NorrilorUser> NorrilorUsers { get; set; }

        [Dependency]
        public EmailService EmailService { get; set; }

        public override AuditLog Submit(AuditLog model)
        {

            // No notification is sent when there is no positive gateway id or when the action is
            // Explore.
            if (model.GatewayId != null && model.GatewayId.Value > 0 && model.Type != AuditLogType.Explore)
            {

                // Any failure while loading the gateway or user or while sending the mail is
                // swallowed, so the entry is still saved below.
                try
                {
                    var gateway = FileOrganizerConfigurations.GetItemById(model.GatewayId.Value, new string[] { "NotificationControlDetail" });

                    if (gateway.NotificationControlDetail != null)
                    {
                        // The name stays empty when the log has no positive user id, so the
                        // message then names no user.
                        var username = string.Empty;

                        if (model.NorrilorUserId != null && model.NorrilorUserId.Value > 0)
                            username = NorrilorUsers.GetItemById(model.NorrilorUserId.Value).Name;

                        var Subject = string.Format("File: {0} in Gateway: {1} has been {2} by {3} on {4}", model.Path, gateway.Name, model.Type, username, model.Audit.CreatedDate);
                        var Body = string.Format("File: {0} in Gateway: {1} has been {2}", model.Path, gateway.Name, model.Type);

                        EmailService.SendMail(Body, Subject, gateway.NotificationControlDetail.EmailAddress);
                    }
                }
                catch { }

            }

            return base.Submit(model);
        }

        public override IResultSet<AuditLog> Query(QueryModel query)
        {
            if (LicenseManager.Rechecking)
                LicenseManager.Validate();
      
            var queryExpression = string.Empty;

            if (query == null)
                return new ResultSet<AuditLog>()
                {
                    List = GetCollection()
                };

            if (query.QueryType == "DateTime")
            {
                // Both dates are formatted to the second, and BETWEEN includes both ends of the
                // range.
                queryExpression = string.Format("it.{0} BETWEEN DATETIME'{1:yyyy-MM-dd HH:mm:ss}' AND DATETIME'{2:yyyy-MM-dd HH:mm:ss}'", query.Type, query.StartDate, query.EndDate);
            }
            else if (query.QueryType == "Enum")
            {
                // FilterType is inserted as written, so it must already be a value the query
                // language accepts for that property.
                queryExpression = string.Format("it.{0} = {1}", query.Type, query.FilterType);
            }
            else if (!string.IsNullOrEmpty(query.SearchText) && !string.IsNullOrEmpty(query.Type))
            {
                // Single quotes in the search text are doubled so that the text stays inside the
                // literal; for Type Path and text a'b the result is it.Path LIKE '%a''b%'.
                queryExpression = string.Format("it.{0} LIKE '%{1}%'", query.Type, query.SearchText.Replace("'", "''"));
            }

            // Only Archive true adds a filter; false or null returns archived and unarchived
            // entries alike.
            if (query.Archive != null)
            {
                if (query.Archive.Value)
                {
                    if (!string.IsNullOrEmpty(queryExpression))
                    {
                        queryExpression += " AND it.Archive = true";
                    }
                    else
                    {
                        queryExpression = "it.Archive = true";
                    }
                }
            }

            if (!string.IsNullOrEmpty(query.Query))
            {
                // A raw Query string replaces everything built so far, including the archive
                // filter, but the gateway filter below is still appended to it.
                queryExpression = query.Query;
            }

            var queryDirection = string.Empty;

            // Any other direction leaves the string empty, and the helpers then receive no
            // direction keyword.
            if (query.SortDirection == QuerySortDirection.Descending)
                queryDirection = "DESC";

            if (query.Payload.ContainsKey("gatewayId"))
            {
                if (!string.IsNullOrEmpty(queryExpression))
                {
                    queryExpression += " AND ";                  
                }

                // The payload value goes through Convert.ToInt32, so a non-numeric value throws;
                // for example, gatewayId 7 after an existing filter appends AND it.GatewayId = 7.
                queryExpression += string.Format("it.GatewayId = {0}", Convert.ToInt32(query.Payload["gatewayId"].ToString()));
            }

            // PageSize 0 means no paging: every match comes back as page 1, and TotalItems is
            // their count.
            if (query.PageSize == 0)
            {
               var data  = getQueryCollection(queryExpression, query.Includes, query.Sort, queryDirection);

                var result = new ResultSet<AuditLog>()
                {
                    List = data,
                    PageSize = 0,
                    CurrentPage = 1,
                    TotalItems = data.Count()
                };

                return result;
            }
            else
            {
                // The first argument is CurrentPage times PageSize, so page 2 with size 20 gives
                // 40, which reads as an offset counted from page 0. Item1 of the result becomes
                // the total match count and Item2 the page's rows.
                var paged = getQueryPagedCollection((query.CurrentPage * query.PageSize), query.PageSize, queryExpression, query.Includes, query.Sort, queryDirection);

                var result = new ResultSet<AuditLog>()
                {
                    List = paged.Item2,
                    PageSize = query.PageSize,
                    CurrentPage = query.CurrentPage,
                    TotalItems = paged.Item1
                };

                return result;
            }

            
        }
    }
}
