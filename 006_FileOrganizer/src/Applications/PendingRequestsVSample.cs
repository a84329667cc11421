/*
 * Sample data whose Requests property builds a new two-item list of anonymous objects with Name on
 * every read.
 */
using System.Collections.Generic;

namespace FileOrganizer.Applications
{
    public class PendingRequestsVSample
    {
        public List<object> Requests
        {
            get
            {
                return new List<object>{
                    new { Name = "Testing" },
                    new { Name = "Testing 1" }
                };
            }
        }
    }
}
