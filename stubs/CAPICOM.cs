// Stand-in for CAPICOM, Microsoft's COM library for certificates, which cannot be had here.
// Only the members that Form1 calls; the framework's X509Certificate2 does the work.
using System.Security.Cryptography.X509Certificates;

namespace CAPICOM
{
	public enum CAPICOM_KEY_STORAGE_FLAG
	{
		CAPICOM_KEY_STORAGE_DEFAULT
	}

	public enum CAPICOM_KEY_LOCATION
	{
		CAPICOM_CURRENT_USER_KEY
	}

	public class CertificateClass
	{
		private X509Certificate2 certificate;

		/// <summary>
		/// Opens a PKCS#12 file with its password; a wrong password throws.
		/// </summary>
		public void Load(string FileName, string Password, CAPICOM_KEY_STORAGE_FLAG KeyStorageFlag, CAPICOM_KEY_LOCATION KeyLocation)
		{
			certificate = new X509Certificate2(FileName, Password);
		}

		public string SubjectName
		{
			get { return certificate.Subject; }
		}
	}
}
