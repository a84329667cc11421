/*
 * Empty view class deriving from ActionV, adding no members of its own.
 */
using Grassland.Applications;

namespace GarbeZo.Applications
{
    public class MultiPrintActionV : ActionV
    {
       
    }
}
