/*
 * Wraps one repair order for display. It exposes the order's identifiers and dates, computes the
 * latest of its dates, matches search terms, and builds the links its actions open. Links come
 * from configured URL and email templates whose placeholders are filled with values from the
 * model, and for a few names from this view model; URL values are percent-escaped. Exists starts
 * from the created log and is updated by MarkExistsAsync once the inspection page has been opened.
 */
namespace VelsaVel.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using JetBrains.Annotations;
    using VelsaVel.Config;
    using VelsaVel.Model;
    using VelsaVel.Services.ErrorLogging;
    using VelsaVel.Services.RepairOrderTracking;
    using Sfcd.Utility;
    using StringPairs = System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>>;

    public class RepairOrderViewModel : BaseCustomerViewModel<RepairOrder>
    {
        private readonly EffectiveConfig effectiveConfig;

        public RepairOrderViewModel(
            [NotNull] RepairOrder model,
            [NotNull] ICreatedLogService createdLogService,
            [NotNull] IErrorLoggerService errorLogger,
            [NotNull] IErrorDisplayService errorDisplay,
            [NotNull] EffectiveConfig effectiveConfig)
            : base(model, createdLogService, errorLogger, errorDisplay, effectiveConfig)
        {
            // These checks run after the base constructor, so they guard this class's own use of
            // model and effectiveConfig.
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (effectiveConfig == null)
            {
                throw new ArgumentNullException(nameof(effectiveConfig));
            }

            this.effectiveConfig = effectiveConfig;
            // Exists reflects whether the created log already records this order's log key.
            this.Exists = createdLogService.IsCreated(model.PrimaryKeyForLog);
            this.MaxDate = this.GetMaxDateOrNull();
        }

        /// <summary>
        /// Only when the base search finds nothing does it fall back to a case-insensitive,
        /// current-culture substring search of the repair order text and the customer email.
        /// </summary>
        public override bool ContainsText(string term)
        {
            var b = base.ContainsText(term);
            if (!b)
            {
                b = this.RepairOrder.Text.IndexOf(term, StringComparison.CurrentCultureIgnoreCase) > -1 ||
                    this.CustomerEmail.IndexOf(term, StringComparison.CurrentCultureIgnoreCase) > -1;
            }

            return b;
        }

        /// <summary>
        /// Opens the create-inspection URL and then records the order as created. No phone number
        /// is passed, so a PhoneNumber placeholder resolves to null.
        /// </summary>
        public override async void ActionCommandHandler()
        {
            // Open DALREVO "Create new inspection" page:

            var uriString = this.effectiveConfig.DalrevoUrlCreateInspectionTemplate
                .FormatPlaceholders('{', '}', true, name => this.GetDalrevoUrlStringFormatValueEscaped(name, null));
            VelsaVelApplication.OpenUri(uriString);

            await this.MarkExistsAsync().ContinueOnCapturedContext();
        }

        protected override string CreateCustomerEmailUri()
        {
            // Construct the mailto link from the RO:

            var subject = FormatPlaceholderNodesWrapper(Resources.Email_RO_Subject, this.effectiveConfig.EmailROSubjectTemplate, this.GetPropertyValue);
            var body = FormatPlaceholderNodesWrapper(Resources.Email_RO_Body, this.effectiveConfig.EmailROBodyTemplate, this.GetPropertyValue);
            // Subject and body are escaped separately so characters such as "&" or "?" inside them
            // can't break the query string. The email address is inserted unescaped.
            var mailto = "mailto:{0}?subject={1}&body={2}".FmtInv(this.CustomerEmail, Uri.EscapeDataString(subject), Uri.EscapeDataString(body));
            return mailto;
        }

        /// <summary>
        /// Fills the template the same way as ActionCommandHandler, except that PhoneNumber
        /// resolves to the digits of the given number.
        /// </summary>
        protected override string CreateCustomerPhoneUri(PhoneNumber number)
        {
            // Construct the DALREVO "create text" URL from RO and number:
            var uriString = this.effectiveConfig.DalrevoUrlTextingTemplate
                .FormatPlaceholders('{', '}', true, name => this.GetDalrevoUrlStringFormatValueEscaped(name, number));
            return uriString;
        }

        /// <summary>
        /// Resolves one placeholder name. PhoneNumber returns the digits unescaped. For a
        /// business-only customer (no first or last name but a business name), both name
        /// placeholders become "(Business customer)". Any other name is looked up on the model and
        /// escaped, and null stays null.
        /// </summary>
        private string GetDalrevoUrlStringFormatValueEscaped(string name, PhoneNumber number)
        {
            if (name == "PhoneNumber")
            {
                return number?.NumberDigits;
            }
            
            if (string.IsNullOrWhiteSpace(this.Model.CustomerFirstName) && string.IsNullOrWhiteSpace(this.Model.CustomerLastName) &&
                !string.IsNullOrWhiteSpace(this.Model.CustomerBusiness))
            {
                switch (name)
                {
                    case "CustomerFirstName":
                        return "(Business customer)";
                    case "CustomerLastName":
                        return "(Business customer)";
                }
            }

            var value = this.Model.GetPropertyValue(name);
            return value == null ? null : Uri.EscapeDataString(value);
        }

        /// <summary>
        /// Used for the email templates. Values are returned unescaped because the whole subject
        /// and body are escaped afterwards. VehicleDescription and CustomerName come from this view
        /// model before falling back to the model.
        /// </summary>
        private string GetPropertyValue(string name)
        {
            if (name == null)
            {
                return null;
            }

            switch (name)
            {
                case nameof(this.VehicleDescription):
                    return this.VehicleDescription;
                case nameof(this.CustomerName):
                    return this.CustomerName;
            }

            return this.Model.GetPropertyValue(name);
        }

        // Dates ---------------------------

        public DateTime MaxDate { get; }

        /// <summary>
        /// Latest of the dates that are set, or DateTime.MinValue when none is. For example, with
        /// only DateCreated and DateDue set, MaxDate is the later of those two.
        /// </summary>
        private DateTime GetMaxDateOrNull() => this.GetDates().DefaultIfEmpty(DateTime.MinValue).Max();

        /// <summary>
        /// Yields only dates that have a value, so unset dates never affect the maximum.
        /// </summary>
        private IEnumerable<DateTime> GetDates()
        {
            if (this.Model.DateCreated.HasValue)
            {
                yield return this.Model.DateCreated.Value;
            }

            if (this.Model.DateDue.HasValue)
            {
                yield return this.Model.DateDue.Value;
            }

            if (this.Model.DateAppointment.HasValue)
            {
                yield return this.Model.DateAppointment.Value;
            }

            if (this.Model.DateArrived.HasValue)
            {
                yield return this.Model.DateArrived.Value;
            }

            if (this.Model.DateFinished.HasValue)
            {
                yield return this.Model.DateFinished.Value;
            }

            if (this.Model.DatePaid.HasValue)
            {
                yield return this.Model.DatePaid.Value;
            }

            if (this.Model.DatePromised.HasValue)
            {
                yield return this.Model.DatePromised.Value;
            }
        }

        public string Status => this.Model.Status;

        public DalrevoIdentifier PrimaryKey => this.Model.PrimaryKey;

        public DalrevoIdentifier RepairOrder => this.Model.RepairOrderNumber;

        public DalrevoIdentifier InvoiceNumber => this.Model.InvoiceNumber;

        public DalrevoIdentifier EstimateNumber => this.Model.EstimateNumber;

        public DateTime? DateCreated => this.Model.DateCreated;

        public DateTime? DateDue => this.Model.DateDue;

        public DateTime? DateAppointment => this.Model.DateAppointment;

        public DateTime? DateArrived => this.Model.DateArrived;

        public DateTime? DateFinished => this.Model.DateFinished;

        public DateTime? DatePaid => this.Model.DatePaid;

        public DateTime? DatePromised => this.Model.DatePromised;

        /// <summary>
        /// The model's property names plus the two computed names, sorted with the default string
        /// comparer, joined with ", " and computed once for the type.
        /// </summary>
        public static string AllPropertyNames { get; } =
            VelsaVel.Model.RepairOrder.AllPropertyNames
                .Concat(new[] { nameof(CustomerName), nameof(VehicleDescription) })
                .OrderBy(s => s)
                .StringJoin(", ");
    }
}
