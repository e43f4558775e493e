using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Dravevio.NextGenAP.Core.Models;

namespace Dravevio.NextGenAP.Core.BaseClasses
{
    /// <summary>
    /// Base class of the hosts: a selector whose items are elements placed on a canvas, with the work mode of the
    /// editor, a maximized state and the background brushes of the work modes.
    /// </summary>
    public abstract class BaseHost : Selector
    {
        #region Dependency Properties / Events

        public static readonly DependencyProperty WorkModeProperty = DependencyProperty.Register(
            nameof(WorkMode), typeof(ApWorkMode), typeof(BaseHost), new PropertyMetadata(ApWorkMode.Edit));

        public static readonly DependencyProperty IsMaximizedProperty = DependencyProperty.Register(
            nameof(IsMaximized), typeof(bool), typeof(BaseHost), new PropertyMetadata(false, OnIsMaximizedChanged));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool), typeof(BaseHost), new PropertyMetadata(false));

        public static readonly DependencyProperty OnlineModeBackgroundBrushProperty = DependencyProperty.Register(
            nameof(OnlineModeBackgroundBrush), typeof(Brush), typeof(BaseHost), new PropertyMetadata(null));

        public static readonly DependencyProperty EditModeBackgroundBrushProperty = DependencyProperty.Register(
            nameof(EditModeBackgroundBrush), typeof(Brush), typeof(BaseHost), new PropertyMetadata(null));

        public static readonly DependencyProperty DisabledBrushProperty = DependencyProperty.Register(
            nameof(DisabledBrush), typeof(Brush), typeof(BaseHost), new PropertyMetadata(null));

        /// <summary>
        /// Raised on a host whose <see cref="IsMaximized"/> has changed.
        /// </summary>
        public static readonly RoutedEvent IsMaximizedChangedEvent = EventManager.RegisterRoutedEvent(
            "IsMaximizedChanged", RoutingStrategy.Direct, typeof(EventHandler), typeof(BaseHost));

        #endregion

        #region Constructors

        static BaseHost()
        {
            ItemsPanelProperty.OverrideMetadata(typeof(BaseHost),
                new FrameworkPropertyMetadata(new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Canvas)))));
        }

        protected BaseHost()
        {
            Id = Guid.NewGuid();

            SetResourceReference(OnlineModeBackgroundBrushProperty, "OnlineModeBackgroundBrush");
            SetResourceReference(EditModeBackgroundBrushProperty, "EditModeBackgroundBrush");
            SetResourceReference(DisabledBrushProperty, "DisabledBrush");
            SetResourceReference(BackgroundProperty, "EditModeBackgroundBrush");

            Loaded += OnLoadedEvent;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the identity of the host.
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// Gets the identity of the host as text.
        /// </summary>
        public string UId => Id.ToString();

        /// <summary>
        /// Gets or sets the work mode of the editor.
        /// </summary>
        public ApWorkMode WorkMode
        {
            get => (ApWorkMode)GetValue(WorkModeProperty);
            set => SetValue(WorkModeProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the host fills the editor. Raises <see cref="IsMaximizedChangedEvent"/> when it changes.
        /// </summary>
        public bool IsMaximized
        {
            get => (bool)GetValue(IsMaximizedProperty);
            set => SetValue(IsMaximizedProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the program may not be edited.
        /// </summary>
        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        /// <summary>
        /// Gets or sets the background of the host while the drive runs the program (theme key "OnlineModeBackgroundBrush").
        /// </summary>
        public Brush OnlineModeBackgroundBrush
        {
            get => (Brush)GetValue(OnlineModeBackgroundBrushProperty);
            set => SetValue(OnlineModeBackgroundBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets the background of the host while the program is edited (theme key "EditModeBackgroundBrush").
        /// </summary>
        public Brush EditModeBackgroundBrush
        {
            get => (Brush)GetValue(EditModeBackgroundBrushProperty);
            set => SetValue(EditModeBackgroundBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets the background of the host while it can't be used (theme key "DisabledBrush").
        /// </summary>
        public Brush DisabledBrush
        {
            get => (Brush)GetValue(DisabledBrushProperty);
            set => SetValue(DisabledBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets the element the user works on.
        /// </summary>
        public BaseElement SelectedElement { get; set; }

        /// <summary>
        /// Gets or sets the component the user works on, outside of the elements.
        /// </summary>
        public object ActiveComponent { get; set; }

        /// <summary>
        /// Gets the children of the panel that shows the items; empty until the host has been laid out.
        /// </summary>
        public UIElementCollection Children => FindItemsHost(this)?.Children ?? new UIElementCollection(this, this);

        #endregion

        #region Protected Methods

        /// <summary>
        /// Called when the host has been loaded into the visual tree.
        /// </summary>
        protected virtual void OnLoaded()
        {
            // Hook for subclasses.
        }

        #endregion

        #region Private Methods

        private static Panel FindItemsHost(DependencyObject parent)
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is Panel panel && panel.IsItemsHost)
                {
                    return panel;
                }

                var itemsHost = FindItemsHost(child);
                if (itemsHost != null)
                {
                    return itemsHost;
                }
            }

            return null;
        }

        private void OnLoadedEvent(object sender, RoutedEventArgs e)
        {
            OnLoaded();
        }

        private static void OnIsMaximizedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var host = (BaseHost)d;
            host.RaiseEvent(new RoutedEventArgs(IsMaximizedChangedEvent, host));
        }

        #endregion
    }
}
