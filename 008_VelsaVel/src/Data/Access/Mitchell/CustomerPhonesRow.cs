/*
 * Holds one customer phone row and converts it into a PhoneNumber. The name joins Description and
 * Ext with " - ", PhoneNo becomes the number, and the other two values are null.
 */
using VelsaVel.Model;
using Meldanor.Utility;

namespace VelsaVel.Data.Access.Mitchell
{

public class CustomerPhonesRow
{

public PhoneNumber ToPhoneNumber()
{
	var name = StringJoiner.JoinPresent( " - ", Description, Ext );

	var converted =
	new PhoneNumber
	(
	name,
	null,
	PhoneNo,
	null
	);

	return converted;
}

public CustomerPhonesRow(
int?		 		custId,
string		 		description,
string		 		phoneNo,
string		 		ext
)
{
	CustId = custId;
	Description = description;
	PhoneNo = phoneNo;
	Ext = ext;
}

public int?		CustId { get; }
public string	Description { get; }
public string	PhoneNo { get; }
public string	Ext { get; }

}

}
