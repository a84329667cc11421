/*
 * Supplies sales people to a selection control as (Id, Name) pairs. The constructor may first
 * create a sales person named after the current user, using its parameters because Unity sets the
 * [Dependency] properties only after construction. SalesPersonList is built on first read from
 * those injected properties and then cached, so later additions do not appear in it.
 */
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObsaLin.Applications
{
    public class SalesPersonSelectionVM : NotificationObject
    {
        private List<Tuple<Int32?, String>> salesPersonList = null;
        [Dependency]
        public IServiceBase<SalesPerson> SalesPersons { get; set; }

        [Dependency]
        public IGrasslandSecurityGuard SecurityGuard { get; set; }

        public SalesPersonSelectionVM(IConfigurationManager configurationManager, IServiceBase<SalesPerson> salesPersons, IGrasslandSecurityGuard securityGuard)
        {
            if (configurationManager.Set<CRMConfiguration>().Get(x => x.SalesPerson.AutomaticallyCreateUsingUserName))
            {
                if (!String.IsNullOrEmpty(securityGuard.CurrentUser))
                {
                    // Doubling quotes keeps a name such as O'Brien inside the filter's string
                    // literal as O''Brien.
                    if (!salesPersons.GetCollection(String.Format("it.Name = '{0}'", securityGuard.CurrentUser.Replace("'", "''"))).Any())
                    {
                        salesPersons.Submit(new SalesPerson() { Name = securityGuard.CurrentUser });
                    }
                }
            }
        }

        public List<Tuple<Int32?, String>> SalesPersonList
        {
            get
            {
                if (salesPersonList == null)
                {
                    salesPersonList = SalesPersons.GetCollection().Select(x => new Tuple<Int32?, String>(x.Id, x.Name)).ToList();
                    // The entry with a null Id at index 0 stands for choosing no sales person.
                    salesPersonList.Insert(0, new Tuple<Int32?, String>(null, "<< None >>"));
                    // With LinkUser on, the current user's entry moves to the front, ahead of
                    // None: [None, Ann, Bob] for user Bob becomes [Bob, None, Ann]. Only the first
                    // entry with that name moves.
                    if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.SalesPerson.LinkUser))
                    {
                        if (!String.IsNullOrEmpty(SecurityGuard.CurrentUser))
                        {
                            if (salesPersonList.Any(x => x.Item2 == SecurityGuard.CurrentUser))
                            {
                                var item = salesPersonList.First(x => x.Item2 == SecurityGuard.CurrentUser);
                                salesPersonList.Remove(item);
                                salesPersonList.Insert(0, item);
                            }
                        }
                    }
                }
                return salesPersonList;
            }
        }

        /// <summary>
        /// Must be injected before SalesPersonList is first read, since the getter uses it.
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
    }
}
