/*
 * Maps entity type names to a target view and turns a request to open an entity into a navigation
 * call that carries the entity's id as an "id" query value. Register fills a dictionary keyed by
 * type name, and each Navigate overload looks up that dictionary. On a match it navigates by view
 * name if one was set, otherwise by view type. An unregistered type does nothing.
 * NavigationService is injected through Unity's Dependency attribute and must be set before any
 * Navigate call.
 */
using Grassland.Foundation;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;

namespace Grassland.Applications
{
	public class GrasslandEntityNavigationService : IEntityNavigationService
	{
		[Dependency]
		public GrasslandNavigationService NavigationService { get; set; }

		public void Navigate(IEntityLink entityLink)
		{
			UriQuery query = new UriQuery();
			query.Add("id", entityLink.LinkedId.ToString());
			// The link's TypeName must equal a registered key, which may be the short name or the
			// full name.
			if (items.ContainsKey(entityLink.TypeName))
			{
				EntityNavigationItem ti = items[entityLink.TypeName];
				// A registered view name wins over the view type when both are present.
				if (ti.ViewName != null)
				    NavigationService.RequestNavigateAction(ti.ViewName, query);
				else
				    NavigationService.RequestNavigateAction(ti.ViewType,query);
			}

		}

		public void Navigate(IId entity)
		{
			// The lookup uses the runtime type's full name, so only a registration under that
			// exact string matches.
			string typeName = entity.GetType().FullName;
			UriQuery query = new UriQuery();
			query.Add("id", entity.Id.ToString());
			if (items.ContainsKey(typeName))
			{
				EntityNavigationItem ti = items[typeName];
				if (ti.ViewName != null)
				    NavigationService.RequestNavigateAction(ti.ViewName, query);
				else
				    NavigationService.RequestNavigateAction(ti.ViewType,query);
			}
		}

		public void Navigate(Type navigateType, int id)
		{
			string typeName = navigateType.FullName;
			UriQuery query = new UriQuery();
			query.Add("id", id.ToString());
			if (items.ContainsKey(typeName))
			{
				EntityNavigationItem ti = items[typeName];
				if (ti.ViewName != null)
				    NavigationService.RequestNavigateAction(ti.ViewName, query);
				else
				    NavigationService.RequestNavigateAction(ti.ViewType,query);
			}
		}

		Dictionary<string, EntityNavigationItem> items = new Dictionary<string, EntityNavigationItem>();


		/// <summary>
		/// Registers under both the short Name and the FullName so either form finds the view; a
		/// type Foo in namespace A.B gets the keys "Foo" and "A.B.Foo".
		/// </summary>
		public GrasslandEntityNavigationService Register(Type typeName, Type viewType, string viewName = null)
		{
			this.Register(typeName.Name, viewType, viewName)
				.Register(typeName.FullName, viewType, viewName);
			return this;
			
		}

		public GrasslandEntityNavigationService Register(string typeName, Type viewType, string viewName = null)
		{
			EntityNavigationItem tn = new EntityNavigationItem { TypeName = typeName, ViewType = viewType, ViewName = viewName };
			// Re-registering a name replaces the earlier entry, where Add alone would throw on a
			// duplicate key.
			if (items.ContainsKey(typeName))
			{
				items[typeName] = tn;
			}
			else
			{
				items.Add(typeName, tn);
			}
			return this;
		}

		/// <summary>
		/// Checks only the full name, so a type registered solely under its short name through the
		/// string overload reports false.
		/// </summary>
		public bool CanNavigateTo(Type navigateToType)
		{
			var typeName = navigateToType.FullName;
			return items.ContainsKey(typeName);
		}
	}

	public class EntityNavigationItem
	{
		public string TypeName { get; set; }
		public Type ViewType { get; set; }
		public string ViewName { get; set; }
	}
}
