/*
 * Exposes to an install dialog the details of one package, reading everything from the
 * RegistrationHandler given to the constructor. Signatures are read once at construction and
 * cached in _sigs, while the other properties ask the handler on every get. Several text
 * properties choose between the Configuration and AddIn resource strings from the handler's
 * IsConfiguration flag, then insert that word into a format resource. The class raises no change
 * notifications, so a bound view sees each value as it is when read.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Input;

using ArcGIS.Desktop.AddIns;
using Properties = ArcGIS.Desktop.AddIns.Properties;

namespace ArcGIS.Desktop.Internal.AddIns
{
  /// <summary>
  /// View model for the dialog that installs an Add-In package.
  /// </summary>
  internal class MainDlgViewModel
  {
    /// <summary>
    /// Backs the ShowCert property and is given this view model when it is built.
    /// </summary>
    private ShowCertCmd _showCertCmd = null;
    private RegistrationHandler _handler = null;
    /// <summary>
    /// Cached result of ReadSignatures; may be null or empty, and SignedBy and SignedDate both read
    /// from it.
    /// </summary>
    internal ReadOnlyCollection<DigitalSignature> _sigs = null;

    #region Constructors

    /// <summary>
    /// regHandler must not be null: ReadSignatures is called on it at once, and most getters use
    /// _handler without a check.
    /// </summary>
    public MainDlgViewModel(RegistrationHandler regHandler)
    {
      _handler = regHandler;
      //Read signatures.
      _sigs = _handler.ReadSignatures();
      // The first signature is preselected only when the list exists, is non-empty and its first
      // entry is non-null; otherwise SelectedItem stays null.
      if (_sigs != null && _sigs.Count > 0 && _sigs[0] != null)
        SelectedItem = _sigs[0];

      _showCertCmd = new ShowCertCmd(this);
    }
    #endregion

    #region Public Properties

    public DigitalSignature SelectedItem { get; set; }
    /// <summary>
    /// Always the opposite of IsSourceTrusted, since both read the handler's Authenticated flag.
    /// </summary>
    public bool AuthenticationFailed
    {
      get { return !_handler.Authenticated; }
    }

    /// <summary>
    /// Returns false both when no signature list was read and when it is empty, so
    /// DoesntHaveSignatures is true in either case.
    /// </summary>
    public bool HasSignatures
    {
      get
      {
        if (_sigs == null)
          return false;
        return _sigs.Count > 0;
      }
    }
    public bool DoesntHaveSignatures
    {
      get { return !HasSignatures; }
    }

    public bool IsSignatureValid
    {
      get { return _handler.ValidSignature; }
    }

    public bool IsConfiguration
    {
      get { return _handler.IsConfiguration; }
    }

    public bool IsSourceTrusted
    {
      get
      {
        return _handler.Authenticated;
      }
    }

    public ICommand ShowCert
    {
      get { return _showCertCmd; }
    }

    public string Title
    {
      get
      {
        string type = "";
        // For a configuration package the Configuration resource fills the placeholder in
        // Msg_AppName; for anything else the AddIn resource does. NotSignedLabel, ValidationLabel,
        // InstallLabel, CautionLabel and ConfirmLabel use the same choice with their own format
        // strings.
        if (_handler.IsConfiguration)
          type = Properties.Resources.Configuration;
        else
          type = Properties.Resources.AddIn;

        return String.Format(Properties.Resources.Msg_AppName, type);
      }
    }

    public string Name
    {
      get { return _handler.Name; }
    }

    public string NotSignedLabel
    {
      get
      {
        string type = "";
        if (_handler.IsConfiguration)
          type = Properties.Resources.Configuration;
        else
          type = Properties.Resources.AddIn;

        return string.Format(Properties.Resources.NotSigned, type);
      }
    }

    public string NameLabel
    {
      get
      {
        return Properties.Resources.Name;
      }
    }

    public string Author
    {
      get { return _handler.Author; }
    }

    public System.Windows.Media.ImageSource ImageSource
    {
      get { return _handler.ImageSource; }
    }

    public string AuthorLabel
    {
      get
      {
        return Properties.Resources.Author;
      }
    }

    public string Version
    {
      get
      {
        return _handler.Version;
      }
    }

    public string VersionLabel
    {
      get
      {
        return Properties.Resources.Version;
      }
    }

    public string Description
    {
      get
      {
        return _handler.Description;
      }
    }

    public string DescriptionLabel
    {
      get
      {
        return Properties.Resources.Description;
      }
    }

    public ReadOnlyCollection<DigitalSignature> SignedBy
    {
      get
      {
        return _sigs;
      }
    }

    public string SignedByLabel
    {
      get
      {
        return Properties.Resources.SignedBy;
      }
    }

    /// <summary>
    /// Builds a new collection on every read, with one short-date string ("d" pattern of the
    /// current UI culture) per signature, in the same order as SignedBy. It returns null when there
    /// is no handler or no signature list.
    /// </summary>
    public ReadOnlyCollection<string> SignedDate
    {
      get
      {
        if (_handler == null || _sigs == null)
          return null;
        ObservableCollection<string> dates = new ObservableCollection<string>();
        foreach (var sig in _sigs)
          dates.Add(sig.Date.ToString("d", Thread.CurrentThread.CurrentUICulture));
        return new ReadOnlyObservableCollection<string>(dates);
      }
    }

    public string SignedDateLabel
    {
      get
      {
        return Properties.Resources.SignedDate;
      }
    }

    public string VerifiedLabel
    {
      get
      {
        return Properties.Resources.Verified;
      }
    }

    public string TrustedLabel
    {
      get
      {
        return Properties.Resources.Trusted;
      }
    }

    public string DateLabel
    {
      get
      {
        return Properties.Resources.Date;
      }
    }

    public string ShowCertLabel
    {
      get
      {
        return Properties.Resources.ShowCertificate;
      }
    }

    public string ShowCertTooltip
    {
      get
      {
        return Properties.Resources.CertTooltip;
      }
    }

    public string IsTrustedLabel
    {
      get
      {
        // An unauthenticated source gets the Verified text instead of the IsTrusted text.
        if (IsSourceTrusted)
          return Properties.Resources.IsTrusted;
        else
          return Properties.Resources.Verified;
      }
    }

    public string ValidationLabel
    {
      get
      {
        string type = "";
        if (_handler.IsConfiguration)
          type = Properties.Resources.Configuration;
        else
          type = Properties.Resources.AddIn;

        // Uses the NotAuthenticated format, so the wording fits the authentication-failed case
        // reported by AuthenticationFailed.
        return string.Format(Properties.Resources.NotAuthenticated, type);
      }
    }

    public string IsValidLabel
    {
      get
      {
        return Properties.Resources.IsValid;
      }
    }

    public string CancelLabel
    {
      get
      {
        return Properties.Resources.Cancel;
      }
    }

    public string InstallLabel
    {
      get
      {
        string type = "";
        if (_handler.IsConfiguration)
          type = Properties.Resources.Configuration;
        else
          type = Properties.Resources.AddIn;

        // For example, for an add-in package the AddIn resource is inserted into the Install
        // format string to give the install button text.
        return string.Format(Properties.Resources.Install, type);
      }
    }

    public string CautionLabel
    {
      get
      {
        string type = "";
        if (_handler.IsConfiguration)
          type = Properties.Resources.Configuration;
        else
          type = Properties.Resources.AddIn;

        return string.Format(Properties.Resources.Hazard, type);
      }
    }

    public string ConfirmLabel
    {
      get
      {
        string type = "";
        if (_handler.IsConfiguration)
          type = Properties.Resources.Configuration;
        else
          type = Properties.Resources.AddIn;

        return string.Format(Properties.Resources.Confirm, type);
      }
    }

    public string DigSigsLabel
    {
      get
      {
        return Properties.Resources.DigSigs;
      }
    }

    /// <summary>
    /// A fixed resource string that does not depend on the package type.
    /// </summary>
    public string EULALabel
    {
      get
      {
        return Properties.Resources.EULA;
      }

    }
    public string AgreeLabel
    {
      get
      {
        return Properties.Resources.Agree;
      }
    }


    #endregion

  }
}
