// Stand-in for the DeployLX licensing library (DeployLX.Licensing.v3). It grants nothing: with no
// licence present, validation refuses as a licence manager does and no SecureLicense is ever made.
using System;
using System.ComponentModel;

namespace DeployLX.Licensing.v3
{
	public class SecureLicenseManager : LicenseProvider
	{
		private static string NoLicense(Type type)
		{
			return "No valid license was found for " + (type == null ? "this product" : type.FullName) + ".";
		}

		/// <summary>
		/// Refuses: throws LicenseException, or returns null when exceptions are not allowed.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			if (allowExceptions) throw new LicenseException(type, instance, NoLicense(type));
			return null;
		}

		/// <summary>
		/// Always throws LicenseException: no licence exists.
		/// </summary>
		public static SecureLicense Validate(object instance, Type type, LicenseValidationRequestInfo info)
		{
			throw new LicenseException(type, instance, NoLicense(type));
		}

		/// <summary>
		/// Nothing is held, so nothing is deactivated.
		/// </summary>
		public static bool Deactivate(SecureLicense license, object instance, Type type, LicenseValidationRequestInfo info)
		{
			return false;
		}
	}

	/// <summary>
	/// The licence the code reads. It cannot be created; every value is the "nothing granted" one.
	/// </summary>
	public sealed class SecureLicense
	{
		private SecureLicense()
		{
		}

		public bool IsTrial { get { return false; } }
		public bool IsActivated { get { return false; } }
		public string SerialNumber { get { return null; } }
		public string Username { get { return null; } }
		public string Organization { get { return null; } }
		public string Type { get { return null; } }

		public TimeMonitor GetTimeMonitor()
		{
			return new TimeMonitor();
		}

		/// <summary>
		/// Offers no key entry; nothing is registered.
		/// </summary>
		public bool ShowRegistrationForm(object instance, Type type, LicenseValidationRequestInfo info)
		{
			return false;
		}
	}

	/// <summary>
	/// An expired time limit: no time remains.
	/// </summary>
	public class TimeMonitor
	{
		private TimeLimit _limit = new TimeLimit();

		public TimeSpan TimeRemaining { get { return TimeSpan.Zero; } }
		public TimeLimit TimeLimit { get { return _limit; } }
	}

	public class TimeLimit
	{
		public DateTime AbsoluteDate { get { return DateTime.MinValue; } }
	}

	public class LicenseValidationRequestInfo
	{
		public SupportInfo SupportInfo;
	}

	/// <summary>
	/// Support details for licence error reports.
	/// </summary>
	public class SupportInfo
	{
		public string Company;
		public string Email;
		public string Phone;
		public string Product;
		public string ProductVersion;
		public string Website;
		public bool ShowFinalErrorReport;
		public bool IncludeAssemblies;
		public bool IncludeDetails;
		public bool IncludeSystemInfo;
	}
}
