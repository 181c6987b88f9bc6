using System;
using System.Configuration;
using System.Reflection;
using CommunityServer.Configuration;

namespace CommunityServer.Components
{
	/// <summary>
	/// Creates provider instances from their Provider entries. A data provider class takes
	/// (databaseOwner, connectionString) in its constructor; the connection string comes from the
	/// connectionStrings (or appSettings) entry named by the attribute connectionStringName, the
	/// owner from the appSettings entry named by databaseOwnerStringName ("dbo" when unset).
	/// Other provider classes have a parameterless constructor.
	/// </summary>
	public sealed class DataProviders
	{
		private DataProviders()
		{
		}

		public static object Invoke(Valbeto.Common.Components.Provider dataProvider)
		{
			if (dataProvider == null)
				throw new CSException(CSExceptionType.NullProvider, "No provider is configured.");

			Type type = System.Type.GetType(dataProvider.Type);
			if (type == null)
				throw new CSException(CSExceptionType.UnKnownProvider, "The provider type " + dataProvider.Type + " of provider " + dataProvider.Name + " could not be loaded.");

			ConstructorInfo dataConstructor = type.GetConstructor(new Type[] { typeof(string), typeof(string) });
			if (dataConstructor != null)
				return dataConstructor.Invoke(new object[] { GetDatabaseOwner(dataProvider), GetConnectionString(dataProvider) });

			return Activator.CreateInstance(type);
		}

		public static object CreateInstance(Valbeto.Common.Components.Provider dataProvider)
		{
			return Invoke(dataProvider);
		}

		/// <summary>
		/// The common data provider configured under the name "CommonDataProvider".
		/// </summary>
		public static CommonDataProvider CommonProvider
		{
			get { return CommonDataProvider.Instance(); }
		}

		public static string GetConnectionString(Valbeto.Common.Components.Provider dataProvider)
		{
			string name = dataProvider.Attributes["connectionStringName"];
			if (Globals.IsNullorEmpty(name))
				throw new CSException(CSExceptionType.SQLConnectionError, "The provider " + dataProvider.Name + " names no connectionStringName.");

			ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[name];
			if (settings != null)
				return settings.ConnectionString;

			string value = ConfigurationManager.AppSettings[name];
			if (value == null)
				throw new CSException(CSExceptionType.SQLConnectionError, "The connection string " + name + " of provider " + dataProvider.Name + " is not set in web.config.");
			return value;
		}

		public static string GetDatabaseOwner(Valbeto.Common.Components.Provider dataProvider)
		{
			string name = dataProvider.Attributes["databaseOwnerStringName"];
			string owner = Globals.IsNullorEmpty(name) ? null : ConfigurationManager.AppSettings[name];
			return Globals.IsNullorEmpty(owner) ? "dbo" : owner;
		}
	}
}
