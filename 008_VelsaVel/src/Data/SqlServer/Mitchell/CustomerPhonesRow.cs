/*
 * Carries one customer phone row from the second result set of the repair-order query and converts
 * it to a model phone number. ToPhoneNumberOrNull passes Description as the kind and Ext as the
 * extension to PhoneNumber.FromNullableString, along with a number built by PhoneNumber.Concat
 * from a null first part and PhoneNum.
 */
using System;
using System.Linq;

namespace VelsaVel.Data.SqlServer.Mitchell
{
    public class CustomerPhonesRow
    {
        public CustomerPhonesRow(Int32 custId, Int32 phoneId, String phoneNum, String ext, Boolean? display, String description) {
            this.CustId = custId;
            this.PhoneId = phoneId;
            this.PhoneNum = phoneNum;
            this.Ext = ext;
            this.Display = display;
            this.Description = description;
        }

        public Int32 CustId { get; }
        public Int32 PhoneId { get; }
        public String PhoneNum { get; }
        public String Ext { get; }
        public Boolean? Display { get; }
        public String Description { get; }

        public Model.PhoneNumber ToPhoneNumberOrNull() {
            return Model.PhoneNumber.FromNullableString(
                kind        : this.Description,
                number      : Model.PhoneNumber.Concat( (String)null, this.PhoneNum ),
                extension   : this.Ext
            );
        }
    }
}
