/*
 * Two product kinds, a service or job and a physical item, whose Display attributes carry the
 * labels meant for people to read.
 */
using Grassland.Domain;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Grassland.Enterprise.Applications
{
    public enum ProductTypeSelection { [Display(Name = "Service / Job")]  Service, [Display(Name = "Physical Item")] Physical }
}
