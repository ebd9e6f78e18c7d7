/*
 * Wraps one validated license in a lazily created static instance and exposes read-only views of
 * it. Support details start from built-in defaults, are overridden by any values in a Support.xml
 * file resolved against the current directory, and are attached to each validation, registration
 * and deactivation request.
 */
using System;
using System.ComponentModel;
using System.Xml;

using static Vallerio.DataSlave.Runtime;
using DeployLX.Licensing.v3;

namespace Vallerio.DataSlave.MapEditor
{
	[LicenseProvider(typeof(SecureLicenseManager))]
	public class LicenseInformation : System.ComponentModel.Component
	{
		private static LicenseInformation _licenseInformation;

		private SecureLicense license;

		public static LicenseInformation License
		{
			get 
			{
				// Validation runs only on the first read; every later read returns the same
				// wrapper around the same license object.
				if (_licenseInformation == null)
				{
					LicenseValidationRequestInfo m = new LicenseValidationRequestInfo();
					m.SupportInfo = GetSupportInfo();
					SecureLicense license = SecureLicenseManager.Validate(null, typeof(LicenseInformation), m);
					_licenseInformation = new LicenseInformation(license);
				}
				return _licenseInformation;
			}	
		}

		public static SupportInfo GetSupportInfo()
		{
			SupportInfo supportInfo = new SupportInfo();
			supportInfo.Company = "Example Vendor Co";
			supportInfo.Email = "support@vendor.example";
			supportInfo.Phone = "";
			supportInfo.Product = "DataSlave Map Editor";
			supportInfo.ProductVersion = Vallerio.DataSlave.Runtime.Version;
			supportInfo.Website = "http://www.vendor.example/support.htm";
			supportInfo.ShowFinalErrorReport = true;
			supportInfo.IncludeAssemblies = true;
			supportInfo.IncludeDetails = true;
			supportInfo.IncludeSystemInfo = true;

			// Any failure opening or reading Support.xml, including a missing file, falls to the
			// catch below and returns the defaults plus whatever fields were already overridden
			// before the failure.
			try
			{
				XmlTextReader s = new XmlTextReader("Support.xml");
				s.XmlResolver = null;
				while (s.Read())
				{
					// Tag names are lower-cased, so "Email" and "EMAIL" both match. End tags also
					// carry the element name; ReadInnerXml then yields an empty string, which the
					// empty checks ignore and Boolean.Parse rejects, so the value already set is
					// kept.
					switch (s.Name.ToLower())
					{
						// If it is in any way connected with supporting the product, it should go here
						case "company" :
							string company = s.ReadInnerXml();
							if (company != null && company != String.Empty)
							{
								supportInfo.Company = company;
							}
							break;
						case "product" :
							string product = s.ReadInnerXml();
							if (product != null && product != String.Empty)
							{
								supportInfo.Product = product;
							}
							break;
						case "email" :
							string email = s.ReadInnerXml();
							if (email != null && email != String.Empty)
							{
								supportInfo.Email = email;
							}
							break;
						case "phone" :
							string phone = s.ReadInnerXml();
							if (phone != null && phone != String.Empty)
							{
								supportInfo.Phone = phone;
							}
							break;
						case "url" :
						case "web" :
						case "website" :
							string url = s.ReadInnerXml();
							if (url != null && url != String.Empty)
							{
								supportInfo.Website = url;
							}
							break;
						// Both tag names set the same flag. Boolean.Parse accepts only "true" or
						// "false", ignoring case and surrounding whitespace; any other text
						// throws, and the empty catch keeps the current value.
						case "showwindow" :
						case "showerrorreport" :
							try
							{
								supportInfo.ShowFinalErrorReport = Boolean.Parse(s.ReadInnerXml());
							}
							catch {}
							break;
						case "includeassemblies" :
							try
							{
								supportInfo.IncludeAssemblies = Boolean.Parse(s.ReadInnerXml());
							}
							catch {}
							break;
						case "includedetails" :
							try
							{
								supportInfo.IncludeDetails = Boolean.Parse(s.ReadInnerXml());
							}
							catch {}
							break;
						case "includesysteminfo" :
							try
							{
								supportInfo.IncludeSystemInfo = Boolean.Parse(s.ReadInnerXml());
							}
							catch {}
							break;
					}
				}
			}
			catch (Exception)
			{
				// No suppport information available
			}
			return supportInfo;
		}

		private LicenseInformation(SecureLicense license)
		{
			this.license = license;
		}

		public bool IsTrial
		{
			get {return license.IsTrial;}
		}

		public bool IsActivated
		{
			get {return license.IsActivated;}
		}

		public string SerialNumber
		{
			get {return license.SerialNumber;}
		}

		public int TrialDaysRemaining
		{
			get 
			{
				double d = license.GetTimeMonitor().TimeRemaining.TotalDays;
				// Partial days round up: 2.3 days gives 2.3 % 1 = 0.3, so (int)2.3 + 1 = 3, while
				// exactly 2.0 gives 2.
				int days = ((d % 1) == 0) ? (int) d : (int) d + 1;
				return days;
			}
		}

		public DateTime Expires
		{
			get {return license.GetTimeMonitor().TimeLimit.AbsoluteDate;}
		}

		public string User
		{
			get {return license.Username;}
		}

		public string Organization
		{
			get {return license.Organization;}
		}

		public string Type
		{
			get {return license.Type;}
		}

		public void Register()
		{
			LicenseValidationRequestInfo m = new LicenseValidationRequestInfo();
			m.SupportInfo = GetSupportInfo();
			// The form gets the same support details that validation used.
			license.ShowRegistrationForm(null, typeof(LicenseInformation), m);
		}

		public bool DeActivate()
		{
			// With no license held, no deactivation request is made and the result is false;
			// otherwise the manager's result is returned.
			if (license != null)
			{
				LicenseValidationRequestInfo m = new LicenseValidationRequestInfo();
				m.SupportInfo = GetSupportInfo();
				return SecureLicenseManager.Deactivate(license, null, typeof(LicenseInformation), m);
			}
			return false;
		}
	}
}
