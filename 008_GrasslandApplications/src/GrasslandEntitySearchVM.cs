/*
 * Extends the entity search view model with an injected service for entity type `T` and a bindable
 * `QueryCollection` holding result items.
 */
using Grassland.Foundation;
using System;
using System.Collections.Generic;
using Grassland.Services;
using Grassland.Infrastructure;
using Microsoft.Practices.Unity;
using Grassland.Declarative;

namespace Grassland.Applications
{
    public abstract class GrasslandEntitySearchVM<T> : EntitySearchVM where T : GrasslandEntity, new()
    {
        [Dependency]
        public IServiceBase<T> Service { get; set; }

        /// <summary>
        /// As in the base class, the three-argument form reuses the edit view as the create view.
        /// </summary>
        public GrasslandEntitySearchVM(Type selectView = null, Type detailView = null, Type editView = null)
            : base(selectView, detailView, editView, editView)
        {
        }

        public GrasslandEntitySearchVM(Type selectView = null, Type detailView = null, Type editView = null, Type createView = null)
            : base(selectView, detailView, editView, createView)
        {
        }

        #region REGION QueryCollection  Property: [IEnumerable<T> ]
        private IEnumerable<T> queryCollection;
        /// <summary>
        /// Assigning this property raises a change notification; nothing in this class fills it.
        /// </summary>
        public IEnumerable<T> QueryCollection
        {
            get { return queryCollection; }
            set
            {
                queryCollection = value;
                this.RaisePropertyChanged(() => QueryCollection);
            }
        }
        #endregion
    }
}
