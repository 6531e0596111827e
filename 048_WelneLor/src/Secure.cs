using System.Windows;
using System.Windows.Controls;

namespace WelneLor {
    /// <summary>
    /// An attached Password property for binding: PasswordBox.Password is no dependency property. It keeps a
    /// PasswordBox's Password (or a TextBox's Text) and the bound value the same both ways.
    /// </summary>
    public static class Secure {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached( "Password", typeof( string ), typeof( Secure ),
            new FrameworkPropertyMetadata( string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged ) );

        private static readonly DependencyProperty HookedProperty = DependencyProperty.RegisterAttached( "Hooked", typeof( bool ), typeof( Secure ) );

        public static string GetPassword( DependencyObject d ) => (string)d.GetValue( PasswordProperty );

        public static void SetPassword( DependencyObject d, string value ) => d.SetValue( PasswordProperty, value );

        private static void OnPasswordChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            string value = (string)e.NewValue ?? "";
            bool hook = !(bool)d.GetValue( HookedProperty );
            d.SetValue( HookedProperty, true );
            if( d is PasswordBox box ) {
                if( box.Password != value ) box.Password = value;
                if( hook ) box.PasswordChanged += ( s, a ) => SetPassword( box, box.Password );
            }
            else if( d is TextBox text ) {
                if( text.Text != value ) text.Text = value;
                if( hook ) text.TextChanged += ( s, a ) => SetPassword( text, text.Text );
            }
        }
    }

    /// <summary>The visual children of a control down to a depth (1: its own children).</summary>
    public class ChildControls {
        public System.Collections.Generic.List<object> GetChildren( DependencyObject parent, int depth ) {
            var list = new System.Collections.Generic.List<object>();
            if( depth < 1 ) return list;
            foreach( object child in LogicalTreeHelper.GetChildren( parent ) ) {
                list.Add( child );
                if( child is DependencyObject d ) list.AddRange( GetChildren( d, depth - 1 ) );
            }
            return list;
        }
    }
}
