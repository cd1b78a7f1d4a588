using System.Windows;

namespace VelsaVel.Views
{
    /// <summary>
    /// For bindings inside DataTemplates that need access to a parent object's data context -- i.e.,
    /// if you are binding in a DataGridTemplateColumn.  Declare a BindingProxy instance as a
    /// data resource in your XAML, and bind its Data property with the Source property of your
    /// binding declaration.
    /// </summary>
    public class BindingProxy : Freezable
    {
        #region Overrides of Freezable

        /// <summary>
        /// Freezable lets a resource instance get an inheritance context, so Data can bind outside
        /// the visual tree; cloning calls this, so it must return a new BindingProxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        #endregion

        /// <summary>
        /// The Dependency Property backing the BindingProxy object
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy));

        /// <summary>
        /// Gets or sets the object to be proxied
        /// </summary>
        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
    }
}
