/*
 * Holds one per-table, per-status count row and exposes its counts as integers, treating a null
 * count as zero.
 */
using VelsaVel.Data.Common.ROWriter;
using System;

namespace VelsaVel.Data.Access.ROWriter
{

public class StatusValuesRow : IStatusValuesRow
{

public 				ROWriterTable			ROWriterTable
{
	// TableName is one of the literals 'RO', 'ERO' or 'HRO' from the status query.
	get => ROWriterTables.Parse( TableName );
}

public				int				CountAllInt
{
	get => CountAll.GetValueOrDefault();
}

public				int				CountFromDateInt
{
	get
	{
		// Example: 2.5 rounds to 3, 1.4 rounds to 1, and null gives 0.
		var d = CountFromDate.GetValueOrDefault();
		var x = Math.Round( d, MidpointRounding.AwayFromZero );
		var retv = (int)x;

		return retv;
	}
}

public StatusValuesRow(
string			 	tableName,
string			 	status,
int?			 	countAll,
double?			 	countFromDate
)
{
	TableName = tableName;
	Status = status;
	CountAll = countAll;
	CountFromDate = countFromDate;
}

public string 	TableName { get; }
public string 	Status { get; }
public int? 	CountAll { get; }
public double? 	CountFromDate { get; }

}

}
