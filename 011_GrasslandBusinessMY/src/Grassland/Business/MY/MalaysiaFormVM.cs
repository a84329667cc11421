/*
 * Backs a setup form for a point-of-sale install: the user picks a country, tax, printer and POS
 * type, and Finish turns those choices into saved configuration, a company profile update,
 * optional table layout and sample products, a set of tax tables and, when authentication is on,
 * an administrator account. Picking a country copies its tax name and rate from a lazily built
 * list into TaxName and TaxRate, and CanNext gates progress on the registration number and printer
 * name. Finish relies on injected services and runs in a fixed order: configuration is saved
 * first, tax tables are built next, and only then is the default table looked up by the name
 * stored in configuration.
 */
using ObsaLin.Common;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.BusinessDomain;
using Grassland.Foundation;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Threading;
using Grassland.Business.FNB;

namespace Grassland.Business.MY
{
    /// <summary>
    /// Most properties are plain auto-properties tagged with RaiseChanged. OnPropertyChanged
    /// forwards a name to the Prism base, and the explicit interface member at the end hands
    /// ready-made change arguments to NotifyHelper. SelectedCountry has a backing field and raises
    /// its own change in its setter.
    /// </summary>
    [Grassland.Declarative.QuickPropertyChangedAttribute]
    public class MalaysiaFormVM : NotificationObject, Grassland.Declarative.INotifyPropertyChangedAmendment
    {
        /// <summary>
        /// Finish uses the container at the point of use to resolve the layout view model, the tax
        /// processor, the tax table service, a second configuration manager and runtime storage,
        /// rather than going through the injected properties.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public IServiceBase<CompanyProfile> CompanyProfiles { get; set; }

        [Dependency]
        public IServiceBase<TaxTable> TaxTables { get; set; }

        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }

        [Dependency]
        public IGrasslandSecurityGuard SecurityGuard { get; set; }

        /// <summary>
        /// When Yes, Finish stores the registration number on the company profile, sets the default
        /// table to the inclusive one and prints the number in the receipt header; CanNext then
        /// also requires GSTRegistrationNumber to be non-empty.
        /// </summary>
        [UIHint("Radio")]
        [Grassland.Declarative.RaiseChanged("CanNext")]
        public HasGST HasGST { get; set; }

        [Grassland.Declarative.RaiseChanged()]
        [UIHint("Radio")]
        public GSTType GSTType { get; set; }

        /// <summary>
        /// Only read when HasGST is Yes; a null or empty value then makes CanNext false.
        /// </summary>
        [Display(Description = "Tax Registration Number")]
        [MaxLength(30)]
        [Grassland.Declarative.RaiseChanged("CanNext")]
        public string GSTRegistrationNumber { get; set; }

        /// <summary>
        /// Narrow selects a receipt width of 32 in Finish; any other value selects 44.
        /// </summary>
        [UIHint("Radio")]
        [Grassland.Declarative.RaiseChanged("CanNext")]
        [Display(Name = "Receipt Width")]
        public PrinterType PrinterType { get; set; }

        /// <summary>
        /// When set, Finish writes PrinterName as the POS printer, turns ESC/POS debug mode off and
        /// enables paper cutting after printing; CanNext then requires a non-empty PrinterName.
        /// </summary>
        [Display(Name = "Receipt Printer is installed.")]
        [Grassland.Declarative.RaiseChanged("CanNext")]
        public bool HasPrinter { get; set; }

        /// <summary>
        /// Turns on ESC/POS debug mode with the printer name DemoPrinter. If HasPrinter is also
        /// set, the later HasPrinter block in Finish overwrites both settings, so the real printer
        /// wins.
        /// </summary>
        [Display(Name = "Demo Printer")]
        [Grassland.Declarative.RaiseChanged("CanNext")]
        public bool UseDemoPrinter { get; set; }

        /// <summary>
        /// Only checked by CanNext and written to configuration when HasPrinter is set.
        /// </summary>
        [Grassland.Declarative.RaiseChanged("CanNext")]
        [MaxLength(100)]
        public string PrinterName { get; set; }

        /// <summary>
        /// FNB makes Finish enable order points, generate a table layout and submit sample
        /// products; any other value skips all three.
        /// </summary>
        [UIHint("Radio")]
        [Grassland.Declarative.RaiseChanged()]
        public POSType POSType { get; set; }

        /// <summary>
        /// Lets callers that hold only a property name as a string raise a change through the Prism
        /// base.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// SelectedCountry is set after TaxName and TaxRate, so its setter overwrites both with the
        /// first list entry (Malaysia, GST, 6); here those match the literals above.
        /// </summary>
        public MalaysiaFormVM()
        {
            TaxName = "GST";
            TaxRate = 6;
            SelectedCountry = CountryList.First();
            // Default service charge of 10 percent, applied only if HasServiceCharge is set before
            // Finish runs.
            ServiceChargeRate = 10;
        }

