namespace System.ComponentModel
{
    using System.Globalization;
    using System.Resources;

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class PagedCollectionViewResources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal PagedCollectionViewResources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager temp = new ResourceManager("System.Windows.Data.PagedCollectionView.PagedCollectionViewResources", typeof(PagedCollectionViewResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string CancelEditNotSupported
        {
            get
            {
                return ResourceManager.GetString("CancelEditNotSupported", resourceCulture);
            }
        }

        internal static string CannotFilter
        {
            get
            {
                return ResourceManager.GetString("CannotFilter", resourceCulture);
            }
        }

        internal static string ChangingPageSizeNotAllowedDuringAddOrEdit
        {
            get
            {
                return ResourceManager.GetString("ChangingPageSizeNotAllowedDuringAddOrEdit", resourceCulture);
            }
        }

        internal static string EnumeratorVersionChanged
        {
            get
            {
                return ResourceManager.GetString("EnumeratorVersionChanged", resourceCulture);
            }
        }

        internal static string IndexOutOfRange
        {
            get
            {
                return ResourceManager.GetString("IndexOutOfRange", resourceCulture);
            }
        }

        internal static string InvalidEnumArgument
        {
            get
            {
                return ResourceManager.GetString("InvalidEnumArgument", resourceCulture);
            }
        }

        internal static string InvalidPageSize
        {
            get
            {
                return ResourceManager.GetString("InvalidPageSize", resourceCulture);
            }
        }

        internal static string NoCheckOrChangeWhenDeferred
        {
            get
            {
                return ResourceManager.GetString("NoCheckOrChangeWhenDeferred", resourceCulture);
            }
        }

        internal static string OperationNotAllowedDuringAddOrEdit
        {
            get
            {
                return ResourceManager.GetString("OperationNotAllowedDuringAddOrEdit", resourceCulture);
            }
        }

        internal static string OperationNotAllowedDuringTransaction
        {
            get
            {
                return ResourceManager.GetString("OperationNotAllowedDuringTransaction", resourceCulture);
            }
        }

        internal static string OperationNotAllowedForView
        {
            get
            {
                return ResourceManager.GetString("OperationNotAllowedForView", resourceCulture);
            }
        }

        internal static string PropertyNotReadable
        {
            get
            {
                return ResourceManager.GetString("PropertyNotReadable", resourceCulture);
            }
        }

        internal static string RemoveNotSupported
        {
            get
            {
                return ResourceManager.GetString("RemoveNotSupported", resourceCulture);
            }
        }
    }
}
