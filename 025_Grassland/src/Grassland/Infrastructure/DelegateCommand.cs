namespace Grassland.Infrastructure
{
    using System;

    /// <summary>
    /// The command the view models make (they import Grassland.Infrastructure only): Prism's
    /// DelegateCommand, so it goes wherever Prism's is expected. Inside Grassland.Infrastructure
    /// this name is found before an imported Microsoft.Practices.Prism.Commands.
    /// </summary>
    public class DelegateCommand : Microsoft.Practices.Prism.Commands.DelegateCommand
    {
        public DelegateCommand(Action executeMethod) : base(executeMethod) { }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod) : base(executeMethod, canExecuteMethod) { }
    }

    /// <summary>Prism's DelegateCommand&lt;T&gt; under the name the view models import.</summary>
    public class DelegateCommand<T> : Microsoft.Practices.Prism.Commands.DelegateCommand<T>
    {
        public DelegateCommand(Action<T> executeMethod) : base(executeMethod) { }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod) : base(executeMethod, canExecuteMethod) { }
    }
}
