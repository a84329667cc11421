/*
 * Configures Code First migrations for the enterprise context and seeds starter data after
 * migrations are applied. Each seed group is guarded by a check on its table: payment methods and
 * retail discounts are inserted only while that table is empty, so rows that users later edit or
 * delete are not restored. Both groups are written in a single SaveChanges call at the end.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;

namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    public sealed class Configuration : DbMigrationsConfiguration<EnterpriseContext>
    {
        public Configuration()
        {
            // Sets the project folder into which new migrations for this context are scaffolded.
            MigrationsDirectory = "EnterpriseContextMigrations";
        }

        /// <summary>
        /// Can run on every database initialization, so each block checks for existing rows before
        /// adding anything.
        /// </summary>
        protected override void Seed(EnterpriseContext context)
        {
            #region Seeding Payment Methods
            // AddOrUpdate is keyed on Name, but because of the Any() check nothing is touched once
            // any payment method exists, even if no row is named Cash.
            if (!context.PaymentMethods.Any())
                context.PaymentMethods.AddOrUpdate(x => x.Name,
                    new PaymentMethod() { Name = "Cash", ShortName="Cash", Description = "Retail Cash Sales", RetailOnly = false });
            #endregion

            #region Seeding RetailDiscount
            if (!context.RetailDiscounts.Any())
            {
                // Unlike the percentage entries, this Absolute entry sets no Rate and uses an
                // empty PrintFormat.
                RetailDiscount fixPriceDiscount = new RetailDiscount()
                {
                    Name = "Fix Price",
                    Description = "Fix a price for Product",
                    ShortName = "SET",                  
                    PrintFormat = "",
                    Type = RetailDiscountType.Absolute,
                    Target = RetailDiscountTarget.Product
                };
                RetailDiscount fixedDiscount20Item = new RetailDiscount()
                {
                    Name = "Discount on Product 20%",
                    Description = "Discount 20% Off for Product",
                    ShortName = "20%",
                    PrintFormat = "@-20%",
                    Rate = 20,
                    Type = RetailDiscountType.Percentage,
                    Target = RetailDiscountTarget.Product
                };
                RetailDiscount fixedDiscount10Item = new RetailDiscount()
                {
                    Name = "Discount on Product 10%",
                    Description = "Discount 10% Off for Product",
                    ShortName = "10%",
                    PrintFormat = "@-10%",
                    Rate = 10,
                    Type = RetailDiscountType.Percentage,
                    Target = RetailDiscountTarget.Product
                };
                // AnyPercentage entries leave Rate unset and put a {0} placeholder in PrintFormat;
                // composite formatting with 15 would produce "@-15%".
                RetailDiscount anyDiscountItem = new RetailDiscount()
                {
                    Name = "Discount on Product ?%",
                    Description = "Discount ?% Off for Product",
                    ShortName = "%",
                    PrintFormat = "@-{0}%",
                    Type = RetailDiscountType.AnyPercentage,
                    Target = RetailDiscountTarget.Product
                };
                // Uses the same rates and short names as the product entries, but with Target
                // Whole, so only Name and Target tell each pair apart.
                RetailDiscount fixedDiscount20Cart = new RetailDiscount()
                {
                    Name = "Discount on Bill 20%",
                    Description = "Discount 20% Off for Bill",
                    ShortName = "20%",
                    PrintFormat = "@-20%",
                    Rate = 20,
                    Type = RetailDiscountType.Percentage,
                    Target = RetailDiscountTarget.Whole
                };
                RetailDiscount fixedDiscount10Cart = new RetailDiscount()
                {
                    Name = "Discount on Bill 10%",
                    Description = "Discount 10% Off for Bill",
                    ShortName = "10%",
                    PrintFormat = "@-10%",
                    Rate = 10,
                    Type = RetailDiscountType.Percentage,
                    Target = RetailDiscountTarget.Whole
                };
                RetailDiscount anyDiscountCart = new RetailDiscount()
                {
                    Name = "Discount on Bill ?%",
                    Description = "Discount ?% Off for Bill",
                    ShortName = "%",
                    PrintFormat = "@-{0}%",
                    Type = RetailDiscountType.AnyPercentage,
                    Target = RetailDiscountTarget.Whole
                };     
                // Targets Whole like the bill entries; the "{0:F2}" format would render 5 as
                // "@-5.00".
                RetailDiscount anyDiscountAmount = new RetailDiscount()
                {
                    Name = "Discount on Item ?",
                    Description = "Discount ? Off for Item",
                    ShortName = "$",
                    PrintFormat = "@-{0:F2}",
                    Type = RetailDiscountType.AnyAmount,
                    Target = RetailDiscountTarget.Whole
                };
                // This overload of AddOrUpdate matches rows by primary key, which none of these
                // new objects sets here, so all eight are added as new rows.
                context.RetailDiscounts.AddOrUpdate(fixedDiscount20Item, fixedDiscount10Item, anyDiscountItem, fixedDiscount20Cart, fixedDiscount10Cart, anyDiscountCart, anyDiscountAmount, fixPriceDiscount);
            }
            #endregion

            // Saves both seeded groups in one call; when neither table was empty, nothing is
            // written.
            context.SaveChanges();
        }

      
    }
   
}
