/*
 * Tests two GarbeZo.Common helpers: DocumentStatusQuery, which turns status enum values into an
 * "it."-prefixed query filter, and ProductBarcodeGenerator, which finds a product's photo in a
 * folder and produces barcode image bytes from its item code.
 */
using System.IO;
using System.Linq;
using GarbeZo.Common;
using Grassland.Enterprise.Domain;
using Xunit;

namespace GarbeZo.Common.Tests
{
    public class CommonTests
    {
        [Fact]
        public void DocumentStatusQuery_JoinsQualifiedStatusTests()
        {
            // Every value is written with its fully qualified enum type name. Generate joins
            // equality tests with OR.
            Assert.Equal("it.Status = Grassland.Enterprise.Domain.PurchaseOrderStatus.Open OR it.Status = Grassland.Enterprise.Domain.PurchaseOrderStatus.Received",
                DocumentStatusQuery.Generate(PurchaseOrderStatus.Open, PurchaseOrderStatus.Received));
            // GenerateNot joins inequality tests with AND, so the filter excludes every value
            // listed.
            Assert.Equal("it.Status != Grassland.Enterprise.Domain.PurchaseOrderStatus.Closed AND it.Status != Grassland.Enterprise.Domain.PurchaseOrderStatus.Canceled",
                DocumentStatusQuery.GenerateNot(PurchaseOrderStatus.Closed, PurchaseOrderStatus.Canceled));
            // With no values there is no filter text at all, only an empty string.
            Assert.Equal(string.Empty, DocumentStatusQuery.Generate());
        }

        [Fact]
        public void ProductBarcodeGenerator_FindsThePhotoByPaddedIdAndDrawsTheItemCode()
        {
            // A new random folder under the temp path keeps runs apart, and the finally block
            // deletes it along with its contents.
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                // An empty file is enough, because only its name is matched: Id 42 padded to five
                // digits plus ".png".
                File.WriteAllText(Path.Combine(folder, "00042.png"), "");
                var item = ProductBarcodeGenerator.GenerateBarcode(new Product { Id = 42, ItemCode = "AB-123", Name = "Widget" }, folder);

                Assert.Equal(Path.Combine(folder, "00042.png"), item.Photo);
                // The photo type follows the file's ".png" extension.
                Assert.Equal("image/png", item.PhotoType);
                // A PNG image of the code.
                Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, item.Barcode.Take(4));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
