/*
 * Holds a four-part dotted version number, reads it from text with Parse, writes it back with
 * ToString and compares versions by value. Equals and GetHashCode both use all four parts, so
 * equal versions also hash alike.
 */
using System;
using System.Linq;

namespace GrasslandUpdate.Business
{
    /// <summary>
    /// 版本的类
    /// </summary>
    public class SoftwareVersion
    {
        public int Major { get; set; }

        public int Minor { get; set; }

        public int Revision { get; set; }

        public int Build { get; set; }

        /// <summary>
        /// 解析方法，格式为【0.0.0.0】
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static SoftwareVersion Parse(string version)
        {
            var numbers = version.Split('.');
            // Exactly four segments are required, so "1.2.3" gives null instead of a partial
            // version; a segment that is not a number makes Convert.ToInt32 throw, and a null
            // string throws at Split.
            if (numbers.Count() == 4)
            {
                return new SoftwareVersion
                {
                    Major = Convert.ToInt32(numbers[0]),
                    Minor = Convert.ToInt32(numbers[1]),
                    Revision = Convert.ToInt32(numbers[2]),
                    Build = Convert.ToInt32(numbers[3])
                };
            }
            return null;
        }

        /// <summary>
        /// 重写ToString方法
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}.{3}", this.Major, this.Minor, this.Revision, this.Build);
        }

        public override bool Equals(object obj)
        {
            var version = obj as SoftwareVersion;
            if (version == null)
            {
                return false;
            }
            // Only equality is defined here; there is no ordering of versions.
            return this.Major == version.Major && this.Minor == version.Minor
                   && this.Revision == version.Revision && this.Build == version.Build;
        }

        public override int GetHashCode()
        {
            int hash = 14;
            hash = hash * 7 + this.Major.GetHashCode();
            hash = hash * 7 + this.Minor.GetHashCode();
            hash = hash * 7 + this.Revision.GetHashCode();
            hash = hash * 7 + this.Build.GetHashCode();
            return hash;
        }
    }
}
