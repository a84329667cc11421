using System;

namespace Grassland.Foundation
{
    /// <summary>
    /// Used to help retrieve the State Numbers.
    /// </summary>
    public class EntityStateBusiness
    {
        /// <summary>
        /// Determines the Starting State for Entity Creation
        /// </summary>
        /// <returns></returns>
        public Tuple<Int32, Int32> RetrieveOpenRange()
        {
            // The range is inclusive, 1000 to 7999, which gives 7000 state numbers.
            return new Tuple<int, int>(1000, 7999);
        }
    }
}
