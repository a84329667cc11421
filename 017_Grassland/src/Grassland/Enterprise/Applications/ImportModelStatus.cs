/*
 * Lists four outcome states for an import model: Processed, ParseError, Error and Imported.
 */
using System.Linq.Expressions;
using Microsoft.Practices.Prism.Regions;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using Grassland.Applications;
using OfficeOpenXml;
using OfficeOpenXml.Table;

namespace Grassland.Enterprise.Applications
{
    public enum ImportModelStatus
    {
        Processed,
        ParseError,
        Error,
        Imported
    }
}
