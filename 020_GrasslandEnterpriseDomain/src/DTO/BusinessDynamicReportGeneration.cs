/*
 * Carries a report generation result: collected error messages and the produced binary content.
 */
using System.Collections.Generic;
using Grassland.Foundation;

namespace Grassland.Enterprise.Domain.DTO
{
    public class BusinessDynamicReportGeneration : GrasslandEntity
    {
        public List<string> Errors { get; set; }
        public byte[] Binaries { get; set; }
    }
}
