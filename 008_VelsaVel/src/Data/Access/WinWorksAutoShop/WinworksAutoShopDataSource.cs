/*
 * Data source for a WinWorks Auto Shop Access database. It hands the connection string, the
 * required tables and the prototype config to the base class, and works out the path of the
 * separate w_orders database that the repair order queries read through their IN clause. The same
 * object serves as its own repair orders source.
 */
using System;
using System.Data.Common;
using System.Data.OleDb;
using System.IO;

using VelsaVel.Config;

using Sfcd.Utility;

namespace VelsaVel.Data.Access.WinWorksAutoShop
{
	public partial class WinworksAutoShopDataSource : SimpleAccessDataSource, IRepairOrdersDataSource
	{
		private readonly string ordersMdbPath;

		private static readonly string[] _requiredTables = new[]{
			"Automobile",
			"Customer",
		};

		public override string Name => DataResources.Data_WinworksAutoShop;
		public override string WindowTitleName => DataResources.Data_WinworksAutoShop;
		public override TargetSystem TargetSystem => TargetSystem.WinworksAutoShop;

		public override IRepairOrdersDataSource RepairOrders => this;

		public WinworksAutoShopDataSource(string connectionString)
			: base(connectionString, _requiredTables, PrototypeConfig)
		{
			ordersMdbPath = GetOrdersMdbOrOrdersAccdbPath(connectionString);
		}

		/// <summary>
		/// The w_orders file is looked for beside the Data Source file with the same extension:
		/// Data Source=D:\data\main.accdb gives D:\data\w_orders.accdb. A blank connection string
		/// or Data Source yields empty text; a missing file throws a UserReadableException, so
		/// construction fails.
		/// </summary>
		private static string GetOrdersMdbOrOrdersAccdbPath(string cs)
		{
			if (string.IsNullOrWhiteSpace(cs))
			{
				return string.Empty;
			}

			string? dataSourceValue = cs.GetSubstringBetween(
				"Data Source=",
				";",
				StringComparison.OrdinalIgnoreCase);
			if (string.IsNullOrWhiteSpace(dataSourceValue))
			{
				return string.Empty;
			}

			var file         = new FileInfo(dataSourceValue);
			string directory = file.DirectoryName!;

			string ordersMdbOrAccdb = Path.Combine(directory, "w_orders");
			ordersMdbOrAccdb += file.Extension;
			if (!File.Exists(ordersMdbOrAccdb))
			{
				//Note: We won't bother evaluating whether we're an MDB or an ACCDB.
				//		We only need to know the path to the "other" w_orders file.
				throw new UserReadableException(
					$"Could not find the 'w_orders' database file at the expected path: \"{ordersMdbOrAccdb}\"."
				);
			}

			return ordersMdbOrAccdb;
		}//end GetOrdersMdbOrOrdersAccdbPath;

		/// <summary>
		/// Settings are positional; their meaning follows DataSourceDefaultConfig's parameter
		/// order.
		/// </summary>
		internal static DataSourceDefaultConfig PrototypeConfig { get; } = new DataSourceDefaultConfig(
			TargetSystem.WinworksAutoShop,
			false,

			null,
			null,
			null,
			null,

			null,
			null,
			null,

			null,
			null,
			null,
			null,
			null,

			false,
			true,
			true,
			false,
			true,
			true,
			true,
			false,
			false,

			null,
			null,
			null,
			null,

			null,
			null,
			null,

			null,
			null,
			null,
			null,
			null,

			null,
			null
		);//end PrototypeConfig;
	}//end class WinworksAutoShopDataSource;
}//end namespace
