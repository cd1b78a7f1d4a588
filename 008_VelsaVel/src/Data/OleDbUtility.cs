/*
 * Lists the OLE DB sources reported by the root enumerator as immutable OleDbSource records.
 * GetOleDbSources reads each enumerator row, maps its six columns by position and collects the
 * results. The reader is disposed when the method returns.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;

namespace VelsaVel.Data;

public class OleDbSource
{
    public OleDbSource(
        string name,
        string parseName,
        string description,
        OleDbSourceType type,
        bool isParent,
        Guid clsId
    )
    {
        // The three string arguments reject null. The type, parent flag and class id are stored
        // exactly as given.
        Name = name ?? throw new ArgumentNullException(nameof(name));
        ParseName = parseName ?? throw new ArgumentNullException(nameof(parseName));
        Description = description ?? throw new ArgumentNullException(nameof(description));
        Type = type;
        IsParent = isParent;
        ClsId = clsId;
    }

    public string Name { get; }

    public string ParseName { get; }

    public string Description { get; }

    public OleDbSourceType Type { get; }

    public bool IsParent { get; }

    public Guid ClsId { get; }
}

public static class OleDbUtility
{
    public static IReadOnlyList<OleDbSource> GetOleDbSources()
    {
        using OleDbDataReader reader = OleDbEnumerator.GetRootEnumerator();
        List<OleDbSource> list = [];

        while (reader.Read())
        {
            // Columns are read by ordinal 0 to 5 in this fixed order.
            string name = reader.GetString(0);
            string parseName = reader.GetString(1);
            string descr = reader.GetString(2);
            object typeVal = reader.GetValue(3);
            bool isParent = reader.GetBoolean(4);
            string clsidStr = reader.GetString(5);

            // A class-id string that Guid.TryParse rejects becomes Guid.Empty instead of throwing.
            OleDbSource s = new(
                name,
                parseName,
                descr,
                type: (OleDbSourceType)typeVal,
                isParent,
                clsId: Guid.TryParse(clsidStr, out Guid g) ? g : Guid.Empty
            );

            list.Add(s);
        }

        return list;
    }
}