        /// <summary>
        /// Applies every choice in a fixed order: feature switches, company profile and default
        /// table name, the FNB layout, printer and receipt settings, one Save, then culture, sample
        /// products, tax tables, the default table lookup and security. The lookup depends on
        /// tables submitted just before it. When tax is on, the receipt header reads the profile as
        /// returned by Submit.
        /// </summary>
        internal void Finish()
        {
            // configuration figuration

            ConfigurationManager.Set<CRMConfiguration>().Configure(x => x.Retail.Enable, true);
            ConfigurationManager.Set<CRMConfiguration>().Configure(x => x.Retail.EnableCategoryColor, true);
            ConfigurationManager.Set<CRMConfiguration>().Configure(x => x.Retail.FullScreenRegisterView, true);
            // Customer and invoicing are switched off while retail, category colours, the
            // full-screen register and product categories stay on.
            ConfigurationManager.Set<CRMConfiguration>().Configure(x => x.Customer.Enable, false);
            ConfigurationManager.Set<CRMConfiguration>().Configure(x => x.Invoicing.Enable, false);

            ConfigurationManager.Set<CRMConfiguration>().Configure(x => x.ProductCategory.Enable, true);

            // company profile
            var profile = CompanyProfiles.GetCollection().First();

            // The tax choice sets the default table name and, for Malaysia only, the GST switch.
            // Without tax the default is the None table, which both buildTaxTables overloads
            // create when it is missing, so the later lookup can find it.
            if (HasGST == HasGST.Yes)
            {
                // SetProperty is followed by Serialize and then Submit, the same order each
                // TaxTable below uses for its Dynamic data. The submitted profile replaces the
                // local one and is the one used for the receipt header.
                profile.Dynamic.SetProperty("GSTRegistrationNumber", GSTRegistrationNumber);
                profile.Dynamic.Serialize();
                profile = CompanyProfiles.Submit(profile);

                // With TaxName GST the default becomes Incl. GST, the exact name of the inclusive
                // table that buildTaxTables creates later in this method.
                ConfigurationManager.Set<EnterpriseConfiguration>().Configure(x => x.TaxCharge.DefaultTaxTableName, string.Format("Incl. {0}", TaxName));

                // SelectedCountry must be non-null here because Item1 is read. The match is an
                // exact, case-sensitive comparison with the list entry's name.
                if (SelectedCountry.Item1 == "Malaysia")
                {
                    ConfigurationManager.Set<MalaysiaBusinessConfiguration>().Configure(x => x.GSTEnable, true);
                }
            }
            else
            {
                ConfigurationManager.Set<EnterpriseConfiguration>().Configure(x => x.TaxCharge.DefaultTaxTableName, "None");
            }

            // Order points are enabled before the layout is generated, and both happen only for
            // FNB.
            if (POSType == POSType.FNB)
            {
                ConfigurationManager.Set<CRMConfiguration>().Configure(x => x.Retail.EnableOrderPoint, true);

                // The layout view model is driven in steps: a fresh Layout, a GenerateCount of 40,
                // then the generate command and then the accept command, each called with a null
                // parameter.
                var vm = Container.Resolve<LayoutSettingsVM>();
                vm.Model = new FNB.Domains.Layout();
                vm.GenerateCount = 40;
                vm.GenerateTableCommand.Execute(null);
                vm.AcceptCommand.Execute(null);
            }

            // POS devices are enabled on every path, whether or not any printer option was chosen.
            ConfigurationManager.Set<CRMConfiguration>().Configure(x => x.Retail.EnablePOSDevices, true);

            if (UseDemoPrinter)
            {
                ConfigurationManager.Set<CRMConfiguration>().Configure(x => x.Retail.ESCPOSPrintingDebugMode, true);
                ConfigurationManager.Set<CRMConfiguration>().Configure(x => x.Retail.POSDevice.PrinterName, "DemoPrinter");
            }

            // Runs after the demo block, so with both flags set the debug mode ends up false and
            // the name is PrinterName.
            if (HasPrinter)
            {
                ConfigurationManager.Set<CRMConfiguration>().Configure(x => x.Retail.ESCPOSPrintingDebugMode, false);
                ConfigurationManager.Set<CRMConfiguration>().Configure(x => x.Retail.POSDevice.PrinterName, PrinterName);
                ConfigurationManager.Set<CRMConfiguration>().Configure(x => x.Retail.Receipt.CutPaperAfterPrint, true);
            }

            // A 58 mm (Narrow) roll takes 32 characters a line, an 80 mm (Wide) one 44.
            if (PrinterType == PrinterType.Narrow)
            {
                ConfigurationManager.Set<CRMConfiguration>().Configure(x => x.Retail.Receipt.Width, 32);
            }
            else
            {
                ConfigurationManager.Set<CRMConfiguration>().Configure(x => x.Retail.Receipt.Width, 44);
            }

            // Builds one line per field with AppendLine. For a profile named Shop with
            // registration 123 and tax on, it reads Shop, REG NO: 123, GST REG NO: and the number,
            // then address, TEL and FAX. A null field gives an empty line or a bare label such as
            // TEL: with nothing after it.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(profile.Name);
            sb.AppendLine("REG NO: " + profile.RegistrationNumber);

            if (HasGST == HasGST.Yes)
            {
                sb.AppendLine(TaxName + " REG NO: " + GSTRegistrationNumber);
            }

            sb.AppendLine(profile.Address);
            sb.AppendLine("TEL: " + profile.Phone);
            sb.AppendLine("FAX: " + profile.Fax);

            ConfigurationManager.Set<CRMConfiguration>().Configure(x => x.Retail.Receipt.Header, sb.ToString());


            // Save runs once, after all the configuration writes above. The default table lookup
            // further down reads the name back through a container-resolved configuration manager.
            ConfigurationManager.Save();

            // The thread culture is changed before the tax tables are built. The rates are written
            // into the formula strings in the invariant culture, as the tax processor reads them,
            // so the decimal separator inside each formula is always a point.
            this.setBusinessSystemSettings();

            // Sample products are submitted only for FNB and after the configuration has been
            // saved.
            if (POSType == POSType.FNB)
            {
                this.setFNBSampleData();
            }

            // HasServiceCharge picks the overload. Both receive TaxRate, and the two-argument one
            // also receives ServiceChargeRate, so the same five table names get service charge
            // components.
            if (HasServiceCharge)
            {
                buildTaxTables(TaxRate, ServiceChargeRate);
            }
            else
            {
                buildTaxTables(TaxRate);
            }

            // The processor gets the settings of the table named as the stored default, and that
            // table's Id is kept in runtime storage under DefaultTaxTable.
            var processor = Container.Resolve<GrasslandTaxChargeProcessor>();
            var defaultTaxTableName = Container.Resolve<IConfigurationManager>().Set<EnterpriseConfiguration>().Get(x => x.TaxCharge.DefaultTaxTableName);

            var taxTables = Container.Resolve<IServiceBase<TaxTable>>();
            // FirstOrDefault returns null when no table carries the default name; then neither the
            // processor nor the storage is touched.
            var taxTable = taxTables.GetCollection().FirstOrDefault(x => x.Name == defaultTaxTableName);
            var storage = Container.Resolve<IRuntimeStorage>();

            if (taxTable != null)
            {
                processor.SetSettings(taxTable.Settings);
                storage.Configure<int>("DefaultTaxTable", taxTable.Id);
            }

            // Security Initialisation
            if (!LocalSettingsManager.IsSingleUser && !LocalSettingsManager.NoAuthentication)
            {
                SecurityGuard.CreateUser("setup.admin", "<DEFAULT_ADMIN_PASSWORD>", null);
                System.Web.Security.Roles.CreateRole("Administrator");
                SecurityGuard.AddUserToRole("setup.admin", new string[] { "Administrator" });
            }
        }

