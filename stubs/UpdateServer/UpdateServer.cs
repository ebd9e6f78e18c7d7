// Stands in for the vendor's update web service (SOAP 1.1, namespace http://vallerio.co.uk/)
// that the MapEditor's UpdateServices.UpdateService client calls: UpdateAvailable and GetUpdateURL.
using System;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace Stubs.UpdateServer
{
	/// <summary>
	/// Answers the two update calls on http://127.0.0.1:port/ from the latest version and the
	/// download address it was started with.
	/// </summary>
	public class UpdateServer
	{
		private const string Ns = "http://vallerio.co.uk/";

		private HttpListener	_listener;
		private string			_latestVersion;
		private string			_downloadUrl;

		public void Start(int port, string latestVersion, string downloadUrl)
		{
			_latestVersion	=	latestVersion;
			_downloadUrl	=	downloadUrl;
			_listener		=	new HttpListener();
			_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			_listener.Start();
			Thread thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			if (_listener != null)
				_listener.Close();
			_listener = null;
		}

		private void Serve()
		{
			HttpListener listener = _listener;
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				Answer(context);
			}
		}

		private void Answer(HttpListenerContext context)
		{
			string	result;
			string	call	=	"";
			int		status	=	200;
			try
			{
				XmlDocument request = new XmlDocument();
				request.Load(context.Request.InputStream);
				XmlNamespaceManager names = new XmlNamespaceManager(request.NameTable);
				names.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
				names.AddNamespace("v", Ns);
				XmlElement body = (XmlElement)request.SelectSingleNode("/soap:Envelope/soap:Body/v:*", names);
				call = body == null ? "" : body.LocalName;
				if (call == "UpdateAvailable")
				{
					XmlNode current = body.SelectSingleNode("v:currentVersion", names);
					bool newer = new Version(_latestVersion) > new Version(current == null ? "" : current.InnerText.Trim());
					result = newer ? "true" : "false";
				}
				else if (call == "GetUpdateURL")
					result = _downloadUrl;
				else
					throw new InvalidOperationException("Unknown call '" + call + "'.");
				result = "<" + call + "Response xmlns=\"" + Ns + "\"><" + call + "Result>" + SecurityElement.Escape(result) + "</" + call + "Result></" + call + "Response>";
			}
			catch (Exception ex)
			{
				status = 500;
				result = "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>" + SecurityElement.Escape(ex.Message) + "</faultstring></soap:Fault>";
			}

			byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + result + "</soap:Body></soap:Envelope>");
			context.Response.StatusCode		=	status;
			context.Response.ContentType	=	"text/xml; charset=utf-8";
			context.Response.ContentLength64 =	bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}
}
