/*
 * Keeps two tables that redirect a requested view to a substitute, one keyed by Type and one keyed
 * by string name. Callers register pairs with RegisterIntercept and resolve them with GetOverride,
 * which returns the input unchanged when no redirect is registered.
 */
namespace Grassland.Infrastructure
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows.Ink;

    #endregion

    public class NavigationInterceptor
    {
        #region Constructors

        public NavigationInterceptor()
        {
            this.typedViews = new Dictionary<Type, Type>();
            this.stringViews = new Dictionary<string, string>();
        }

        #endregion
        
        #region Public Properties

        public Dictionary<Type, Type> typedViews { get; set; }

        public Dictionary<string, string> stringViews { get; set; }

        #endregion
        
        #region Public Methods and Operators

        /// <summary>
        /// Registering the same view again replaces its earlier target, so the last registration
        /// wins. A null key makes the dictionary throw.
        /// </summary>
        public void RegisterIntercept(Type view, Type overrideWith)
        {
            if (this.typedViews.ContainsKey(view))
            {
                this.typedViews[view] = overrideWith;
            }
            else
            {
                this.typedViews.Add(view, overrideWith);
            }
        }

        public void RegisterIntercept(string view, string overrideWith)
        {
            if (this.stringViews.ContainsKey(view))
            {
                this.stringViews[view] = overrideWith;
            }
            else
            {
                this.stringViews.Add(view, overrideWith);
            }
        }

        public Type GetOverride(Type view)
        {
            // For example, after RegisterIntercept(typeof(HomeView), typeof(AltView)),
            // GetOverride(typeof(HomeView)) returns AltView, while any other type comes back as
            // itself. Lookups are not chained, so redirecting AltView later does not change what
            // HomeView resolves to.
            return this.typedViews.Count == 0 || !this.typedViews.ContainsKey(view) ? view : this.typedViews[view];
        }

        public string GetOverride(string view)
        {
            return this.stringViews.Count == 0 || !this.stringViews.ContainsKey(view) ? view : this.stringViews[view];
        }

        #endregion

    }
}
