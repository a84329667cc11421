/*
 * Unit tests for Enterprise domain types, each building its own objects. They cover the id formats
 * carried by document type values, name validation reported through IDataErrorInfo, how a credit
 * note line derives its unit value, package items read back from a product's stored extension, and
 * removal tracking on a requisition rebuilt by DataContractSerializer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Xunit;

namespace Grassland.Enterprise.Domain.Tests
{
    public class EnterpriseDomainTests
    {
        [Fact]
        public void DocumentTypesCarryTheirIdFormats()
        {
            // The format takes the number as its only argument, and 12 comes out as "INV 00012",
            // padded to five digits after the prefix.
            Assert.Equal("INV 00012", string.Format(CRMDocumentType.Invoice.GetFormat(), 12));
            Assert.Equal("-03", string.Format(CRMDocumentType.Invoice.GetRevisionFormat(), 3));
            Assert.Equal("PO 00007", string.Format(ERPDocumentType.PurchaseOrder.GetFormat(), 7));
            // A document type without [Document] has no format.
            Assert.Null(ERPDocumentType.StockTransfer.GetFormat());
        }

        [Fact]
        public void RequiredNameIsReportedThroughIDataErrorInfo()
        {
            var vendor = new Vendor();
            // A new Vendor has no Name, so the indexer returns a non-empty message for that
            // property; once a name is set it returns the empty string.
            Assert.NotEqual(string.Empty, ((IDataErrorInfo)vendor)["Name"]);
            vendor.Name = "Acme";
            Assert.Equal(string.Empty, ((IDataErrorInfo)vendor)["Name"]);
        }

        [Fact]
        public void CreditNoteLineUnitValueIsPreviousLessCurrent()
        {
            // PreviousUnitValue is set in the initializer and CurrentUnitValue afterwards, so
            // UnitValue is read after both are known: 10 − 7 = 3.
            var line = new CreditNoteLine { PreviousUnitValue = 10m };
            line.CurrentUnitValue = 7m;
            Assert.Equal(3m, line.UnitValue);
        }

        [Fact]
        public void PackageItemsSurviveTheStoredExtension()
        {
            var product = new Product();
            product.PackageItems = new List<Tuple<int, double>> { Tuple.Create(4, 2.5) };
            // Serialize runs before Expansion is copied, so the second Product rebuilds
            // PackageItems from the stored form rather than sharing the first one's list.
            product.Dynamic.Serialize();

            var loaded = new Product();
            loaded.Dynamic.Expansion = product.Dynamic.Expansion;
            Assert.Equal(Tuple.Create(4, 2.5), Assert.Single(loaded.PackageItems));
        }

        [Fact]
        public void ALineRemovedFromAReceivedRequisitionIsRecordedForDeletion()
        {
            var sent = new PurchaseRequisition();
            sent.Lines.Add(new PurchaseRequisitionLine { Id = 5, Item = "Pump" });
            var serializer = new DataContractSerializer(typeof(PurchaseRequisition));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, sent);
            // The stream is rewound so ReadObject reads from the start of what WriteObject wrote.
            stream.Position = 0;
            // As a WCF client receives it: the constructor does not run, the setter gets the lines.
            var received = (PurchaseRequisition)serializer.ReadObject(stream);

            received.Lines.RemoveAt(0);
            // The removed line is kept under the collection name "Lines" in
            // ObjectsRemovedFromCollections, and it is the same line with Id 5 that was sent.
            Assert.Equal(5, ((PurchaseRequisitionLine)Assert.Single(received.EntityHandler.ObjectsRemovedFromCollections["Lines"])).Id);
        }
    }
}
