/*
 * Shows a progress window whose header, body and bar are driven through properties; setting
 * ProgressBarValue animates the bar toward the new value instead of jumping, and the bar can be
 * switched to indeterminate mode.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace WelneLor {
    /// <summary>
    /// Interaction logic for ProgressDialog.xaml
    /// </summary>
    public partial class ProgressDialog : Window {

        internal bool responseValue = false;
        /// <summary>
        /// Length in seconds of each animation started by ProgressBarValue.
        /// </summary>
        internal double animationDuration = 0.5;

        public ProgressDialog() {
            InitializeComponent();
        }

        public string HeaderText {
            get { return HeaderTextBlock.Text; }
            set { HeaderTextBlock.Text = value; }
        }

        public string BodyText {
            get { return BodyTextBlock.Text; }
            set { BodyTextBlock.Text = value; }
        }

        public double ProgressBarValue {
            get { return ProgBar.Value; }
            set {
                // Each set starts a fresh animation from the bar's current shown value over
                // animationDuration seconds (0.5 by default), and BeginAnimation replaces any
                // animation still running; while it holds the property, the getter reads the
                // animated value.
                Duration duration = new Duration( TimeSpan.FromSeconds( animationDuration ) );
                DoubleAnimation doubleanimation = new DoubleAnimation( value, duration );
                ProgBar.BeginAnimation( System.Windows.Controls.Primitives.RangeBase.ValueProperty, doubleanimation );
            }
        }

        public bool ProgressBarIndeterminate {
            get { return ProgBar.IsIndeterminate; }
            set {
                ProgBar.IsIndeterminate = value;
            }
        }

        private void Window_Closed( object sender, EventArgs e ) {
        }
    }
}
