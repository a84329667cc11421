/*
 * Supplies fixed sample values for the sales register's bindable properties: selection grid and
 * cash register control state, four cart lines, seven identical products, the clock and hard-coded
 * totals. The two lists are built on first read and cached, so repeated reads return the same
 * instances, while every other property is computed or built anew on each read.
 */
using System;
using System.Collections.Generic;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Applications
{
    public class SalesRegisterVSample
    {
        public object SelectionGrid
        {
            get
            {
                // ExpandoObject gives a dynamic object whose ShowSelection member is looked up by
                // name at run time; a new one is built on every read.
                dynamic d = new System.Dynamic.ExpandoObject();
                d.ShowSelection = false;
                return d;
            }
        }

        public object CashRegisterControl
        {
            get
            {
                // Anonymous object exposing only Change, set to false.
                return new { Change = false };
            }
        }

        private List<CartListItem> cartItems;
        public List<CartListItem> CartItems
        {
            get
            {
                // The ?? with assignment fills cartItems on the first read only; the second and
                // third lines carry a negative PriceAdjust alongside an ItemExtra label.
                return cartItems ?? (cartItems = new List<CartListItem>
                {
                    new CartListItem { Item = "Coke", UnitPrice = 1.5M, Quantity = 12 },
                    new CartListItem { Item = "Coke", UnitPrice = 1.5M, Quantity = 12, ItemExtra = "ITEM PROMO @1.00", PriceAdjust = - 1.3M},
                    new CartListItem { Item = "Coke", UnitPrice = 1.5M, Quantity = 12, ItemExtra = "DISC 10%", PriceAdjust = -1.50M},
                    new CartListItem { Item = "Coke", UnitPrice = 1.5M, Quantity = 12 },
                });
            }
        }

        private List<Product> products;
        public List<Product> Items
        {
            get
            {
                return products ?? (products = new List<Product>
                {
                    new Product{Name="Test Product 1",UnitPrice=13.5M, Description="Description 123" },
                    new Product{Name="Test Product 1",UnitPrice=13.5M, Description="Description 123" },
                    new Product{Name="Test Product 1",UnitPrice=13.5M, Description="Description 123" },
                    new Product{Name="Test Product 1",UnitPrice=13.5M, Description="Description 123" },
                    new Product{Name="Test Product 1",UnitPrice=13.5M, Description="Description 123" },
                    new Product{Name="Test Product 1",UnitPrice=13.5M, Description="Description 123" },
                    new Product{Name="Test Product 1",UnitPrice=13.5M, Description="Description 123" },
                });
            }
        }

        public DateTime CurrentDateTime
        {
            get
            {
                // Read from the local clock each time, so the value differs between reads.
                return DateTime.Now;
            }
        }

        public decimal Total
        {
            get { return 180.00M; }
        }

        /// <summary>
        /// Given as the percentage number 6.0, while Tax multiplies by the fraction 0.06.
        /// </summary>
        public double TaxRate { get { return 6.0d; } }

        public decimal Tax
        {
            // With Total at 180.00 this yields 10.80.
            get { return 0.06M * Total; }
        }

        public decimal GrandTotal
        {
            // 180.00 × 2.06 gives 370.80.
            get { return Total * 2.06M; }
        }

        public string Instruction
        {
            get { return "Enter Quantity"; }
        }

    }
}
