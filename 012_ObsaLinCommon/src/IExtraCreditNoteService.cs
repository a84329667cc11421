/*
 * WCF contract that marks a credit note returned by its id.
 */
using System;

namespace ObsaLin.Common
{
    using System.ServiceModel;
    using Grassland.Enterprise.Domain;
 
    [ServiceContract]
    public interface IExtraCreditNoteService
    {
        /// <summary>
        /// Takes the note's id and returns a CreditNote.
        /// </summary>
        [OperationContract]
        CreditNote Returned(Int32 creditNoteId);
    }
}
