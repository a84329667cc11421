using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Microsoft.Practices.Prism.ViewModel;

namespace ObsaLin.Applications
{
    /// <summary>
    /// نموذج العرض لبند مذكرة الائتمان، يغلف بند المذكرة ويعرضه لواجهة المستخدم
    /// </summary>
    [QuickPropertyChanged]
    public class CreditNoteLineVM : NotificationObject , IWithSerialEnter ,INotifyPropertyChangedAmendment
    {
        // تحديد بعض المؤشرات على العنصر
        private bool serialEntered;
        private Product product;

        /// <summary>
        /// الحصول على مجموعة بنود المذكرة
        /// </summary>
        public CreditNoteLinesVM LinesVM { get; set; }
        /// <summary>
        /// تحديد بند المذكرة الحالي
        /// </summary>
        public CreditNoteLine Model { get; private set; }

        /// <summary>
        /// مُنشئ جديد يتم إنشاؤه لبند المذكرة الجديد
        /// </summary>
        public CreditNoteLineVM() : this(new CreditNoteLine())
        {

        }

        /// <summary>
        /// مُنشئ لإنشاء بند مذكرة جديد وربط التحديث بينه وبين نموذج البيانات
        /// </summary>
        public CreditNoteLineVM(CreditNoteLine line)
        {
            Model = line;
            // Only Quantity changes are watched, because the serial check compares the quantity
            // against the number of serials stored.
            Model.PropertyChanged += CreditNoteLineVM_PropertyChanged;
        }

        private void CreditNoteLineVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Quantity")
            {
                RefreshSerialRequirement();
            }
        }


        // تحديد ما إذا كان البند محددًا 
        public bool IsSelected { get; set; }

        // تحديد ما إذا كان للبند سجل أسعار
        [RaiseChanged]
        public bool HasPriceHistory { get; set; }

        /// <summary>
        /// التعامل مع التغيير في الخصائص
        /// </summary>
        /// <param name="name"></param>
        public virtual void OnPropertyChanged(string name)
        {
            RaisePropertyChanged(name);
        }

        // ما إذا كان المنتج يتبع التسلسل
        [RaiseChanged]
        public bool SerialTracking { get; set; }
        
        /// <summary>
        /// إدخال التسلسل
        /// </summary>
        public bool SerialEntered
        {
            get
            {
                return serialEntered;
            }
            set
            {
                serialEntered = value;
                RaisePropertyChanged(() => SerialEntered);
                // SerialRequired is derived from SerialEntered, so both have to be raised together
                // or bindings on SerialRequired go stale.
                RaisePropertyChanged(() => SerialRequired);
            }
        }

        // تحديد ما إذا كان التسلسل مطلوبًا
        public bool SerialRequired
        {
            get
            {
                return !SerialEntered;
            }
        }

        /// <summary>
        /// تحديث متطلبات التسلسل
        /// </summary>
        public void RefreshSerialRequirement()
        {
            // فحص ما إذا كان التسلسل موجودًا
            if (Model.Dynamic.GetProperty<List<String>>("Serials") != null)
            {
                // The quantity is cut to a whole number before the comparison, so 3.7 with three
                // serials counts as entered; with no serial list, entry is never complete.
                SerialEntered =
                    (int)Model.Quantity.GetValueOrDefault() == Model.Dynamic.GetProperty<List<string>>("Serials").Count;
            }
            else
            {
                SerialEntered = false;
            }
        }

        /// <summary>
        /// التخزين الديناميكي
        /// </summary>
        public IDynamic DynamicStorage
        {
            get
            {
                if (Model == null)
                {
                    return null;
                }
                return Model.Dynamic;
            }
        }

        /// <summary>
        /// عدد سلاسل التسلسل المطلوبة
        /// </summary>
        public int SerialQuantityRequired
        {
            get
            {
                if (Model == null)
                {
                    return 0;
                }
                return (int)Model.Quantity.GetValueOrDefault();
            }
        }

