/*
 * Entity Framework initializer that upgrades the GrasslandDataContext database to the latest
 * migration defined by Configuration.
 */
using Grassland.Foundation;
using System.Data.Entity;
using Grassland.Declarative;

namespace Grassland.Domain
{
	public class GrasslandDataContextInitializer : MigrateDatabaseToLatestVersion<GrasslandDataContext, Configuration>
	{
	}
}
