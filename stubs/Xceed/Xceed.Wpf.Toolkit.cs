// Stands in for the Xceed Extended WPF Toolkit (Xceed.Wpf.Toolkit.dll, not served here): the
// numeric spinner WelneLor's MainWindow binds and reads. Only the members its code calls.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit.Primitives
{
    /// <summary>A control holding a value of T that raises ValueChanged when it changes.</summary>
    public abstract class UpDownBase<T> : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(T), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, (d, v) => ((UpDownBase<T>)d).CoerceValue((T)v)));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(UpDownBase<T>));

        public T Value
        {
            get => (T)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        protected virtual T CoerceValue(T value) => value;

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UpDownBase<T>)d).RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }
    }
}

namespace Xceed.Wpf.Toolkit
{
    /// <summary>A spinner of float values kept between Minimum and Maximum.</summary>
    public class SingleUpDown : Primitives.UpDownBase<float?>
    {
        public float? Minimum { get; set; } = float.MinValue;
        public float? Maximum { get; set; } = float.MaxValue;

        protected override float? CoerceValue(float? value)
        {
            if (value == null)
                return null;
            return Math.Min(Math.Max(value.Value, Minimum ?? float.MinValue), Maximum ?? float.MaxValue);
        }
    }
}
