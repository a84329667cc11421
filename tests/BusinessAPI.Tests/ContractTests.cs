/*
 * Checks the IBusinessAPI service contract. Reflection over the contract must yield exactly the
 * seven expected operation names. A PurchaseRequest with its item lines must survive a
 * DataContractSerializer write and read, with an unset quantity still null afterwards.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Description;
using BusinessAPI;
using Xunit;

public class ContractTests
{
    /// <summary>
    /// Writes the value into memory and reads it back. The stream must be rewound to 0 first, or
    /// ReadObject would start at its end.
    /// </summary>
    static T RoundTrip<T>(T value)
    {
        var serializer = new DataContractSerializer(typeof(T));
        using (var stream = new MemoryStream())
        {
            serializer.WriteObject(stream, value);
            stream.Position = 0;
            return (T)serializer.ReadObject(stream);
        }
    }

    [Fact]
    public void ContractDescribesEveryOperation()
    {
        var contract = ContractDescription.GetContract(typeof(IBusinessAPI));
        // Names are sorted before comparing, so the order in which the contract declares its
        // operations does not matter.
        Assert.Equal(new[] { "CreateCashBill", "CreateInvoice", "CreateQuotation", "CreateSalesOrder", "PurchaseRequest", "SerialSearch", "StockWorkInProgress" },
            contract.Operations.Select(o => o.Name).OrderBy(n => n).ToArray());
    }

    [Fact]
    public void PurchaseRequestCrossesTheWireWithItsLines()
    {
        var request = new PurchaseRequest { Id = 7, RequestBy = "ann", Reference = "R1" };
        request.Items.Add(new PurchaseRequestItem { ItemName = "bolt", Quantity = 3, UnitPrice = 1.5m });
        request.Items.Add(new PurchaseRequestItem { ItemName = "nut" });

        var received = RoundTrip(request);

        Assert.Equal("ann", received.RequestBy);
        Assert.Equal(2, received.Items.Count);
        Assert.Equal(3, received.Items[0].Quantity);
        Assert.Null(received.Items[1].Quantity);
    }
}
