/*
 * Empty marker attribute that carries no data or behavior.
 */
namespace Grassland.Enterprise.Domain
{
    using System;

    public class StockTakeIgnoreAttribute : Attribute
    {
    }
}
