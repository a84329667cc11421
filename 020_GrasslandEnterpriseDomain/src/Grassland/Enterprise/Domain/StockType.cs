/*
 * Bit flags for kinds of stock; Standard is zero, meaning no flag is set.
 */
using System;

namespace Grassland.Enterprise.Domain
{
  [Flags]
  public enum StockType
  {
    Standard = 0x00,
    Store = 0x01,
    Unique = 0x02,
  }
}
