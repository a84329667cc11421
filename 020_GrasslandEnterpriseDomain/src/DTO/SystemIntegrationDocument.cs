/*
 * Plain record tying a document name to a system document name, with a decimal price and PaidBy
 * text.
 */
using Grassland.Foundation;
using System;
using System.ComponentModel.DataAnnotations;

namespace Grassland.Enterprise.Domain.DTO
{
    public class SystemIntegrationDocument : GrasslandEntity
    {
        public Int32 Id { get; set; }

        public String DocumentName { get; set; }

        public String SystemDocumentName { get; set; }

        public Decimal Price { get; set; }

        public String PaidBy { get; set; }
    }
}
