using System;
using System.IO;

namespace VelsaVel.Data
{
	public static class SqlFiles
	{
		/// <summary>
		/// Creates the folder if needed, then writes every bundled query and DML file into it.
		/// No query class exists for AutogenceLankar (no data source), for MaxxTraxx (its repair-order
		/// and status SQL is written in MaxxTraxxDataSource) or for VastOffice repair orders (built by
		/// VastOfficeSqlServerQueries); none reads an override file, so none is exported.
		/// </summary>
		public static void ExportInternalSqlFilesTo(DirectoryInfo outputDir)
		{
			if (outputDir == null)
				throw new ArgumentNullException(nameof(outputDir));
			// Has no effect if the folder already exists, so exporting into an existing folder is
			// allowed.
			outputDir.Create();

			// Access WinWorksAutoShop
			Data.Access.WinWorksAutoShop.RepairOrdersQuery.ExportTo(outputDir);
			Data.Access.WinWorksAutoShop.StatusValuesQuery.ExportTo(outputDir);

			// SqlServer AllDataServiceCenter
			Data.SqlServer.AllDataServiceCenter.RepairOrdersQuery.ExportTo(outputDir);
			Data.SqlServer.AllDataServiceCenter.StatusValuesQuery.ExportTo(outputDir);

			// SqlServer Mitchell
			Data.SqlServer.Mitchell.RepairOrdersQuery.ExportTo(outputDir);
			Data.SqlServer.Mitchell.StatusValuesQuery.ExportTo(outputDir);

			// SqlServer MimeRixEnterprise
			Data.SqlServer.MimeRixEnterprise.RepairOrdersQuery.ExportTo(outputDir);
			Data.SqlServer.MimeRixEnterprise.ShopsQuery.ExportTo(outputDir);
			Data.SqlServer.MimeRixEnterprise.StatusValuesQuery.ExportTo(outputDir);

			// SqlServer ROWriter
			Data.SqlServer.ROWriter.AppSchemaVersionQuery.ExportTo(outputDir);
			Data.SqlServer.ROWriter.FieldsQuery.ExportTo(outputDir);
			Data.SqlServer.ROWriter.LaborOpsQuery.ExportTo(outputDir);
			Data.SqlServer.ROWriter.StatusValuesQuery.ExportTo(outputDir);
			Data.SqlServer.ROWriter.WorkOrdersQuery.ExportTo(outputDir);

			// SqlServer TcsTirePower
			Data.SqlServer.TcsTirePower.RepairOrdersQuery.ExportTo(outputDir);
			Data.SqlServer.TcsTirePower.StatusValuesQuery.ExportTo(outputDir);

			// SqlServer VastOffice
			Data.SqlServer.VastOffice.StatusValuesQuery.ExportTo(outputDir);

			// SqlServer ROWriter DML
			Data.SqlServer.ROWriter.InsertLaborDml.ExportTo(outputDir);
			Data.SqlServer.ROWriter.InsertSetupshopdbDml.ExportTo(outputDir);
			Data.SqlServer.ROWriter.RepairPartdescPartlinePartnoNullsToEmptyDml.ExportTo(outputDir);
			Data.SqlServer.ROWriter.UpdateDboRODml.ExportTo(outputDir);
		}
	}
}
