// Stand-in for Prism 4: NotificationObject, the base of the project's view models.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Microsoft.Practices.Prism.ViewModel
{
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged(params string[] propertyNames)
        {
            if (propertyNames == null) throw new ArgumentNullException(nameof(propertyNames));
            foreach (var name in propertyNames) RaisePropertyChanged(name);
        }

        /// <summary>Raises for the property named by an expression such as <c>() => this.Name</c>.</summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null) throw new ArgumentNullException(nameof(propertyExpression));
            // Any member access is accepted here, a field included, whereas Prism also throws when
            // the member is not a property or is static.
            var member = propertyExpression.Body as MemberExpression;
            if (member == null) throw new ArgumentException("The expression must name a property.", nameof(propertyExpression));
            RaisePropertyChanged(member.Member.Name);
        }
    }
}
