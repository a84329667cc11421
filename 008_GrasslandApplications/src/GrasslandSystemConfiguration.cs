/*
 * Holds one settable start date, with no logic of its own.
 */
using System;

namespace Grassland.Applications
{
    public class GrasslandSystemConfiguration
    {
        public DateTime StartDate { get; set; }
    }
}
