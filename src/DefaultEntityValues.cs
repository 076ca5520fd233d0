namespace JaldeMex.ConfigBrowseProvider
{
	/// <summary>
	/// definition of the default values for database entities
	/// </summary>
	public static class DefaultEntityValues
	{
		/// <summary>
		/// definitions for the default Alarm server values
		/// </summary>
		public static class AlarmServer
		{
			/// <summary>
			/// mode the server is declared, default is Primary
			/// </summary>
			public const string ServerMode = "Primary";

			/// <summary>
			/// port for the server, default is 2080
			/// </summary>
			public const string ServerPort = "2080";

			/// <summary>
			/// legacy port for the server, default is 2076
			/// </summary>
			public const string LegacyPort = "2076";

			/// <summary>
			/// port for a remote database, default is 5482
			/// </summary>
			public const string DbPort = "5482";

			/// <summary>
			/// extended memory of the server, default is False
			/// </summary>
			public const string ExtendedMemory = "FALSE";
		}

		/// <summary>
		/// definitions for the default Ews server values
		/// </summary>
		public static class EwsServer
		{
			/// <summary>
			/// port for the server, default is 2086
			/// </summary>
			public const string ServerPort = "2086";
		}

		/// <summary>
		/// definitions for the default IODevice values
		/// </summary>
		public static class IODevice
		{
			/// <summary>
			/// mode for the device, default is Primary
			/// </summary>
			public const string Mode = "Primary";

			/// <summary>
			/// simulation of the device, default is False
			/// </summary>
			public const string Memory = "FALSE";
		}

		/// <summary>
		/// Definitions for the default IO server values.
		/// </summary>
		public static class IOServer
		{
			/// <summary>
			/// port for the server, default is 2082
			/// </summary>
			public const string ServerPort = "2082";

			/// <summary>
			/// legacy port for the server, default is 2078
			/// </summary>
			public const string LegacyPort = "2078";
		}

		/// <summary>
		/// definitions for the default Opc Server values
		/// </summary>
		public static class OpcServer
		{
			/// <summary>
			/// writes operator control messages to the OPC alarm log file, default is False
			/// </summary>
			public const string CtrlMode = "FALSE";

			/// <summary>
			/// writes CSV-formatted field data to the OPC alarm log file instead of literal INI file values
			/// </summary>
			public const string Field = "FALSE";

			/// <summary>
			/// determines the hierarchy type for OPC event subscriptions
			/// </summary>
			public const string Hierarchy = "Flat";

			/// <summary>
			/// writes manual variable control messages to the OPC alarm log file, default is False
			/// </summary>
			public const string Override = "FALSE";

			/// <summary>
			/// determines whether enable and disable is logged with status messages in the OPC alarm log file
			/// </summary>
			public const string OverrideMode = "FALSE";

			/// <summary>
			/// writes device status messages to the OPC alarm log file, default is False
			/// </summary>
			public const string Status = "FALSE";

			/// <summary>
			/// determines whether invalid is logged with status messages in the OPC alarm log file
			/// </summary>
			public const string Valid = "FALSE";
		}

		/// <summary>
		/// definitions for the default Report server values
		/// </summary>
		public static class ReportServer
		{
			/// <summary>
			/// mode the server is declared, default is Primary
			/// </summary>
			public const string ServerMode = "Primary";

			/// <summary>
			/// port for the server, default is 2084
			/// </summary>
			public const string ServerPort = "2084";

			/// <summary>
			/// legacy port for the server, default is 2075
			/// </summary>
			public const string LegacyPort = "2075";
		}

		/// <summary>
		/// definitions for the default Trend server values
		/// </summary>
		public static class TrendServer
		{
			/// <summary>
			/// mode the server is declared, default is Primary
			/// </summary>
			public const string ServerMode = "Primary";

			/// <summary>
			/// port for the server, default is 2085
			/// </summary>
			public const string ServerPort = "2085";

			/// <summary>
			/// legacy port for the server, default is 2077
			/// </summary>
			public const string LegacyPort = "2077";
		}
	}
}