        /// <summary>
        /// Used only by setFNBSampleData.
        /// </summary>
        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        /// <summary>
        /// Submits five fixed products with decimal prices. No check for existing products is made
        /// here, so each call submits all five again.
        /// </summary>
        private void setFNBSampleData()
        {
            Product p1 = new Product() { ItemCode = "FJ01", Name = "Apple Juice", UnitPrice = 5.50M };
            Product p2 = new Product() { ItemCode = "AJ01", Name = "Orange Juice", UnitPrice = 5.50M };
            Product p3 = new Product() { ItemCode = "PZ01", Name = "Chicken Pizza", UnitPrice = 15.50M };
            Product p4 = new Product() { ItemCode = "PZ02", Name = "Vegie Lover Pizza", UnitPrice = 12.50M };
            Product p5 = new Product() { ItemCode = "SC01", Name = "French Fries", UnitPrice = 5.30M };

            Products.Submit(p1);
            Products.Submit(p2);
            Products.Submit(p3);
            Products.Submit(p4);
            Products.Submit(p5);
        }

        private void setBusinessSystemSettings()
        {
            bool useSeparator = ConfigurationManager.Set<FormatConfiguration>().Get(x => x.Currency.UseDifferenctSymbol);
            var numberInfo = ConfigurationManager.Set<FormatConfiguration>().Get(x => x.Currency.NumberFormatInfo);

            if (useSeparator && numberInfo != null)
            {
                var newCulture = Thread.CurrentThread.CurrentCulture.Clone() as CultureInfo;
                newCulture.NumberFormat = numberInfo;

                // Both the formatting culture and the UI culture are set to the same clone.
                Thread.CurrentThread.CurrentCulture = newCulture;
                Thread.CurrentThread.CurrentUICulture = newCulture;
            }
        }

