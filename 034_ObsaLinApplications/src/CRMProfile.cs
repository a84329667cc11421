/*
 * Registers AutoMapper maps that turn invoices, sales bills, cash bills, credit notes and sales
 * orders into one SalesSummaryReportItem row type, so documents of different kinds can share a
 * sales summary report. Each map sets a fixed Type label, takes CreatedDate from the document's
 * Audit record and TotalValue from its Currency total. All maps are registered on the static
 * Mapper inside Configure.
 */
using AutoMapper;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using System;

namespace ObsaLin.Applications
{
    public class CRMProfile : AutoMapper.Profile
    {
        /// <summary>
        /// Always yields an empty string, so every cash bill row gets an empty PaymentValue
        /// whatever the bill holds.
        /// </summary>
        public class CashBillPaymentResolver : ValueResolver<CashBill, string>
        {
            protected override string ResolveCore(CashBill source)
            {
                return string.Empty;
            }
        }

        protected override void Configure()
        {
            Mapper.CreateMap<Invoice, SalesSummaryReportItem>()
                .ForMember(x => x.Type, y => y.UseValue("Invoice"))
                .ForMember(x => x.CreatedDate, y => y.MapFrom(x => x.Audit.CreatedDate))
                .ForMember(x => x.TotalValue, y => y.MapFrom(x => x.Currency.Total));

            // Sales bills get the fixed customer name "(Retail)" instead of a value taken from the
            // source.
            Mapper.CreateMap<SalesBill, SalesSummaryReportItem>()
                .ForMember(x => x.Type, y => y.UseValue("Sales Bill"))
                .ForMember(x => x.CustomerName, y => y.UseValue("(Retail)"))
                .ForMember(x => x.CreatedDate, y => y.MapFrom(x => x.Audit.CreatedDate))
                .ForMember(x => x.TotalValue, y => y.MapFrom(x => x.Currency.Total));

            Mapper.CreateMap<CashBill, SalesSummaryReportItem>()
                .ForMember(x => x.Type, y => y.UseValue("Cash Bill"))
                .ForMember(x => x.CreatedDate, y => y.MapFrom(x => x.Audit.CreatedDate))
                .ForMember(x => x.TotalValue, y => y.MapFrom(x => x.Currency.Total))
                .ForMember(x => x.PaymentValue, y => y.ResolveUsing<CashBillPaymentResolver>());


            // The total is negated, so a credit note with a Currency.Total of 150 maps to a
            // TotalValue of -150 and lowers any sum over the report rows.
            Mapper.CreateMap<CreditNote, SalesSummaryReportItem>()
                .ForMember(x => x.Type, y => y.UseValue("Credit Note"))
                .ForMember(x => x.CreatedDate, y => y.MapFrom(x => x.Audit.CreatedDate))
                .ForMember(x => x.TotalValue, y => y.MapFrom(x => -x.Currency.Total));

            Mapper.CreateMap<SalesOrder, SalesSummaryReportItem>()
                .ForMember(x => x.Type, y => y.UseValue("Sales Order"))
                .ForMember(x => x.CreatedDate, y => y.MapFrom(x => x.Audit.CreatedDate))
                .ForMember(x => x.TotalValue, y => y.MapFrom(x => x.Currency.Total));
        }        
    }
}
