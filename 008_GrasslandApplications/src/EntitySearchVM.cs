/*
 * Provides view, update, create, select and query commands for an entity screen. Each command
 * first runs a delegate the owner has assigned. If none is assigned, it navigates to the view type
 * given at construction. The `Can…` flags record which of those view types were given, and
 * `ActionOn` is the object passed to the parameterised view, update and select delegates.
 */
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using System;
using System.Windows.Input;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;

namespace Grassland.Applications
{
    public class EntitySearchVM : NotificationObject
    {
        public Type editView { get; set; }

        public Type createView { get; set; }

        public Type selectView { get; set; }

        public Type detailView { get; set; }

       
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        /// <summary>
        /// With three arguments, the edit view also serves as the create view.
        /// </summary>
        public EntitySearchVM(Type selectView = null, Type detailView = null, Type editView = null)
            : this(selectView, detailView, editView, editView)
        {
        }

        public EntitySearchVM(Type selectView = null, Type detailView = null, Type editView = null, Type createView = null)
        {
            this.editView = editView;
            this.createView = createView;
            this.selectView = selectView;
            this.detailView = detailView;

            // These flags are set once here and do not raise change notifications when assigned
            // later.
            CanCreate = createView != null;
            CanView = detailView != null;
            CanUpdate = editView != null;
            CanSelect = selectView != null;

            ActionOn = "Test";
        }

        public bool CanView
        {
            get;
            set;
        }

        public bool CanUpdate
        {
            get;
            set;
        }

        /// <summary>
        /// The view, update and select `…ActionOn` delegates receive this value. `create` passes
        /// its command parameter instead.
        /// </summary>
        object actionOn;
        /// <summary>
        /// 会在View上调用参数传递的Action
        /// </summary>
        public object ActionOn
        {
            get { return actionOn; }
            set
            {
                actionOn = value;
                this.RaisePropertyChanged(() => ActionOn);
            }
        }

        bool canSelectP;

        public bool CanSelect
        {
            get { return canSelectP; }
            set { canSelectP = value; }
        }

        public bool CanCreate
        {
            get;
            set;
        }



        public Action CreateAction
        {
            get;
            set;
        }

        public Action ViewAction
        {
            get;
            set;
        }

        public Action UpdateAction
        {
            get;
            set;
        }

        public Action SelectAction
        {
            get;
            set;
        }

        public Action<object> CreateActionOn
        {
            get;
            set;
        }

        public Action<object> ViewActionOn
        {
            get;
            set;
        }

        public Action<object> UpdateActionOn
        {
            get;
            set;
        }

        public Action<object> SelectActionOn
        {
            get;
            set;
        }

        DelegateCommand<int?> viewCommand;
        /// <summary>
        /// 查看命令
        /// </summary>
        public ICommand ViewCommand
        {
            // The command is created on first access. `canView` disables it while the parameter is
            // null.
            get { return viewCommand ?? (viewCommand = new DelegateCommand<int?>(view, canView)); }
        }

        /// <summary>
        /// Order of precedence is `ViewActionOn`, then `ViewAction`, then navigation. For example,
        /// with an item of 42 and no delegates, the detail view opens with `id=42`.
        /// </summary>
        protected virtual void view(int? item)
        {
            if (ViewActionOn != null)
            {
                ViewActionOn(ActionOn);
                return;
            }
            else if (ViewAction != null)
            {
                ViewAction();
                return;
            }

            UriQuery q = new UriQuery();
            // `item.Value` throws on null if this is called directly, bypassing `canView`.
            q.Add("id", item.Value.ToString());
            this.NavigationService.RequestNavigateAction(this.detailView, q);
        }

        private bool canView(int? item)
        {
            return item != null;
        }

        DelegateCommand<int?> updateCommand;
        /// <summary>
        /// 修改命令
        /// </summary>
        public ICommand UpdateCommand
        {
            get { return updateCommand ?? (updateCommand = new DelegateCommand<int?>(update, canUpdate)); }
        }

        /// <summary>
        /// This follows the same order as `view`, but navigates to the edit view.
        /// </summary>
        protected virtual void update(int? item)
        {
            if (UpdateActionOn != null)
            {
                UpdateActionOn(ActionOn);
                return;
            }
            else if (UpdateAction != null)
            {
                UpdateAction();
                return;
            }
            UriQuery q = new UriQuery();
            q.Add("id", item.Value.ToString());
            this.NavigationService.RequestNavigateAction(this.editView, q);
           
        }

        private bool canUpdate(int? item)
        {
            return item != null;
        }

        DelegateCommand<object> createCommand;
        /// <summary>
        /// 新建命令
        /// </summary>
        public ICommand CreateCommand
        {
            get { return createCommand ?? (createCommand = new DelegateCommand<object>(create, canCreate)); }
        }

        /// <summary>
        /// `CreateActionOn` is used only when a parameter is supplied; a null parameter falls
        /// through to `CreateAction` or navigation.
        /// </summary>
        protected virtual void create(object item)
        {
            if (item != null && CreateActionOn != null)
            {
                CreateActionOn(item);
                return;
            }
            else if (CreateAction != null)
            {
                CreateAction();
                return;
            }
            UriQuery q = new UriQuery();
            q.Add("new", "new");
            // Create navigates to the create view; the marker new tells it to
            // open blank.
            this.NavigationService.RequestNavigateAction(this.createView, q);
        }

        /// <summary>
        /// The command is always enabled here, whatever `CanCreate` holds; subclasses can override
        /// this.
        /// </summary>
        protected virtual bool canCreate(object item)
        {
            return true;
        }

        DelegateCommand selectCommand;
        /// <summary>
        /// 选择命令
        /// </summary>
        public ICommand SelectCommand
        {
            get { return selectCommand ?? (selectCommand = new DelegateCommand(select, canSelect)); }
        }

        protected virtual void select()
        {
            if (SelectActionOn != null)
            {
                SelectActionOn(ActionOn);
                return;
            }
            else if (SelectAction != null)
            {
                SelectAction();
                return;
            }
            // The selection view opens as a window with no query parameters.
            this.NavigationService.RequestNavigateData(this.selectView, DisplayMode.Window, null);
        }

        private bool canSelect()
        {
            return true;
        }

        DelegateCommand<String> queryCommand;
        /// <summary>
        /// 查询命令
        /// </summary>
        public ICommand QueryCommand
        {
            get { return queryCommand ?? (queryCommand = new DelegateCommand<String>(query, canQuery)); }
        }

        /// <summary>
        /// Querying does nothing unless a subclass overrides this.
        /// </summary>
        protected virtual void query(String item)
        {
        }

        private bool canQuery(String item)
        {
            return true;
        }

    }
}
