// Stand-in for Prism 4: namespaces of Prism that the code imports but takes no type from.
namespace Microsoft.Practices.Prism.Mvvm { }
namespace Microsoft.Practices.Prism.Interactivity.DefaultPopupWindows { }
