/*
 * Shows or hides four action buttons and a tick image next to a linked search text box, based on
 * whether its key value is set and on four permission flags. The constructor binds the flags to
 * same-named properties of the DataContext, and the key is bound two-way to the Target box's
 * KeyBinding once the template is applied. Every key change hides everything and re-shows from
 * scratch. A flag turning true only adds its own button if the current key suits it.
 * checkEqualDefault decides what counts as an empty key on both paths.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Grassland.Infrastructure
{
    public partial class EntitySearchExtension : UserControl
    {
        public static readonly DependencyProperty ActionOnProperty
            = DependencyProperty.Register("ActionOn", typeof(object),
            typeof(EntitySearchExtension), new PropertyMetadata(null));

        /// <summary>
        /// Target needs a Name, because OnApplyTemplate binds to it by ElementName.
        /// </summary>
        public static readonly DependencyProperty TargetProperty
            = DependencyProperty.Register("Target", typeof(SearchEntityTextBox),
            typeof(EntitySearchExtension), new PropertyMetadata(null));

        /// <summary>
        /// CanView has no change callback, so the view button only appears on the next key change.
        /// </summary>
        public static readonly DependencyProperty CanViewProperty
            = DependencyProperty.Register("CanView", typeof(Boolean),
            typeof(EntitySearchExtension), new PropertyMetadata(false));

        public static readonly DependencyProperty CanUpdateProperty
            = DependencyProperty.Register("CanUpdate", typeof(Boolean),
            typeof(EntitySearchExtension), new PropertyMetadata(false, canUpdateChanged));

        public static readonly DependencyProperty CanCreateProperty
            = DependencyProperty.Register("CanCreate", typeof(Boolean),
            typeof(EntitySearchExtension), new PropertyMetadata(false,canCreateChanged));

        public static readonly DependencyProperty CanSelectProperty
            = DependencyProperty.Register("CanSelect", typeof(Boolean),
            typeof(EntitySearchExtension), new PropertyMetadata(false,canSelectChanged));


        /// <summary>
        /// The default is null, and WPF raises no change for the initial default, so
        /// OnKeyValueChanged only runs once a different value arrives.
        /// </summary>
        public static readonly DependencyProperty KeyValueBindingProperty
            = DependencyProperty.Register("KeyValueBinding", typeof(Object),
            typeof(EntitySearchExtension), new UIPropertyMetadata(new PropertyChangedCallback(OnKeyValueChanged)));

        public EntitySearchExtension()
        {
            InitializeComponent();
            //初始化只有创建的时候才会开启新增和查询的。
            btnView.Visibility = Visibility.Hidden;//权限
            btnCreate.Visibility = Visibility.Hidden;
            btnUpdate.Visibility = Visibility.Hidden;
            btnSelect.Visibility = Visibility.Hidden;
            imgTick.Visibility = Visibility.Hidden;

            // Single-argument SetBinding binds each flag to the same-named path on the
            // DataContext. While the key is still null, a flag arriving as true triggers
            // canCreateChanged or canSelectChanged, which shows that button.
            this.SetBinding(CanViewProperty, "CanView");
            this.SetBinding(CanUpdateProperty, "CanUpdate");
            this.SetBinding(CanCreateProperty, "CanCreate");
            this.SetBinding(CanSelectProperty, "CanSelect");

        }


        #region 附加属性

        public object ActionOn
        {
            get { return GetValue(ActionOnProperty); }
            set { SetValue(ActionOnProperty, value); }
        }

        public SearchEntityTextBox Target
        {
            get { return (SearchEntityTextBox)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, (SearchEntityTextBox)value); }
        }

        public Boolean CanView
        {
            get { return (Boolean)GetValue(CanViewProperty); }
            set { SetValue(CanViewProperty, (Boolean)value); }
        }


        public Boolean CanUpdate
        {
            get { return (Boolean)GetValue(CanUpdateProperty); }
            set { SetValue(CanUpdateProperty, (Boolean)value); }
        }

        /// <summary>
        /// Only a change to true is handled: the update button is shown when the key holds a
        /// non-default value. A change to false leaves the button as it is until the key next
        /// changes.
        /// </summary>
        private static void canUpdateChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //是否有修改权限
            if ((Boolean)e.NewValue)
            {
                if ((d as EntitySearchExtension).KeyValueBinding != null
                    && !checkEqualDefault((d as EntitySearchExtension).KeyValueBinding))
                {
                    (d as EntitySearchExtension).btnUpdate.Visibility =
                        Visibility.Visible;
                }
            }
        }
        public Boolean CanCreate
        {
            get { return (Boolean)GetValue(CanCreateProperty); }
            set { SetValue(CanCreateProperty, (Boolean)value); }
        }

        /// <summary>
        /// Counterpart of canUpdateChanged for an empty key: create is shown when the key is null
        /// or equal to its type's default, for example a boxed int 0.
        /// </summary>
        private static void canCreateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if((Boolean)e.NewValue)
            {
                if ((d as EntitySearchExtension).KeyValueBinding == null
                    || checkEqualDefault((d as EntitySearchExtension).KeyValueBinding))
                {
                    (d as EntitySearchExtension).btnCreate.Visibility =
                        Visibility.Visible;

                }
            }
        }

        public Boolean CanSelect
        {
            get { return (Boolean)GetValue(CanSelectProperty); }
            set { SetValue(CanSelectProperty, (Boolean)value); }
        }

        /// <summary>
        /// Same rule as canCreateChanged, applied to the select button.
        /// </summary>
        private static void canSelectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((Boolean)e.NewValue)
            {
                if ((d as EntitySearchExtension).KeyValueBinding == null
                    || checkEqualDefault((d as EntitySearchExtension).KeyValueBinding))
                {
                    (d as EntitySearchExtension).btnSelect.Visibility
                        = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Runs after the constructor, when the template is applied. Without a Target,
        /// KeyValueBinding is never bound and stays null, so only the flag callbacks affect the
        /// buttons.
        /// </summary>
        public override void OnApplyTemplate()
        {

            base.OnApplyTemplate();
            //这个应该需要在txt完成之后才能绑定
            if (Target != null)
            {
                BindingOperations.GetBinding(Target, SearchEntityTextBox.KeyBindingProperty);
                // The KeyBinding path is resolved on the element named Target.Name. TwoWay mode
                // lets writes to KeyValueBinding flow back into the text box.
                Binding r1 =
                    new Binding("KeyBinding");
                r1.ElementName = Target.Name;
                r1.Mode = BindingMode.TwoWay;
                //绑定当前的值到 主键
                SetBinding(KeyValueBindingProperty, r1);
            }
        }

        public object KeyValueBinding
        {
            get { return GetValue(KeyValueBindingProperty); }
            set { SetValue(KeyValueBindingProperty, value); }

        }


        static void OnKeyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Hiding first ensures that a button shown for the previous key, such as update for a
            // set key, disappears when the key is cleared.
            EntitySearchExtension me = d as EntitySearchExtension;
            //先全部隐藏，再按值和权限开启。
            me.btnView.Visibility = Visibility.Hidden;
            me.btnCreate.Visibility = Visibility.Hidden;
            me.btnUpdate.Visibility = Visibility.Hidden;
            me.btnSelect.Visibility = Visibility.Hidden;
            me.imgTick.Visibility = Visibility.Hidden;

            if (e.NewValue == null || checkEqualDefault(e.NewValue))
            {
                //当找到的结果是空的时候只开启新增和选择权限。
                if (me.CanCreate)
                {
                    me.btnCreate.Visibility = Visibility.Visible;
                }
                if (me.CanSelect)
                {
                    me.btnSelect.Visibility = Visibility.Visible;
                }
            }
            else
            {
                //当值不为空的时候，开启查看修改权限。
                me.imgTick.Visibility = Visibility.Visible;
                if (me.CanView)
                {
                    me.btnView.Visibility = Visibility.Visible;
                }
                if (me.CanUpdate)
                {
                    me.btnUpdate.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// T is object at every call here, so the test uses the runtime type. A boxed value type is
        /// compared with a fresh default instance (int 5 gives false, int 0 gives true), while any
        /// non-null reference counts as set.
        /// </summary>
        static bool checkEqualDefault<T>(T value)
        {
            if (value is ValueType)
            {
                object defaultResult = Activator.CreateInstance(value.GetType());
                return defaultResult.Equals(value);
            }
            return value == null;

        }


        #endregion
    }
}
