/*
 * Builds string filter expressions that AND an Int32-cast field of it with a mask summed from the
 * given flags; Generate and GenerateFilter require all mask bits set, GenerateNot not all of them.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Grassland.Services
{
    public static class FlagQuery
    {
        public static String Generate(String field, params Object[] flags)
        {
            // Format: 
            // BitWiseAnd(CAST(it.{0} AS System.Int32), {1}) = {1}
            String Query = "BitWiseAnd(CAST(it.{0} AS System.Int32), {1}) = {1}";
            // Flags 1 and 4 give mask 5, so field Status yields BitWiseAnd(CAST(it.Status AS
            // System.Int32), 5) = 5; each object must unbox to Int32.
            return String.Format(Query, field, flags.Sum(x => (Int32)x));
        }

        public static System.String GenerateFilter(System.String field, System.Int32[] flags)
        {
            // Format: 
            // BitWiseAnd(CAST(it.{0} AS System.Int32), {1}) = {1}
            System.String Query = "BitWiseAnd(CAST(it.{0} AS System.Int32), {1}) = {1}";
            return System.String.Format(Query, field, flags.Sum(x => x));
        }

        public static String GenerateNot(String field, params Object[] flags)
        {
            // Format: 
            // BitWiseAnd(CAST(it.{0} AS System.Int32), {1}) != {1}
            String Query = "BitWiseAnd(CAST(it.{0} AS System.Int32), {1}) != {1}";
            // With no flags the mask is 0, so this test is never true.
            return String.Format(Query, field, flags.Sum(x => (Int32)x));
        }
    }
}
