/*
 * Holds the six phone labels read from the PhoneFields table. ROWriterAccessDataSource passes one
 * instance, either read or the all-"Phone" fallback, to every repair order row it converts.
 */
using VelsaVel.Data.Common.ROWriter;

namespace VelsaVel.Data.Access.ROWriter
{

public class PhonesRow : IPhonesRow
{

public PhonesRow( string phone1,  string phone2,  string phone3,  string phone4,  string phone5,  string phone6 )
{
	Phone1 = phone1;
	Phone2 = phone2;
	Phone3 = phone3;
	Phone4 = phone4;
	Phone5 = phone5;
	Phone6 = phone6;
}

public string Phone1 { get; }
public string Phone2 { get; }
public string Phone3 { get; }
public string Phone4 { get; }
public string Phone5 { get; }
public string Phone6 { get; }
}

}
