/*
 * Declares a WCF service contract with seven operations: a serial-number lookup returning one
 * Stock, a call that ties a list of stocks to a document, a purchase request answered with a
 * string, and four document-creation operations.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace BusinessAPI
{
    [ServiceContract]
    public interface IBusinessAPI
    {
        [OperationContract]
        Stock SerialSearch(string code);      

        [OperationContract]
        void StockWorkInProgress(List<Stock> stocks, string document, int documentId);

        [OperationContract]
        string PurchaseRequest(PurchaseRequest request);

        /// <summary>
        /// The four Create operations share one signature: a DocumentDTO goes in and a
        /// DocumentReturnDTO comes back.
        /// </summary>
        [OperationContract]
        DocumentReturnDTO CreateInvoice(DocumentDTO document);

        [OperationContract]
        DocumentReturnDTO CreateQuotation(DocumentDTO document);

        [OperationContract]
        DocumentReturnDTO CreateCashBill(DocumentDTO document);

        [OperationContract]
        DocumentReturnDTO CreateSalesOrder(DocumentDTO document);

    }
}
