namespace Vallerio.DataSlave.MapEditor.Properties
{
	/// <summary>
	/// Application settings of the editor, read from the program's .config file.
	/// </summary>
	internal sealed class Settings : System.Configuration.ApplicationSettingsBase
	{
		private static Settings defaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		/// <summary>Address of the update service.</summary>
		[System.Configuration.ApplicationScopedSetting]
		[System.Configuration.SpecialSetting(System.Configuration.SpecialSetting.WebServiceUrl)]
		[System.Configuration.DefaultSettingValue("http://127.0.0.1:8731/UpdateService.asmx")]
		public string DataSlave_MapEditor_UpdateService_UpdateService
		{
			get { return (string)this["DataSlave_MapEditor_UpdateService_UpdateService"]; }
		}
	}
}
