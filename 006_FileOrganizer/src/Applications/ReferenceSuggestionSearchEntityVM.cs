/*
 * Entity-search view model that fetches reference suggestions for one gateway. Callers set
 * GatewayId, ReferenceName, References and UserTime beforehand. Each non-empty search text then
 * sends all of them in a ReferenceSuggestionQueryModel through the current Service. The returned
 * list becomes QueryCollection.
 */
using FileOrganizer.Common;
using FileOrganizer.Domains.DTO;
using Grassland.Declarative;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace FileOrganizer.Applications
{
    [AutoCommands]
    public class ReferenceSuggestionSearchEntityVM : Grassland.Applications.GrasslandEntitySearchVM<ReferenceSuggestionDTO>
    {
        private bool remote;
        public ReferenceSuggestionSearchEntityVM()
            : base(null, null, null)
        {
            this.PropertyChanged += ReferenceSuggestionSearchEntityVM_PropertyChanged;
        }

        private void ReferenceSuggestionSearchEntityVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Service")
            {
            }
        }

        public int GatewayId { get; set; }
        public string ReferenceName { get; set; }
        [Dependency]
        public IUnityContainer Container { get; set; }
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        public Dictionary<string, string> References { get; set; }

        /// <summary>
        /// The time the user gave for the filing, which a time rule of the gateway files by.
        /// </summary>
        public DateTime UserTime { get; set; }

        /// <summary>
        /// Reads and writes the backing field directly, raising no change notification.
        /// </summary>
        public bool Remote
        {
            get
            {
                return remote;
            }
            set
            {
                remote = value;
            }
        }

        protected override void query(string item)
        {
            // Empty or null text sends no query and leaves the previous QueryCollection in place.
            if (!string.IsNullOrEmpty(item))
            {
                // Example: text "inv" with GatewayId 3 asks for name matches of kind
                // ReferenceName, with a page size of 5 and the payload {"id": "3"}.
                this.QueryCollection = this.Service.Query(new ReferenceSuggestionQueryModel
                {
                    Type = "Name",
                    SearchText = item,
                    QueryType = ReferenceName,
                    PageSize = 5,
                    References = this.References,
                    UserTime = this.UserTime,
                    Payload = new Dictionary<string, string>
                    {
                        {"id",GatewayId.ToString()}
                    }
                }).List;
            }
        }
    }
}
