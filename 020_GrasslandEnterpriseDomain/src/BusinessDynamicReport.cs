/*
 * Auditable report definition that keeps a name, query text, namespace and reference strings, plus
 * a parameter list. The list is not a mapped column or a data member. It lives in the inherited
 * Dynamic property bag under the key "Parameters", so it is stored and read through that bag
 * instead of a backing field.
 */
using Grassland.Domain;
using Grassland.Foundation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    public class BusinessDynamicReport : GrasslandAuditable
    {

        public String Name
        {
            get;
            set;
        }



        public String Query
        {
            get;
            set;
        }

        public String NameSpaces
        {
            get;
            set;
        }

        public String References
        {
            get;
            set;
        }

        [NotMapped]
        [IgnoreDataMember]
        public List<BusinessDynamicReportParameter> Parameters
        {
            get
            {
                // The getter returns null, not an empty list, when no list was ever set, so
                // callers must check for null before iterating.
                if (this.Dynamic.ContainsProperty("Parameters"))
                    return this.Dynamic.GetProperty<List<BusinessDynamicReportParameter>>("Parameters");
                return null;
            }
            set
            {
                this.Dynamic.SetProperty("Parameters", value);
                // The notification is raised after the value is stored, so a handler that reads
                // Parameters gets the new list.
                this.OnPropertyChanged("Parameters");
            }
        }

    }
    public class BusinessDynamicReportParameter
    {


        public String Name
        {
            get;
            set;
        }



        public Type Type
        {
            get;
            set;
        }

    }
}
