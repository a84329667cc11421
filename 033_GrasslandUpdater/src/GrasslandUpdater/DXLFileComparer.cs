/*
 * Equality comparer that treats two DXLFile objects as equal when Hash, Name, Version and Path all
 * match. This makes it usable for hash-based collections and LINQ set operations.
 */
using System;
using System.Collections.Generic;

namespace GrasslandUpdater
{
    public class DXLFileComparer : IEqualityComparer<GrasslandUpdate.Business.DXLDomain.DXLFile>
    {
        public bool Equals(GrasslandUpdate.Business.DXLDomain.DXLFile x, GrasslandUpdate.Business.DXLDomain.DXLFile y)
        {
            return x.Hash == y.Hash
                && x.Name == y.Name
                && x.Version == y.Version
                && x.Path == y.Path;
        }
        /// <summary>
        /// Folds the same four fields as Equals, starting from seed 13 and multiplying by 7 each
        /// step. Null fields add 0, and unchecked lets overflow wrap.
        /// </summary>
        public int GetHashCode(GrasslandUpdate.Business.DXLDomain.DXLFile obj)
        {
            int hashCode = 13;

            unchecked
            {
                hashCode = (hashCode * 7) + (obj.Hash == null ? 0 : obj.Hash.GetHashCode());
                hashCode = (hashCode * 7) + (obj.Name == null ? 0 : obj.Name.GetHashCode());
                hashCode = (hashCode * 7) + (obj.Version == null ? 0 : obj.Version.GetHashCode());
                hashCode = (hashCode * 7) + (obj.Path == null ? 0 : obj.Path.GetHashCode());
            }

            return hashCode;
        }
    }
}
