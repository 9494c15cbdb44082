using System.Net;

namespace Branonor.SpiraTest.AddOns.AlmOctaneImporter
{
	/// <summary>
	/// Lets the web service clients accept self-signed server certificates
	/// </summary>
	public static class PermissiveCertificatePolicy
	{
		/// <summary>
		/// Accepts the certificates whose subject contains the name given (an empty name accepts all)
		/// </summary>
		/// <param name="subjectName">The subject of the certificates to accept</param>
		public static void Enact(string subjectName)
		{
			ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => certificate.Subject.Contains(subjectName);
		}
	}
}