        /// <summary>
        /// Holds the two rules the form enforces. HasGST Yes with an empty registration number
        /// returns false. HasPrinter with an empty PrinterName also returns false. Every other
        /// combination, including the demo printer alone, returns true.
        /// </summary>
        public bool CanNext
        {
            get
            {
                if (HasGST == HasGST.Yes && string.IsNullOrEmpty(GSTRegistrationNumber))
                    return false;
                if (HasPrinter && string.IsNullOrEmpty(PrinterName))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Filled on first read of CountryList and reused afterwards. Each entry holds the country
        /// name, the tax name and the rate in percent.
        /// </summary>
        List<Tuple<string, string, decimal>> countryList;

        /// <summary>
        /// Fills the list once, lazily. The order matters because the constructor selects the first
        /// entry. Integer literals such as 7 convert implicitly to decimal, so they mean the same
        /// as 7M.
        /// </summary>
        public List<Tuple<string, string, decimal>> CountryList
        {
            get
            {
                if (countryList == null)
                {
                    countryList = new List<Tuple<string, string, decimal>>();

                    countryList.Add(new Tuple<string, string, decimal>("Malaysia", "GST", 6M));
                    countryList.Add(new Tuple<string, string, decimal>("Singapore", "GST", 7M));
                    countryList.Add(new Tuple<string, string, decimal>("Australia", "VAT", 10M));
                    countryList.Add(new Tuple<string, string, decimal>("United States", "GST", 0M));
                    countryList.Add(new Tuple<string, string, decimal>("United Kingdom", "GST", 20M));
                    countryList.Add(new Tuple<string, string, decimal>("British Virgin Islands", "GST", 0M));
                    countryList.Add(new Tuple<string, string, decimal>("Thailand", "GST", 7));
                    countryList.Add(new Tuple<string, string, decimal>("Indonesia", "GST", 10M));
                    countryList.Add(new Tuple<string, string, decimal>("Brunei", "GST", 0M));
                    countryList.Add(new Tuple<string, string, decimal>("Cambodia", "VAT", 10));
                    countryList.Add(new Tuple<string, string, decimal>("Philippines", "GST", 12M));
                    countryList.Add(new Tuple<string, string, decimal>("Vietnam", "GST", 10));
                    countryList.Add(new Tuple<string, string, decimal>("Afghanistan", "VAT", 2));
                    countryList.Add(new Tuple<string, string, decimal>("Albania", "GST", 20M));
                    countryList.Add(new Tuple<string, string, decimal>("Alderney", "GST", 0M));
                    countryList.Add(new Tuple<string, string, decimal>("Algeria", "VAT", 17));
                    countryList.Add(new Tuple<string, string, decimal>("Andorra", "GST", 4));
                    countryList.Add(new Tuple<string, string, decimal>("Angola", "VAT", 10));
                    countryList.Add(new Tuple<string, string, decimal>("Argentina", "VAT", 21M));
                    countryList.Add(new Tuple<string, string, decimal>("Armenia", "VAT", 20));
                    countryList.Add(new Tuple<string, string, decimal>("Aruba", "GST", 1));
                    countryList.Add(new Tuple<string, string, decimal>("Austria", "VAT", 20));
                    countryList.Add(new Tuple<string, string, decimal>("Azerbaijan", "VAT", 18));
                    countryList.Add(new Tuple<string, string, decimal>("Bahamas", "GST", 7));
                    countryList.Add(new Tuple<string, string, decimal>("Bangladesh", "VAT", 15));
                    countryList.Add(new Tuple<string, string, decimal>("Barbados", "VAT", 17));
                    countryList.Add(new Tuple<string, string, decimal>("Bahrain", "GST", 0M));
                    countryList.Add(new Tuple<string, string, decimal>("Belarus", "VAT", 20));
                    countryList.Add(new Tuple<string, string, decimal>("Belgium", "VAT", 21));
                    countryList.Add(new Tuple<string, string, decimal>("Benin", "VAT", 18));
                    countryList.Add(new Tuple<string, string, decimal>("Bhutan", "GST", 0M));
                    countryList.Add(new Tuple<string, string, decimal>("Bolivia", "VAT", 13));
                    countryList.Add(new Tuple<string, string, decimal>("Bosnia and Herzegovina", "VAT", 17));
                    countryList.Add(new Tuple<string, string, decimal>("Botswana", "GST", 12));
                    countryList.Add(new Tuple<string, string, decimal>("Brazil", "GST", 17));
                    countryList.Add(new Tuple<string, string, decimal>("Bulgaria", "VAT", 20));
                    countryList.Add(new Tuple<string, string, decimal>("Burkina Faso", "VAT", 18));
                    countryList.Add(new Tuple<string, string, decimal>("Burundi Faso", "VAT", 18));
                    countryList.Add(new Tuple<string, string, decimal>("Cameroon", "GST", 19));
                    countryList.Add(new Tuple<string, string, decimal>("Canada Faso", "GST", 5));
                    countryList.Add(new Tuple<string, string, decimal>("Cape Verde Faso", "VAT", 15));
                    countryList.Add(new Tuple<string, string, decimal>("Cayman Islands Faso", "GST", 19));
                    countryList.Add(new Tuple<string, string, decimal>("Cape Verde Faso", "VAT", 15));
                    countryList.Add(new Tuple<string, string, decimal>("Cayman Islands", "GST", 7));
                    countryList.Add(new Tuple<string, string, decimal>("Central African", "VAT", 19));
                    countryList.Add(new Tuple<string, string, decimal>("Chile African", "VAT", 19));
                    countryList.Add(new Tuple<string, string, decimal>("China", "VAT", 17));
                    countryList.Add(new Tuple<string, string, decimal>("Colombia", "VAT", 16));
                    countryList.Add(new Tuple<string, string, decimal>("Costa Rica", "VAT", 13));
                    countryList.Add(new Tuple<string, string, decimal>("Croatia", "GST", 25));
                    countryList.Add(new Tuple<string, string, decimal>("Cuba", "VAT", 2));
                    countryList.Add(new Tuple<string, string, decimal>("Cyprus", "VAT", 19));
                    countryList.Add(new Tuple<string, string, decimal>("Czech Republic", "VAT", 21));
                    countryList.Add(new Tuple<string, string, decimal>("Denmark", "GST", 25));
                    countryList.Add(new Tuple<string, string, decimal>("Dominican Republic", "GST", 18));
                    countryList.Add(new Tuple<string, string, decimal>("Egypt", "GST", 10));
                    countryList.Add(new Tuple<string, string, decimal>("EI Salvado", "GST", 13));
                    countryList.Add(new Tuple<string, string, decimal>("Ecuador", "GST", 12));
                    countryList.Add(new Tuple<string, string, decimal>("Estonia", "GST", 20));
                    countryList.Add(new Tuple<string, string, decimal>("Finland", "GST", 24));
                    countryList.Add(new Tuple<string, string, decimal>("France", "GST", 18));
                    countryList.Add(new Tuple<string, string, decimal>("Gabon", "GST", 18));
                    countryList.Add(new Tuple<string, string, decimal>("Gambia", "GST", 18));
                    countryList.Add(new Tuple<string, string, decimal>("Germany", "GST", 18));
                    countryList.Add(new Tuple<string, string, decimal>("Georgia", "GST", 18));
                    countryList.Add(new Tuple<string, string, decimal>("Gibraltar", "GST", 0));
                    countryList.Add(new Tuple<string, string, decimal>("Greece", "VAT", 23));
                    countryList.Add(new Tuple<string, string, decimal>("Guatemala", "GST", 12));
                    countryList.Add(new Tuple<string, string, decimal>("Guyana", "GST", 16));
                    countryList.Add(new Tuple<string, string, decimal>("Guernsey", "GST", 0));
                    countryList.Add(new Tuple<string, string, decimal>("Hong Kong", "GST", 0));
                    countryList.Add(new Tuple<string, string, decimal>("Hungary", "GST", 27));
                    countryList.Add(new Tuple<string, string, decimal>("Iceland", "GST", 24));
                    countryList.Add(new Tuple<string, string, decimal>("India", "GST", 5));
                    countryList.Add(new Tuple<string, string, decimal>("Iran", "GST", 1));
                    countryList.Add(new Tuple<string, string, decimal>("Ireland", "GST", 23));
                    countryList.Add(new Tuple<string, string, decimal>("Isle of Man", "GST", 20));
                    countryList.Add(new Tuple<string, string, decimal>("Israel", "GST", 18));
                    countryList.Add(new Tuple<string, string, decimal>("Italy", "GST", 22));
                    countryList.Add(new Tuple<string, string, decimal>("Jamaica", "GST", 17));
                    countryList.Add(new Tuple<string, string, decimal>("Japan", "GST", 8));
                    countryList.Add(new Tuple<string, string, decimal>("Jersey", "GST", 5));
                    countryList.Add(new Tuple<string, string, decimal>("Jordan", "GST", 16));
                    countryList.Add(new Tuple<string, string, decimal>("Kazakhstan", "GST", 12));
                    countryList.Add(new Tuple<string, string, decimal>("Kenya", "VAT", 16));
                    countryList.Add(new Tuple<string, string, decimal>("Kuwait", "GST", 16));
                    countryList.Add(new Tuple<string, string, decimal>("South Korea", "GST", 10));
                    countryList.Add(new Tuple<string, string, decimal>("North Korea", "GST", 2));
                    countryList.Add(new Tuple<string, string, decimal>("Latvia", "GST", 21));
                    countryList.Add(new Tuple<string, string, decimal>("Lebanon", "GST", 10));
                    countryList.Add(new Tuple<string, string, decimal>("Liechtenstein", "GST", 3));
                    countryList.Add(new Tuple<string, string, decimal>("Lithuania", "GST", 21));
                    countryList.Add(new Tuple<string, string, decimal>("Luxembourg", "GST", 17));
                    countryList.Add(new Tuple<string, string, decimal>("Macau", "GST", 0M));
                    countryList.Add(new Tuple<string, string, decimal>("Macedonia", "GST", 18));
                    countryList.Add(new Tuple<string, string, decimal>("Maldives", "GST", 6));
                    countryList.Add(new Tuple<string, string, decimal>("Malta", "GST", 18));
                    countryList.Add(new Tuple<string, string, decimal>("Marshall Islands", "GST", 2));
                    countryList.Add(new Tuple<string, string, decimal>("Mauritius", "GST", 15));
                    countryList.Add(new Tuple<string, string, decimal>("Mexico", "GST", 16));
                    countryList.Add(new Tuple<string, string, decimal>("Moldova", "GST", 20));
                    countryList.Add(new Tuple<string, string, decimal>("Monaco", "GST", 19));
                    countryList.Add(new Tuple<string, string, decimal>("Mongolia", "GST", 10));
                    countryList.Add(new Tuple<string, string, decimal>("Montenegro", "GST", 19));
                    countryList.Add(new Tuple<string, string, decimal>("Morocco", "GST", 20));
                    countryList.Add(new Tuple<string, string, decimal>("Nepal", "GST", 13));
                    countryList.Add(new Tuple<string, string, decimal>("Netherlands", "GST", 21));
                    countryList.Add(new Tuple<string, string, decimal>("New Zealand", "GST", 15));
                    countryList.Add(new Tuple<string, string, decimal>("New Caledonia", "GST", 0));
                    countryList.Add(new Tuple<string, string, decimal>("Nigeria", "GST", 5));
                    countryList.Add(new Tuple<string, string, decimal>("Norway", "GST", 25));
                    countryList.Add(new Tuple<string, string, decimal>("Oman", "GST", 0));
                    countryList.Add(new Tuple<string, string, decimal>("Pakistan", "GST", 0));
                    countryList.Add(new Tuple<string, string, decimal>("Palestine", "VAT", 14));
                    countryList.Add(new Tuple<string, string, decimal>("Panama", "GST", 7));
                    countryList.Add(new Tuple<string, string, decimal>("Paraguay", "GST", 10));
                    countryList.Add(new Tuple<string, string, decimal>("Peru", "VAT", 18));
                    countryList.Add(new Tuple<string, string, decimal>("Poland", "GST", 23));
                    countryList.Add(new Tuple<string, string, decimal>("Portugal", "GST", 23));
                    countryList.Add(new Tuple<string, string, decimal>("Puerto Rico", "GST", 11));
                    countryList.Add(new Tuple<string, string, decimal>("Qatar", "GST", 0));
                    countryList.Add(new Tuple<string, string, decimal>("Romania", "GST", 24));
                    countryList.Add(new Tuple<string, string, decimal>("Russia", "GST", 0));
                    countryList.Add(new Tuple<string, string, decimal>("San Marino", "GST", 17));
                    countryList.Add(new Tuple<string, string, decimal>("Sark", "GST", 0));
                    countryList.Add(new Tuple<string, string, decimal>("Saudi Arabia", "GST", 0));
                    countryList.Add(new Tuple<string, string, decimal>("Senegal", "GST", 20));
                    countryList.Add(new Tuple<string, string, decimal>("Serbia", "GST", 20));
                    countryList.Add(new Tuple<string, string, decimal>("Slovakia", "GST", 20));
                    countryList.Add(new Tuple<string, string, decimal>("Slovenia", "GST", 22));
                    countryList.Add(new Tuple<string, string, decimal>("South Africia", "GST", 14));
                    countryList.Add(new Tuple<string, string, decimal>("Spain", "GST", 21));
                    countryList.Add(new Tuple<string, string, decimal>("Sri Lanka", "GST", 12));
                    countryList.Add(new Tuple<string, string, decimal>("Swaziland", "GST", 14));
                    countryList.Add(new Tuple<string, string, decimal>("Sweden", "VAT", 25));
                    countryList.Add(new Tuple<string, string, decimal>("Switzerland", "GST", 8));
                    countryList.Add(new Tuple<string, string, decimal>("Syria", "GST", 0));
                    countryList.Add(new Tuple<string, string, decimal>("Taiwan", "GST", 5));
                    countryList.Add(new Tuple<string, string, decimal>("Tanzania", "GST", 0));
                    countryList.Add(new Tuple<string, string, decimal>("Trinidad and Tobago", "GST", 15));
                    countryList.Add(new Tuple<string, string, decimal>("Tunisia", "GST", 18));
                    countryList.Add(new Tuple<string, string, decimal>("Turkey", "VAT", 18));
                    countryList.Add(new Tuple<string, string, decimal>("Ukraine", "GST", 20));
                    countryList.Add(new Tuple<string, string, decimal>("United Arab Emirates", "GST", 0));
                    countryList.Add(new Tuple<string, string, decimal>("Uruguay", "GST", 22));
                    countryList.Add(new Tuple<string, string, decimal>("Uzbekistan", "GST", 0));
                    countryList.Add(new Tuple<string, string, decimal>("Venezuela", "GST", 8));
                    countryList.Add(new Tuple<string, string, decimal>("Yemen", "GST", 2));
                    countryList.Add(new Tuple<string, string, decimal>("Zambia", "GST", 17));
                }
                return countryList;
            }
        }

        /// <summary>
        /// Used verbatim as a table name, as a formula variable name and in receipt and component
        /// labels. Setting SelectedCountry overwrites it.
        /// </summary>
        [Grassland.Declarative.RaiseChanged()]
        public string TaxName { get; set; }

        /// <summary>
        /// A percentage that buildTaxTables divides by 100, so 6 becomes the factor 0.06 and the
        /// gross factor 1 + 0.06 = 1.06.
        /// </summary>
        [Display(Name = "Tax Rate (%)")]
        [Grassland.Declarative.RaiseChanged()]
        public decimal TaxRate { get; set; }

        /// <summary>
        /// Read only in Finish to choose between the two buildTaxTables overloads.
        /// </summary>
        [Grassland.Declarative.RaiseChanged()]
        public bool HasServiceCharge { get; set; }

        /// <summary>
        /// Also a percentage. In the service charge formulas 10 becomes the factor 0.1.
        /// </summary>
        [Display(Name = "Service Charge Rate (%)")]
        [Grassland.Declarative.RaiseChanged()]
        public decimal ServiceChargeRate { get; set; }

        Tuple<string, string, decimal> selectedCountry;

        /// <summary>
        /// Setting a country copies its tax name (Item2) and rate (Item3) into TaxName and TaxRate.
        /// Null clears only the selection and leaves both values as they were. The change for
        /// SelectedCountry is raised after the copies.
        /// </summary>
        public Tuple<string, string, decimal> SelectedCountry
        {
            get { return selectedCountry; }
            set
            {
                selectedCountry = value;
                if (selectedCountry != null)
                {
                    TaxRate = selectedCountry.Item3;
                    TaxName = selectedCountry.Item2;
                }
                base.RaisePropertyChanged(() => SelectedCountry);
            }
        }
        #region TaxTable build

        /// <summary>
        /// Creates up to five tables: None, TaxName, Incl. TaxName, Incl. TaxName Adv and TaxName
        /// Adv. Any name already present in the collection read at the start is skipped, so
        /// existing tables keep their old formulas even if TaxRate changed. Rates enter formulas as
        /// TaxRate/100 in the invariant culture.
        /// </summary>
        private void buildTaxTables(decimal rate)
        {
            var taxTables = TaxTables.GetCollection();

            if (!taxTables.Any(x => x.Name == "None"))
            {
                // The None table has a single Total component with the formula SUM, so it adds no
                // tax.
                var none = new TaxTable()
                {
                    Name = "None",
                    TaxStructure = TaxStructure.MultiTier,
                    Settings = new TaxChargeSettings()
                    {
                        TaxComponents = new List<TaxChargeSetting>()
                        {
                            new TaxChargeSetting() { ShortName = "Total", VariableName = "TOTAL", Formula = "SUM" }
                        }
                    }
                };

                none.Dynamic.Serialize();
                TaxTables.Submit(none);
            }

            if (!taxTables.Any(x => x.Name == TaxName))
            {
                // Exclusive tax at rate 6: the tax component is SUM * 0.06 and Total is SUM *
                // 1.06. Its VariableName is TaxName itself, for example GST.
                var tableRegular = new TaxTable()
                {
                    Name = TaxName,
                    TaxStructure = TaxStructure.MultiTier,
                    Settings = new TaxChargeSettings()
                    {
                        TaxComponents = new List<TaxChargeSetting>()
                        {
                            new TaxChargeSetting() { ShortName = "Subtotal", VariableName = "SUBTOTAL", Formula = "SUM" },
                            new TaxChargeSetting() { ShortName = string.Format("{1} @{0}%", TaxRate, TaxName), VariableName = TaxName, Formula = string.Format(CultureInfo.InvariantCulture, "SUM * {0}", TaxRate/100) },
                            new TaxChargeSetting() { ShortName = "Total", VariableName = "TOTAL", Formula = string.Format(CultureInfo.InvariantCulture, "SUM * {0}", (1 + TaxRate/100)) }
                        }
                    }
                };

                tableRegular.Dynamic.Serialize();
                TaxTables.Submit(tableRegular);
            }

            if (!taxTables.Any(x => x.Name == string.Format("Incl. {0}", TaxName)))
            {

                // Extracts the tax already inside the amount. At rate 6 the formula is SUM / 1.06
                // * 0.06, so a SUM of 10.60 yields 0.60. Total stays SUM and is flagged Grand.
                var tableIncl = new TaxTable()
                {
                    Name = string.Format("Incl. {0}", TaxName),
                    TaxStructure = TaxStructure.MultiTier,
                    Settings = new TaxChargeSettings()
                    {
                        TaxComponents = new List<TaxChargeSetting>()
                        {
                            new TaxChargeSetting() { ShortName = string.Format("Incl. {1} @{0}%", TaxRate, TaxName), VariableName = "Incl"+TaxName, Formula = string.Format(CultureInfo.InvariantCulture, "SUM / {0} * {1}", (1 + TaxRate/100), TaxRate/100) },
                            new TaxChargeSetting() { ShortName = "Total", VariableName = "TOTAL", Formula = "SUM", Grand = true }
                        }
                    }
                };

                tableIncl.Dynamic.Serialize();
                TaxTables.Submit(tableIncl);
            }

            if (!taxTables.Any(x => x.Name == string.Format("Incl. {0} Adv", TaxName)))
            {
                // Per-item inclusive variant with ShortCode SR or ZR. At rate 6, SR uses ITEM /
                // 1.06 * 0.06, while ZR multiplies by 0.00, so items under ZR yield no tax.
                var tableInclAdv = new TaxTable()
                {
                    Name = string.Format("Incl. {0} Adv", TaxName),
                    TaxStructure = TaxStructure.MultiTier,
                    Settings = new TaxChargeSettings()
                    {
                        TaxComponents = new List<TaxChargeSetting>()
                        {
                            new TaxChargeSetting() { ShortName = string.Format("Incl. SR @{0}%", TaxRate), VariableName = "InclSR", Formula = string.Format(CultureInfo.InvariantCulture, "ITEM / {0} * {1}", (1+TaxRate/100), TaxRate/100), ShortCode = "SR" },
                            new TaxChargeSetting() { ShortName = "Incl. ZR @0%", VariableName = "InclZR", Formula = "ITEM / 1.00 * 0.00", ShortCode = "ZR" },
                            new TaxChargeSetting() { ShortName = "Total", VariableName = "TOTAL", Formula = "SUM", Grand = true }
                        }
                    }
                };

                tableInclAdv.Dynamic.Serialize();
                TaxTables.Submit(tableInclAdv);
            }

            if (!taxTables.Any(x => x.Name == string.Format("{0} Adv", TaxName)))
            {
                // Per-item exclusive variant. At rate 6, SR is ITEM * 0.06 and ZR is zero, and
                // Total adds SUM, ZR and SR.
                var tableTaxAdv = new TaxTable()
                {
                    Name = string.Format("{0} Adv", TaxName),
                    TaxStructure = TaxStructure.MultiTier,
                    Settings = new TaxChargeSettings()
                    {
                        TaxComponents = new List<TaxChargeSetting>()
                        {
                            new TaxChargeSetting() { ShortName = string.Format("SR @{0}%", TaxRate), VariableName = "SR", Formula = string.Format(CultureInfo.InvariantCulture, "ITEM * {0}", TaxRate/100), ShortCode = "SR" },
                            new TaxChargeSetting() { ShortName = "ZR @0%", VariableName = "ZR", Formula = "ITEM * 0.00", ShortCode = "ZR" },
                            new TaxChargeSetting() { ShortName = "Total", VariableName = "TOTAL", Formula = "SUM + ZR + SR", Grand = true }
                        }
                    }
                };

                tableTaxAdv.Dynamic.Serialize();
                TaxTables.Submit(tableTaxAdv);
            }

            
        }

        /// <summary>
        /// Builds the same five table names with service charge components whose rate is
        /// ServiceChargeRate/100. Like the other overload, it skips names already present, so
        /// turning HasServiceCharge on after an earlier run leaves the earlier tables unchanged.
        /// </summary>
        private void buildTaxTables(decimal rate, decimal serviceTaxRate)
        {
            var taxTables = TaxTables.GetCollection();

            if (!taxTables.Any(x => x.Name == "None"))
            {
                // At a service charge of 10, SVC is SUM * 0.1 and Total is SUM + SVC. For SUM 100
                // and SVC 10 that gives 110.
                var none = new TaxTable()
                {
                    Name = "None",
                    TaxStructure = TaxStructure.MultiTier,
                    Settings = new TaxChargeSettings()
                    {
                        TaxComponents = new List<TaxChargeSetting>()
                        {
                            new TaxChargeSetting() { ShortName = "Subtotal", VariableName = "SUBTOTAL", Formula = "SUM" },
                            new TaxChargeSetting() { ShortName = "Service Charge", VariableName = "SVC", Formula = string.Format(CultureInfo.InvariantCulture, "SUM * {0}", ServiceChargeRate/100) },
                            new TaxChargeSetting() { ShortName = "Total", VariableName = "TOTAL", Formula = "SUM + SVC"  }
                        }
                    }
                };

                none.Dynamic.Serialize();
                TaxTables.Submit(none);
            }

            if (!taxTables.Any(x => x.Name == TaxName))
            {
                // Tax applies to the subtotal plus the service charge. At rates 6 and 10, SVC is
                // SUM * 0.1 and GST is (SUM + SVC) * 0.06, so SUM 100 with SVC 10 gives 6.6 and a
                // Total of 116.6. The Total names the tax component by TaxName, matching its
                // VariableName.
                var tableRegular = new TaxTable()
                {
                    Name = TaxName,
                    TaxStructure = TaxStructure.MultiTier,
                    Settings = new TaxChargeSettings()
                    {
                        TaxComponents = new List<TaxChargeSetting>()
                        {
                            new TaxChargeSetting() { ShortName = "Subtotal", VariableName = "SUBTOTAL", Formula = "SUM" },
                            new TaxChargeSetting() { ShortName = "Service Charge", VariableName = "SVC", Formula = string.Format(CultureInfo.InvariantCulture, "SUM * {0}", ServiceChargeRate/100) },
                            new TaxChargeSetting() { ShortName = string.Format("{1} @{0}%", TaxRate, TaxName), VariableName = TaxName, Formula = string.Format(CultureInfo.InvariantCulture, "(SUM + SVC) * {0}", TaxRate/100) },
                            new TaxChargeSetting() { ShortName = "Total", VariableName = "TOTAL", Formula = string.Format("SUM + SVC + {0}", TaxName) }
                        }
                    }
                };

                tableRegular.Dynamic.Serialize();
                TaxTables.Submit(tableRegular);
            }

            if (!taxTables.Any(x => x.Name == string.Format("Incl. {0}", TaxName)))
            {

                // Tax and service charge are both taken from the net amount SUM / 1.06 at rates 6
                // and 10. For SUM 106, InclGST is 6, SVC is 10 and TAXSVC is 10 * 0.06 = 0.6, so
                // Total is 106 + 10 + 0.6 = 116.6.
                var tableIncl = new TaxTable()
                {
                    Name = string.Format("Incl. {0}", TaxName),
                    TaxStructure = TaxStructure.MultiTier,
                    Settings = new TaxChargeSettings()
                    {
                        TaxComponents = new List<TaxChargeSetting>()
                        {
                            new TaxChargeSetting() { ShortName = string.Format("Incl. {1} @{0}%", TaxRate, TaxName), VariableName = "Incl"+TaxName, Formula = string.Format(CultureInfo.InvariantCulture, "SUM / {0} * {1}", (1 + TaxRate/100), TaxRate/100) },
                            new TaxChargeSetting() { ShortName = string.Format("Service Charge @{0}%", ServiceChargeRate), VariableName = "SVC", Formula = string.Format(CultureInfo.InvariantCulture, "SUM / {0} * {1}", (1 + TaxRate/100), ServiceChargeRate/100) },
                            new TaxChargeSetting() { ShortName = string.Format("{0} Service Charge", TaxName, ServiceChargeRate), VariableName = "TAXSVC", Formula = string.Format(CultureInfo.InvariantCulture, "SVC * {0}",  (TaxRate/100)) },
                            new TaxChargeSetting() { ShortName = "Total", VariableName = "TOTAL", Formula = "SUM + SVC + TAXSVC", Grand = true }
                        }
                    }
                };

                tableIncl.Dynamic.Serialize();
                TaxTables.Submit(tableIncl);
            }

            // Worked at rates 6 and 10 with SUM 10.60, InclSR 0.60 and InclZR 0: SVC is (10.60 - 0
            // - 0.60) * 0.1 = 1.00, TAXSVC is 1.00 * 0.06 = 0.06 and Total is 10.60 + 1.00 + 0.06
            // = 11.66.
            if (!taxTables.Any(x => x.Name == string.Format("Incl. {0} Adv", TaxName)))
            {
                // The service charge is based on SUM less the per-item inclusive tax amounts InclZR
                // and InclSR, the tax-free base. TAXSVC is then the tax rate applied to that
                // charge.
                var tableInclAdv = new TaxTable()
                {
                    Name = string.Format("Incl. {0} Adv", TaxName),
                    TaxStructure = TaxStructure.MultiTier,
                    Settings = new TaxChargeSettings()
                    {
                        TaxComponents = new List<TaxChargeSetting>()
                        {
                            new TaxChargeSetting() { ShortName = string.Format("Incl. SR @{0}%", TaxRate), VariableName = "InclSR", Formula = string.Format(CultureInfo.InvariantCulture, "ITEM / {0} * {1}", (1+TaxRate/100), TaxRate/100), ShortCode = "SR" },
                            new TaxChargeSetting() { ShortName = "Incl. ZR @0%", VariableName = "InclZR", Formula = "ITEM / 1.00 * 0.00", ShortCode = "ZR" },
                            new TaxChargeSetting() { ShortName = string.Format("Service Charge @{0}%", ServiceChargeRate), VariableName = "SVC", Formula = string.Format(CultureInfo.InvariantCulture, "(SUM - InclZR - InclSR) * {0}", ServiceChargeRate/100) },
                            new TaxChargeSetting() { ShortName = string.Format("{0} Service Charge", TaxName, ServiceChargeRate), VariableName = "TAXSVC", Formula = string.Format(CultureInfo.InvariantCulture, "SVC * {0}",  (TaxRate/100)) },
                            new TaxChargeSetting() { ShortName = "Total", VariableName = "TOTAL", Formula = "SUM + SVC + TAXSVC", Grand = true }
                        }
                    }
                };

                tableInclAdv.Dynamic.Serialize();
                TaxTables.Submit(tableInclAdv);
            }

            if (!taxTables.Any(x => x.Name == string.Format("{0} Adv", TaxName)))
            {
                // SVC here is SUM * 0.1 directly, and Total adds SUM, ZR, SR, SVC and TAXSVC. For
                // SUM 100 with SR 6 and ZR 0 at rates 6 and 10, SVC is 10, TAXSVC 0.6 and Total
                // 116.6.
                var tableTaxAdv = new TaxTable()
                {
                    Name = string.Format("{0} Adv", TaxName),
                    TaxStructure = TaxStructure.MultiTier,
                    Settings = new TaxChargeSettings()
                    {
                        TaxComponents = new List<TaxChargeSetting>()
                        {
                            new TaxChargeSetting() { ShortName = string.Format("SR @{0}%", TaxRate), VariableName = "SR", Formula = string.Format(CultureInfo.InvariantCulture, "ITEM * {0}", TaxRate/100), ShortCode = "SR" },
                            new TaxChargeSetting() { ShortName = "ZR @0%", VariableName = "ZR", Formula = "ITEM * 0.00", ShortCode = "ZR" },
                            new TaxChargeSetting() { ShortName = "Service Charge", VariableName = "SVC", Formula = string.Format(CultureInfo.InvariantCulture, "SUM * {0}", (ServiceChargeRate/100)) },
                            new TaxChargeSetting() { ShortName = string.Format("{0} Service Charge", TaxName), VariableName = "TAXSVC", Formula = string.Format(CultureInfo.InvariantCulture, "SVC * {0}",  (TaxRate/100)) },
                            new TaxChargeSetting() { ShortName = "Total", VariableName = "TOTAL", Formula = "SUM + ZR + SR + SVC + TAXSVC", Grand = true }
                        }
                    }
                };

                tableTaxAdv.Dynamic.Serialize();
                TaxTables.Submit(tableTaxAdv);
            }
        }
        #endregion


        #region INotifyPropertyChangedAmendment Members

        /// <summary>
        /// Explicit implementation of the amendment interface; it passes this instance and the
        /// given arguments to NotifyHelper.RaiseArgEvent.
        /// </summary>
        void Grassland.Declarative.INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            Grassland.Declarative.NotifyHelper.RaiseArgEvent(this, args);
        }

        #endregion
    }
}
