/*
 * Holds one row of the GST filing report, with amounts, a tax code and a charge type, and the
 * generator sends each row to DataSet1 or DataSet2 by its Type.
 */
using System;
using Grassland.Foundation;



namespace Grassland.Business.MY
{
    public class GSTFillingModel: GrasslandEntity
    {
        public String Source
        {
            get;
            set;
        }

        public String Name
        {
            get;
            set;
        }

        public decimal TaxableAmount
        {
            get;
            set;
        }

        public String TaxCode
        {
            get;
            set;
        }

        public decimal TaxAmount
        {
            get;
            set;
        }

        public Enterprise.Domain.DTO.TaxChargeType Type
        {
            get;
            set;
        }
    }
}
