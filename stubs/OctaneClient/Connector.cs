//Stand-in for the connector of the Octane .NET REST client library (not served by any package registry):
//signs in to the Octane REST API and sends the requests with the session cookie, over plain HTTP and JSON
using System.IO;
using System.Net;
using System.Web.Script.Serialization;
using MicroFocus.Adm.Octane.Api.Core.Connector.Authentication;
using MicroFocus.Adm.Octane.Api.Core.Connector.Exceptions;

namespace MicroFocus.Adm.Octane.Api.Core.Connector
{
	/// <summary>
	/// The connection to one Octane server
	/// </summary>
	public class RestConnector
	{
		/// <summary>
		/// Whether awaited calls resume on the caller's context (the calls here are synchronous)
		/// </summary>
		public static bool AwaitContinueOnCapturedContext { get; set; }

		private string host;
		private readonly CookieContainer cookies = new CookieContainer();

		/// <summary>
		/// Signs in; false when Octane refuses the login
		/// </summary>
		public bool Connect(string host, LwssoAuthenticationStrategy authenticationStrategy)
		{
			this.host = host.TrimEnd('/');
			try
			{
				Send("POST", "/authentication/sign_in", new JavaScriptSerializer().Serialize(authenticationStrategy.SignInBody()));
				return true;
			}
			catch (MqmRestException exception) when (exception.StatusCode == HttpStatusCode.Unauthorized)
			{
				return false;
			}
		}

		/// <summary>
		/// Sends a GET for the path and returns the JSON answer
		/// </summary>
		public object Get(string path)
		{
			return new JavaScriptSerializer().DeserializeObject(Send("GET", path, null));
		}

		private string Send(string method, string path, string body)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(this.host + path);
			request.Method = method;
			request.Accept = "application/json";
			request.CookieContainer = this.cookies;
			try
			{
				if (body != null)
				{
					request.ContentType = "application/json";
					using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
					{
						writer.Write(body);
					}
				}
				using (WebResponse response = request.GetResponse())
				using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				{
					return reader.ReadToEnd();
				}
			}
			catch (WebException exception) when (exception.Response is HttpWebResponse)
			{
				throw new MqmRestException(((HttpWebResponse)exception.Response).StatusCode, method + " " + path + ": " + exception.Message);
			}
		}
	}

	public class UserPassConnectionInfo
	{
		public UserPassConnectionInfo(string userName, string password)
		{
			UserName = userName;
			Password = password;
		}

		public string UserName { get; private set; }
		public string Password { get; private set; }
	}

	public static class NetworkSettings
	{
		/// <summary>
		/// Accepts any server certificate (e.g. self-signed)
		/// </summary>
		public static void IgnoreServerCertificateValidation()
		{
			ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
		}
	}
}

namespace MicroFocus.Adm.Octane.Api.Core.Connector.Authentication
{
	/// <summary>
	/// Signs in with a user name and password
	/// </summary>
	public class LwssoAuthenticationStrategy
	{
		private readonly UserPassConnectionInfo connectionInfo;

		public LwssoAuthenticationStrategy(UserPassConnectionInfo connectionInfo)
		{
			this.connectionInfo = connectionInfo;
		}

		internal object SignInBody()
		{
			return new { user = connectionInfo.UserName, password = connectionInfo.Password };
		}
	}
}

namespace MicroFocus.Adm.Octane.Api.Core.Connector.Exceptions
{
	/// <summary>
	/// A request that the Octane server answered with an error status
	/// </summary>
	public class MqmRestException : System.Exception
	{
		public MqmRestException(HttpStatusCode statusCode, string message) : base(message)
		{
			StatusCode = statusCode;
		}

		public HttpStatusCode StatusCode { get; private set; }
	}
}
