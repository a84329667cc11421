namespace ObsaLin.Applications
{
    public class RetailSalesListV:Velvolor.Applications.ListV
    {
        /// <summary>
        /// Layout comes entirely from the ListV base class.
        /// </summary>
        public RetailSalesListV()
        {
        }
    }
}
