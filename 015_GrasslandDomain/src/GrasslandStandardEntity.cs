/*
 * Base entity that adds an integer Id, property-change notification, per-column validation and an
 * extension bag held in a GrasslandDynamic. The constructor creates the Dynamic and the entity
 * handler, so Extension and ExtensionReporting can read Dynamic on a new instance.
 */
using Grassland.Foundation;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace Grassland.Domain
{
    [Serializable]
    [DataContract]
    public class GrasslandStandardEntity : GrasslandEntity, IId, INotifyPropertyChanged, IExtensible, IGrasslandChangeTracker,IDataErrorInfo
    {
        /// <summary>
        /// Whole-object errors are always empty; validation is reported only per column through the
        /// indexer.
        /// </summary>
        public string Error => string.Empty;
        /// <summary>
        /// Each column name is passed with this entity to EnterpriseValidationHelper.GetValidation.
        /// </summary>
        public string this[string columnName] => EnterpriseValidationHelper.GetValidation(this, columnName);
        
        private GrasslandEntityHandler entityHandler;
        /// <summary>
        /// 实体处理程序，可根据实际情况调整
        /// </summary>
        [NotMapped]
        [DataMember]
        public virtual GrasslandEntityHandler EntityHandler
        {
            get { return entityHandler; }
            set
            {
                entityHandler = value;
            }
        }
        [DataMember]
        public int Id { get; set; }

        public GrasslandStandardEntity()
        {
            // If Dynamic is later set to null, Extension and ExtensionReporting throw on read.
            Dynamic = new GrasslandDynamic();
            entityHandler = new GrasslandEntityHandler();

        }
        /// <summary>
        /// The backing field is not serialized, so subscribers are not carried along with the
        /// entity.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// For setters written as OnPropertyChanged(s => P, oldValue, value): raises for P when the
        /// value changed.
        /// </summary>
        public void OnPropertyChanged<TProperty>(Expression<Func<object, TProperty>> property, TProperty oldValue, TProperty newValue)
        {
            // object.Equals handles nulls, so null to null raises nothing. The lambda body must be
            // a member access, or the cast throws.
            if (!Equals(oldValue, newValue))
                OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }
        [DataMember]
        public GrasslandDynamic Dynamic { get; set; }
        /// <summary>
        /// 扩展信息
        /// </summary>
        public dynamic Extension
        {
            get
            {
                return Dynamic.Extension;
            }
        }
        /// <summary>
        /// 扩展信息指点
        /// </summary>
        [NotMapped]
        public string ExtensionReporting
        {
            get
            {
                // Serialize runs on every read before Expansion is returned.
                Dynamic.Serialize();
                return Dynamic.Expansion;
            }
        }


        /// <summary>
        /// IExtensible callers get the same Dynamic instance.
        /// </summary>
        IDynamic IExtensible.Dynamic => Dynamic;

        public int State { get; set; }
    }
}
