using System;
using System.Security.Cryptography.X509Certificates;

namespace ArcGIS.Desktop.AddIns
{
  /// <summary>
  /// One digital signature of an Add-In package: the signer's certificate and the signing time.
  /// </summary>
  internal class DigitalSignature
  {
    private X509Certificate2 _certificate = null;

    #region Constructors

    public DigitalSignature(X509Certificate2 certificate, DateTime date)
    {
      _certificate = certificate;
      Date = date;
    }
    #endregion

    #region Public Members

    public DateTime Date { get; private set; }

    /// <summary>
    /// Shows the signer's certificate in the system's certificate dialog.
    /// </summary>
    public void ShowCertificate()
    {
      X509Certificate2UI.DisplayCertificate(_certificate);
    }

    /// <summary>
    /// The signer's simple name, which the Signed-by list shows for each signature.
    /// </summary>
    public override string ToString()
    {
      return _certificate.GetNameInfo(X509NameType.SimpleName, false);
    }
    #endregion
  }
}
