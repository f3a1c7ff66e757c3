/*
 * A WPF dialog that shows an add-in's or configuration's details, its digital signatures and an
 * optional EULA, and closes with a true result when the button wired to Button_Click_1 is clicked.
 * The window's DataContext is a view model built from the RegistrationHandler, so every binding
 * reads the handler's data through it. The view model in this file reads the signatures once, in
 * its constructor, and preselects the first one. ShowCertCmd is enabled only while a signature is
 * selected, and it asks that signature to show its certificate. The EULA text is loaded as RTF
 * once the window's Loaded event fires.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace ArcGIS.Desktop.AddIns.Internal
{
    /// <summary>
    /// Interaction logic for MainDlg.xaml
    /// </summary>
    internal partial class MainDlg : Window
    {
        /// <summary>
        /// Holds the EULA RTF text from construction until Loaded consumes it; OnClosed clears it.
        /// </summary>
        private string _eulaText;

        public MainDlg(RegistrationHandler regHandler, string eulaText)
        {
            // Mirrors the whole window for right-to-left UI cultures, such as those whose TextInfo
            // reports IsRightToLeft.
            if (CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
                this.FlowDirection = FlowDirection.RightToLeft;
            InitializeComponent();

            // The view model comes from the ArcGIS.Desktop.Internal.AddIns namespace, not the
            // same-named class declared below in ArcGIS.Desktop.AddIns.Internal, so the XAML
            // bindings resolve against that type.
            var viewModel = new ArcGIS.Desktop.Internal.AddIns.MainDlgViewModel(regHandler);
            this.DataContext = viewModel;
            // Filling the EULA box waits until the window has loaded.
            this.Loaded += MainDlg_Loaded;
            _eulaText = eulaText;
        }

        void MainDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // A null or empty EULA leaves EULAGroup at the visibility the XAML gives it.
            if (!string.IsNullOrEmpty(_eulaText))
            {
                EULAGroup.Visibility = Visibility.Visible;
                EULATextBox.IsReadOnly = true;

                // text normally comes from a resource file in Unicode format so need to convert to stream as rtf format
                var ms = new MemoryStream(Encoding.Default.GetBytes(_eulaText));
                // Loading with DataFormats.Rtf parses the markup instead of showing it as literal
                // text, and it replaces the current selection, which in the fresh box is the whole
                // document.
                this.EULATextBox.Selection.Load(ms, DataFormats.Rtf);
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // On a modal window, setting DialogResult closes it and makes ShowDialog return true;
            // closing it any other way gives no true result.
            this.DialogResult = true;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            _eulaText = null;
        }
    }

    internal class MainDlgViewModel
    {
        private ShowCertCmd _showCertCmd;
        private RegistrationHandler _handler;
        /// <summary>
        /// Stays null if ReadSignatures returns null, which is why HasSignatures and SignedDate
        /// check for null.
        /// </summary>
        internal ReadOnlyCollection<DigitalSignature> _sigs;

        public MainDlgViewModel(RegistrationHandler regHandler)
        {
            _handler = regHandler;
            _sigs = _handler.ReadSignatures();
            // Preselecting the first signature enables ShowCert right away; a null or empty list,
            // or a null first entry, leaves SelectedItem null and the command disabled.
            if (_sigs != null && _sigs.Count > 0 && _sigs[0] != null)
                this.SelectedItem = _sigs[0];
            _showCertCmd = new ShowCertCmd(this);
        }

        public DigitalSignature SelectedItem { get; set; }
        /// <summary>
        /// This is the inverse of IsSourceTrusted; both read the handler's Authenticated flag.
        /// </summary>
        public bool AuthenticationFailed { get { return (!_handler.Authenticated); } }
        /// <summary>
        /// False when the list is null or has no entries, so DoesntHaveSignatures is true in both
        /// cases.
        /// </summary>
        public bool HasSignatures { get
            {
                if (_sigs == null)
                    return false;
                else if (_sigs.Count <= 0)
                    return false;
                return true;
            }
        }

        public bool DoesntHaveSignatures { get { return !HasSignatures; } }

        public bool IsSignatureValid { get { return _handler.ValidSignature; } }

        public bool IsConfiguration { get { return _handler.IsConfiguration; } }
        public bool IsSourceTrusted { get { return _handler.Authenticated; } }

        public ICommand ShowCert { get { return _showCertCmd; } }

        /// <summary>
        /// Picks the Configuration or the AddIn resource word and formats it into Msg_AppName;
        /// NotSignedLabel, ValidationLabel, InstallLabel, CautionLabel and ConfirmLabel repeat this
        /// pattern with their own format strings.
        /// </summary>
        public string Title { get { string st = "";
                if (_handler.IsConfiguration)
                    st = Properties.Resources.Configuration;
                else
                    st = Properties.Resources.AddIn;
                return string.Format(Properties.Resources.Msg_AppName, st); }
        }

        public string Name { get { return _handler.Name; } }
        public string NotSignedLabel { get { string st = "";
                if (_handler.IsConfiguration)
                    st = Properties.Resources.Configuration;
                else
                    st = Properties.Resources.AddIn;
                return string.Format(Properties.Resources.NotSigned, st); } }

        public string NameLabel { get { return Properties.Resources.Name; } }
        public string Author { get { return _handler.Author; } }
        public string AuthorLabel { get { return Properties.Resources.Author; } }
        public string Version { get { return _handler.Version; } }
        public string VersionLabel { get { return Properties.Resources.Version; } }
        public string Description { get { return _handler.Description; } }
        public string DescriptionLabel { get { return Properties.Resources.Description; } }
        public ReadOnlyCollection<DigitalSignature> SignedBy { get { return _sigs; } }
        public string SignedByLabel { get { return Properties.Resources.SignedBy; } }
        /// <summary>
        /// Builds a new list on every read, so later changes to the signatures are not observed;
        /// entry i is the date of SignedBy[i].
        /// </summary>
        public ReadOnlyCollection<string> SignedDate
        {
            get
            {
                if (_handler == null || _sigs == null)
                    return null;

                ObservableCollection<string> dates = new ObservableCollection<string>();
                foreach (var sig in _sigs)
                {
                    // "d" is the short date pattern of the current UI culture, so the same date
                    // prints differently across locales.
                    dates.Add(sig.Date.ToString("d", Thread.CurrentThread.CurrentUICulture));
                }
                return new ReadOnlyObservableCollection<string>(dates);
            }
        }

        public string SignedDateLabel { get { return Properties.Resources.SignedDate; } }
        public string VerifiedLabel { get { return Properties.Resources.Verified; } }
        public string TrustedLabel { get { return Properties.Resources.Trusted; } }
        public string DateLabel { get { return Properties.Resources.Date; } }
        public string ShowCertLabel { get { return Properties.Resources.ShowCertificate; } }
        public string ShowCertTooltip { get { return Properties.Resources.CertTooltip; } }
        /// <summary>
        /// Shows the IsTrusted text when the handler is authenticated and falls back to the
        /// Verified text otherwise.
        /// </summary>
        public string IsTrustedLabel { get {
                if (IsSourceTrusted)
                    return Properties.Resources.IsTrusted;
                else
                    return Properties.Resources.Verified;
            }
        }
        public string ValidationLabel { get { string st = "";
                if (_handler.IsConfiguration)
                    st = Properties.Resources.Configuration;
                else
                    st = Properties.Resources.AddIn;
                return string.Format(Properties.Resources.NotAuthenticated, st); } }

        public string IsValidLabel { get { return Properties.Resources.IsValid; } }
        public string CancelLabel { get { return Properties.Resources.Cancel; } }
        public string InstallLabel { get { string st = "";
                if (_handler.IsConfiguration)
                    st = Properties.Resources.Configuration;
                else
                    st = Properties.Resources.AddIn;
                return string.Format(Properties.Resources.Install, st); } }

        public string CautionLabel { get { string st = "";
                if (_handler.IsConfiguration)
                    st = Properties.Resources.Configuration;
                else
                    st = Properties.Resources.AddIn;
                return string.Format(Properties.Resources.Hazard, st); } }

        public string ConfirmLabel { get { string st = "";
                if (_handler.IsConfiguration)
                    st = Properties.Resources.Configuration;
                else
                    st = Properties.Resources.AddIn;
                return string.Format(Properties.Resources.Confirm, st); } }

        public string DigSigsLabel { get { return Properties.Resources.DigSigs; } }
        public string EULALabel { get { return Properties.Resources.EULA; } }
        public string AgreeLabel { get { return Properties.Resources.Agree; } }
    }

    /// <summary>
    /// Command bound to ShowCert; it works only through the view model's SelectedItem.
    /// </summary>
    internal class ShowCertCmd : ICommand
    {
        private MainDlgViewModel _vm;
        public ShowCertCmd(MainDlgViewModel vm)
        {
            _vm = vm;
        }
        /// <summary>
        /// The command is disabled when nothing is selected. CanExecuteChanged follows
        /// CommandManager.RequerySuggested, so WPF re-queries it when the selection changes.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (_vm == null)
                return false;
            if (_vm.SelectedItem == null)
                return false;
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            // Forwarding to RequerySuggested lets WPF re-run CanExecute after input events without
            // the command raising anything itself.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            // Acts on whichever signature SelectedItem holds at the moment of the call; the
            // command parameter is ignored.
            _vm.SelectedItem.ShowCertificate();
        }
    }
}
