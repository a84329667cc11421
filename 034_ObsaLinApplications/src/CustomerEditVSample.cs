/*
 * Holds a newly constructed Customer in Model, and returns a new one-item list with a
 * CreditLimitVM built from null each time FormExtensions is read.
 */
using Grassland.Enterprise.Domain;
using System.Collections.Generic;

namespace ObsaLin.Applications
{
    public class CustomerEditVSample
    {
        internal Customer model;

        public Customer Model { get; set; }

        public List<object> FormExtensions
        {
            get { return new List<object>() { new CreditLimitVM(null) }; }
        }

        public CustomerEditVSample()
        {
            Model = new Customer();
        }
    }
}
