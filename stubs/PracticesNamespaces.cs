// Stand-in: the old namespaces of the Unity container (with its ObjectBuilder2) and of the Common Service Locator.
// Their types now live in the served packages Unity 5.11.10 (namespaces Unity, Unity.Lifetime, ...)
// and CommonServiceLocator 2.0.5 (namespace CommonServiceLocator), which Directory.Build.props
// brings in with global usings; these empty declarations let the code's old using lines compile.
namespace Microsoft.Practices.Unity { }
namespace Microsoft.Practices.ServiceLocation { }
namespace Microsoft.Practices.ObjectBuilder2 { }
