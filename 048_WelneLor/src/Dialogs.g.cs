// What the XAML compiler would generate for the dialogs (named fields, InitializeComponent,
// Connect in document order). The XAML pages themselves are not compiled here: WPF is not
// rebuilt on this machine, so the pages are not embedded and LoadComponent finds no BAML.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Navigation;

namespace WelneLor {
    public partial class OKDialog : IComponentConnector {
        internal TextBlock HeaderText, BodyText;
        internal Button okBtn;
        private bool _contentLoaded;
        public void InitializeComponent() => XamlPage.Load( this, ref _contentLoaded, "okdialog.xaml" );
        void IComponentConnector.Connect( int id, object target ) {
            switch( id ) {
                case 1: HeaderText = (TextBlock)target; break;
                case 2: BodyText = (TextBlock)target; break;
                case 3: okBtn = (Button)target; okBtn.Click += OKButton_Click; break;
            }
        }
    }

    public partial class YesNoDialog : IComponentConnector {
        internal TextBlock HeaderText, BodyText;
        internal Button yesBtn, noBtn;
        private bool _contentLoaded;
        public void InitializeComponent() => XamlPage.Load( this, ref _contentLoaded, "yesnodialog.xaml" );
        void IComponentConnector.Connect( int id, object target ) {
            switch( id ) {
                case 1: HeaderText = (TextBlock)target; break;
                case 2: BodyText = (TextBlock)target; break;
                case 3: yesBtn = (Button)target; yesBtn.Click += YesButton_Click; break;
                case 4: noBtn = (Button)target; noBtn.Click += NoButton_Click; break;
            }
        }
    }

    public partial class ProgressDialog : IComponentConnector {
        internal TextBlock HeaderTextBlock, BodyTextBlock;
        internal ProgressBar ProgBar;
        private bool _contentLoaded;
        public void InitializeComponent() => XamlPage.Load( this, ref _contentLoaded, "progressdialog.xaml" );
        void IComponentConnector.Connect( int id, object target ) {
            switch( id ) {
                case 1: ( (Window)target ).Closed += Window_Closed; break;
                case 2: HeaderTextBlock = (TextBlock)target; break;
                case 3: BodyTextBlock = (TextBlock)target; break;
                case 4: ProgBar = (ProgressBar)target; break;
            }
        }
    }

    public partial class AboutDialog : IComponentConnector {
        internal DockPanel footerPanel, headerPanel, logoPanel, aboutVertDivider, infoPanel;
        internal Button aboutOkBtn;
        internal TextBlock AboutHeaderText, AboutVersion_Text;
        internal StackPanel infoWrapper;
        private bool _contentLoaded;
        public void InitializeComponent() => XamlPage.Load( this, ref _contentLoaded, "aboutdialog.xaml" );
        void IComponentConnector.Connect( int id, object target ) {
            switch( id ) {
                case 1: footerPanel = (DockPanel)target; break;
                case 2: aboutOkBtn = (Button)target; aboutOkBtn.Click += aboutOkBtn_Click; break;
                case 3: headerPanel = (DockPanel)target; break;
                case 4: AboutHeaderText = (TextBlock)target; break;
                case 5: logoPanel = (DockPanel)target; break;
                case 6: AboutVersion_Text = (TextBlock)target; break;
                case 7: aboutVertDivider = (DockPanel)target; break;
                case 8: infoPanel = (DockPanel)target; break;
                case 9: infoWrapper = (StackPanel)target; break;
                default: ( (Hyperlink)target ).RequestNavigate += Hyperlink_RequestNavigate; break;
            }
        }
    }

    public partial class EULAInfoDialog : IComponentConnector {
        internal TextBlock AboutHeaderText, BodyText;
        internal Button aboutOkBtn;
        private bool _contentLoaded;
        public void InitializeComponent() => XamlPage.Load( this, ref _contentLoaded, "eulainfodialog.xaml" );
        void IComponentConnector.Connect( int id, object target ) {
            switch( id ) {
                case 1: AboutHeaderText = (TextBlock)target; break;
                case 2: aboutOkBtn = (Button)target; aboutOkBtn.Click += EULA_OkBtn_Click; break;
                case 3: BodyText = (TextBlock)target; break;
                case 4: ( (Hyperlink)target ).RequestNavigate += Hyperlink_RequestNavigate; break;
            }
        }
    }

    public partial class PrivacyInfoDialog : IComponentConnector {
        internal TextBlock AboutHeaderText, BodyText;
        internal Button aboutOkBtn;
        private bool _contentLoaded;
        public void InitializeComponent() => XamlPage.Load( this, ref _contentLoaded, "privacyinfodialog.xaml" );
        void IComponentConnector.Connect( int id, object target ) {
            switch( id ) {
                case 1: AboutHeaderText = (TextBlock)target; break;
                case 2: aboutOkBtn = (Button)target; aboutOkBtn.Click += privacyOkBtn_Click; break;
                case 3: BodyText = (TextBlock)target; break;
                case 4: ( (Hyperlink)target ).RequestNavigate += Hyperlink_RequestNavigate; break;
            }
        }
    }

    internal static class XamlPage {
        internal static void Load( object component, ref bool loaded, string page ) {
            if( loaded ) return;
            loaded = true;
            Application.LoadComponent( component, new System.Uri( "/WelneLor;component/" + page, System.UriKind.Relative ) );
        }
    }
}
