/*
 * Plain data holders for email and phone contact entries, each flagged with whether it is the
 * primary entry.
 */
using Newtonsoft.Json;
using System.CodeDom.Compiler;
namespace VelsaVel.MimeRixEnterpriseClient.TracsApi
{
    public class TracsEmailInfo
    {
        public string EmailAddress { get; set; }

        public bool IsPrimary { get; set; }
    }

    public class TracsPhoneInfo
    {
        public bool IsPrimary { get; set; }

        public string Number { get; set; }

        public string PhoneType { get; set; }
    }
}