        /// <summary>
        /// معرف المنتج مع الإكمال التلقائي
        /// </summary>
        [AutoComplete(TextBinding = "Model.Item", DetailView = typeof(ProductEditV))]
        public int ProductId
        {
            set
            {
                // Setting this with no Model throws, although the getter returns 0 when Model or
                // its ProductId is null.
                Model.ProductId = value;
                RaisePropertyChanged(()=>ProductId);
            }
            get
            {
                if (Model != null)
                {
                    if (Model.ProductId != null)
                    {
                        return Model.ProductId.Value;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// تحديد المنتج
        /// </summary>
        public Product Product
        {
            get
            {
                return product;
            }
            set
            {
                product = value;
                if (product == null)
                {
                    resetProduct();
                    return;
                }
                confirmProduct(product);
            }
        }
        /// <summary>
        /// تأكيد معلومات المنتج
        /// </summary>
        /// <param name="product"></param>
        private void confirmProduct(Product product)
        {
            // LinesVM must be set before a product is chosen, because the note type and the
            // price-protection flag are read from it.
            Model.Description = product.Name + Environment.NewLine + product.Description;
            Model.Item = product.ItemCode;
            // A SalesReturn note takes the catalogue price as the line price; other types keep it as the
            // previous price instead.
            if (LinesVM.Model.Type == CreditNoteType.SalesReturn)
            {
                Model.UnitValue = product.UnitPrice;
            }
            else
            {
                Model.PreviousUnitValue = product.UnitPrice;
            }
            if (LinesVM.AutoPriceProtection)
            {
                if (LinesVM.Model.CustomerId != null)
                {
                    // The customer's earlier price overrides the catalogue price set above, but
                    // only when one exists.
                    AutoPriceProtectProcess(product.Id);
                }
            }
            Model.ProductId = product.Id;
            // A unit the user already entered is kept; the product's usual unit only fills an
            // empty one.
            Model.Unit = string.IsNullOrEmpty(Model.Unit)? product.TypicalUnit  : Model.Unit;
            Model.TaxChargeCode = product.TaxCode;
            SerialTracking = product.Type.HasFlag(ProductType.SerialTracking);

        }

        public void AutoPriceProtectProcess(int productId)
        {
            var search = new Microsoft.Practices.Prism.UriQuery();
            search.Add("id", productId.ToString());
            // Callers must make sure CustomerId has a value; confirmProduct checks this before
            // calling.
            search.Add("customerId", LinesVM.Model.CustomerId.Value.ToString());
            var previousPrices = LinesVM.PriceProtectionItems.GetCollection(search.ToString());
            if (previousPrices.Any())
            {
                if (LinesVM.Model.Type == CreditNoteType.SalesReturn)
                {
                    // The newest earlier price wins: the history is sorted by CreatedOn, latest
                    // first.
                    Model.UnitValue = previousPrices.OrderByDescending(x => x.CreatedOn).First().UnitValue;
                }
                else
                {
                    Model.PreviousUnitValue = previousPrices.OrderByDescending(x => x.CreatedOn).First().UnitValue;
                }
                HasPriceHistory = true;
            }
        }

        /// <summary>
        /// إعادة تعيين معلومات المنتج
        /// </summary>
        private void resetProduct()
        {
            Model.Description = string.Empty;
            // Clearing the product also clears quantity and every price, so no amounts from the
            // old product stay on the line.
            Model.Quantity = null;
            Model.UnitValue = null;
            Model.CurrentUnitValue = null;
            Model.PreviousUnitValue = null;
            Model.ProductId = null;
            HasPriceHistory = false;
            SerialTracking = false;
            Model.TaxChargeCode = null;
        }

        /// <summary>
        /// رفع حدث تغيير الخاصية بالوسيط المعطى
        /// </summary>
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            NotifyHelper.RaiseArgEvent(this, args);
        }
    }
}
