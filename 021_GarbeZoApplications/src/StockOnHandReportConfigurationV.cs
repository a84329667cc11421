/*
 * Collects the options for the stock on hand report and then asks navigation to open it.
 * PreviousDate starts as the first day of the current week, and OnlyAvailable starts as true.
 * Brand, date and availability are shown as edit fields. Accept copies the three values into a
 * DocumentViewData and requests a document of type StockOnHandReportItem.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Dynamics.Controls;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Utilities;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Windows;

namespace GarbeZo.Applications
{
    public class StockOnHandReportConfigurationV : WorkV
    {
        public StockOnHandReportConfigurationV()
            : base()
        {
            AutoField.SetFieldType(this, GenerationType.Edit);
        }
    }

    public class StockOnHandReportConfigurationVM : WorkVM<GrasslandEntity>
    {
        public DateTime PreviousDate { get; set; }
        /// <summary>
        /// The hint's pairs name ProductBrandDTO as the source type and BrandName as both key and
        /// value, under the header "Select Brand".
        /// </summary>
        [UIHint("Selection", "Name", "Type", typeof(ProductBrandDTO), "Key", "BrandName", "Value", "BrandName", "Header", "Select Brand")]
        public string BrandName { get; set; }

        public bool OnlyAvailable { get; set; }
        public override string ViewName => "Stock On Hand Report";

        public StockOnHandReportConfigurationVM()
            : base()
        {
            var previousDate = DateUtility.GetFirstDayOfWeek(DateTime.Today);
            PreviousDate = previousDate;
            OnlyAvailable = true;
            AddField(() => BrandName)              
                .AddField(() => PreviousDate)
                .AddField(() => OnlyAvailable);          
        }

        protected override void Accept()
        {
            // The start date, brand and availability flag travel to the report only through this
            // view data's Data members.
            var view = new DocumentViewData();
            view.Data.Start = PreviousDate;
            view.Data.Brand = BrandName;
            view.Data.OnlyAvailable = OnlyAvailable;
            NavigationService.RequestDocument(typeof(StockOnHandReportItem), view);
        }
    }
}
