/*
 * Decides which gateway configurations a web user may reach. Auth checks one gateway by id, and
 * GetAvailableGateway builds the visible list. Both treat a gateway as open only when it has web
 * access and is not marked deleted. Both compare the user's identity name with the gateway's
 * access code and with the configured master access key. The services and ConfigurationManager are
 * set by property injection, so neither method works until the container has filled them.
 */
using FileOrganizer.Domains;
using Grassland.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;

namespace FileOrganizer
{
	public class GatewayAccessManager
	{

		[Dependency]
		public IServiceBase<FileOrganizerConfiguration> Gateways
		{
			get;
			set;
		}

		[Dependency]
		public IConfigurationManager ConfigurationManager
		{
			get;
			set;
		}

		[Dependency]
		public IServiceBase<FileOrganizerConfiguration> FOCs
		{
			get;
			set;
		}

		public GatewayAccessManager()
		{
		}

		/// <summary>
		/// Returns true only for an existing, undeleted gateway with web access, and then only if
		/// no access code is required or the identity name matches the access code or the master
		/// key. For example, a gateway with EnableAccessCode false admits even a null user.
		/// </summary>
		public bool Auth(int gatewayId, IPrincipal user)
		{
			FileOrganizerConfiguration item = Gateways.GetItemById(gatewayId);
			bool authorized;
			if (item != null)
			{
				if (!item.Audit.Deleted)
				{
					if (item.WebAccess)
					{
						if (!item.EnableAccessCode || user != null && user.Identity.Name == item.AccessCode || user != null && user.Identity.Name == ConfigurationManager.Set<FileOrganizer.Common.NorrilorConfiguration>().Get<string>((FileOrganizer.Common.NorrilorConfiguration x) => x.MasterAccessKey))
						{
							authorized = true;
						}
						else
						{
							authorized = false;
						}
					}
					else
					{
						authorized = false;
					}
				}
				else
				{
					authorized = false;
				}
			}
			else
			{
				authorized = false;
			}
			return authorized;
		}

		public List<FileOrganizerConfiguration> GetAvailableGateway(IPrincipal user)
		{
			// Since false sorts before true, gateways without an access code come first, then
			// public before private, then by id.
			List<FileOrganizerConfiguration> list = (
				from x in this.FOCs.GetCollection(null)
				where x.WebAccess && !x.Audit.Deleted
				orderby x.EnableAccessCode, x.PrivateAccess, x.Id
				select x).ToList();
			if (user != null)
			{
				// The master key holder keeps every private gateway. Any other named user keeps
				// public gateways plus private ones whose access code equals their name.
				if (this.ConfigurationManager.Set<FileOrganizer.Common.NorrilorConfiguration>().Get<string>((FileOrganizer.Common.NorrilorConfiguration x) => x.MasterAccessKey) != user.Identity.Name)
				{
					list = (
						from x in list
						where !x.PrivateAccess || x.AccessCode == user.Identity.Name
						select x).ToList();
				}
			}
			else
			{
				// A null user keeps only public gateways.
				list = (
					from x in list
					where !x.PrivateAccess
					select x).ToList();
			}
			return list;
		}
	}
}
