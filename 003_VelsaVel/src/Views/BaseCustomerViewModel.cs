/*
 * Base view model that wraps a customer model T for display, search and contact actions. Refresh
 * must run before searching, because it fills CustomerName and VehicleDescription, which
 * ContainsText reads along with email, plate and mileage. The email and phone commands open URIs
 * built by derived classes, or a plain tel: link depending on config, and then call overridable
 * hooks. MarkExistsAsync sets Exists and records the model's log key through the created-log
 * service. The mileage text, email URI and plate text are each computed once and cached on the
 * instance.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;

using CommunityToolkit.Mvvm.Input;

using VelsaVel.Config;
using VelsaVel.Model;
using VelsaVel.Services.ErrorLogging;
using VelsaVel.Services.RepairOrderTracking;

using Sfcd.Utility;

namespace VelsaVel.Views
{
	public abstract class BaseCustomerViewModel<T> : BaseViewModel,
			IBaseCustomerViewModel
			where T : ICustomerModel
	{
		protected BaseCustomerViewModel(T model,
			ICreatedLogService createdLogService,
			IErrorLoggerService errorLogger,
			IErrorDisplayService errorDisplay,
			EffectiveConfig effectiveConfig)
		{
			if(model == null)
			{
				throw new ArgumentNullException(nameof(model));
			}
			this.Model = model;
			this.createdLogService = createdLogService ?? throw new ArgumentNullException(nameof(createdLogService));
			this.errorLogger       = errorLogger       ?? throw new ArgumentNullException(nameof(errorLogger));
			this.errorDisplay      = errorDisplay      ?? throw new ArgumentNullException(nameof(errorDisplay));
			this.effectiveConfig   = effectiveConfig   ?? throw new ArgumentNullException(nameof(effectiveConfig));

			// GetDefaultView returns the collection's shared default view, so sorting or filtering
			// it here also affects any other binding to the same CustomerPhones collection.
			this.CustomerPhones = CollectionViewSource.GetDefaultView(model.CustomerPhones);

			ActionCommand = new RelayCommand(ActionCommandHandler);
			// The command can run only when CustomerEmailUri is non-null; that getter caches its
			// first result, so the answer stays fixed after the first evaluation.
			EmailCommand  = new RelayCommand(EmailCommandHandler, () => this.CustomerEmailUri is not null);
			PhoneCommand  = new RelayCommand<PhoneNumber>(PhoneCommandHandler);
			ActionText    = Resources.Inspection_Actions_Create;
		}

		private readonly ICreatedLogService  createdLogService;
		private readonly IErrorLoggerService errorLogger;
		private readonly IErrorDisplayService errorDisplay;
		private readonly EffectiveConfig     effectiveConfig;

		public abstract void ActionCommandHandler();
		protected abstract string CreateCustomerEmailUri();
		protected abstract string CreateCustomerPhoneUri(PhoneNumber number);

		public T Model { get; }

		private string actionText;
		public string ActionText
		{
			get => this.actionText;
			set => this.Set(nameof(ActionText), ref this.actionText, value);
		}

		private bool exists;
		public bool Exists
		{
			get => this.exists;
			set => this.Set(nameof(Exists), ref this.exists, value);
		}

		/// <summary>
		/// Every term must match at least one field: AND across terms, OR across fields. An empty
		/// array matches. For example, {"lee","ford"} matches a customer named Ann Lee who has a
		/// Ford.
		/// </summary>
		public bool ContainsText(string[] terms)
			=> terms.All(ContainsText);

		/// <summary>
		/// Needs Refresh to have run first, because CustomerName and VehicleDescription start null
		/// and IndexOf on a null target throws. Matching ignores case using the current culture,
		/// and a null term throws from IndexOf.
		/// </summary>
		public virtual bool ContainsText(string term)
			=> this.CustomerName.IndexOf(term, StringComparison.CurrentCultureIgnoreCase) > -1
			|| this.CustomerEmail.IndexOf(term, StringComparison.CurrentCultureIgnoreCase) > -1
			|| this.VehicleDescription.IndexOf(term, StringComparison.CurrentCultureIgnoreCase) > -1
			|| this.VehiclePlate.IndexOf(term, StringComparison.CurrentCultureIgnoreCase) > -1
			|| this.VehicleMileageText.IndexOf(term, StringComparison.CurrentCultureIgnoreCase) > -1
			;

		private string? vehicleMileageText;
		private string VehicleMileageText
		{
			get
			{
				// With no mileage the result is empty and nothing is cached. Otherwise the
				// current-culture text is cached at the first read and never recomputed.
				if(!this.VehicleMileage.HasValue)
					return string.Empty;

				return this.vehicleMileageText ??= this.VehicleMileage.Value.ToString(CultureInfo.CurrentCulture);
			}
		}

		private bool customerEmailUriCreated;
		private Uri customerEmailUri;
		private Uri? CustomerEmailUri
		{
			get
			{
				if(this.customerEmailUriCreated)
					return this.customerEmailUri;

				if(this.CustomerEmail.IndexOf('@') > 0 && Uri.TryCreate(CreateCustomerEmailUri(), UriKind.Absolute, out Uri uri))
				{
					this.customerEmailUri = uri;
				}
				this.customerEmailUriCreated = true;
				return this.customerEmailUri;
			}
		}

		private string vehiclePlateCached;
		public string VehiclePlate
		{
			get
			{
				// Example: issuer "ON" and plate "ABC123" give "ON - ABC123", while a blank issuer
				// gives just "ABC123". The result is cached on first read.
				return this.vehiclePlateCached ??=
					!string.IsNullOrWhiteSpace(this.Model.VehiclePlateIssuer)
						? this.Model.VehiclePlateIssuer + " - " + this.Model.VehiclePlate
						: this.Model.VehiclePlate;
			}
		}

		public RelayCommand EmailCommand { get; }
		public RelayCommand ActionCommand { get; }
		public RelayCommand<PhoneNumber> PhoneCommand { get; }

		public void EmailCommandHandler()
		{
			// Returns quietly when the email is blank. When invoked through EmailCommand, the
			// can-execute check has already required CustomerEmailUri to be non-null.
			if(string.IsNullOrWhiteSpace(CustomerEmail))
			{
				return;
			}
			VelsaVelApplication.OpenUri(this.CustomerEmailUri!);
			EmailCommandHandlerInvoked();
		}
		protected virtual void EmailCommandHandlerInvoked()
		{ }

		public virtual void PhoneCommandHandler(PhoneNumber? number) // NOSONAR
		{
			if (number is null)
				return;

			// Only these two modes open a link and run the hook; any other mode does nothing.
			switch(this.effectiveConfig.PhoneLinkMode)
			{
				case PhoneLinkMode.DalrevoTexting:
					// The link text comes entirely from the derived class's
					// CreateCustomerPhoneUri.
					VelsaVelApplication.OpenUri(CreateCustomerPhoneUri(number));
					PhoneCommandHandlerInvoked();
					break;
				case PhoneLinkMode.TelLinks:
					// A "tel:" URI, built only from the number's digits and not from
					// CreateCustomerPhoneUri.
					VelsaVelApplication.OpenUri("tel:" + number.NumberDigits);
					PhoneCommandHandlerInvoked();
					break;
				default:
					break;
			}
		}
		protected virtual void PhoneCommandHandlerInvoked()
		{ }

		protected async Task MarkExistsAsync()
		{
			// Exists is set before the log write and stays true even if recording fails. A failure
			// is saved by the error logger and then shown to the user, and is not rethrown.
			this.Exists = true;

			try
			{
				await this.createdLogService.AddAsync(this.Model.PrimaryKeyForLog).ContinueOnCapturedContext();
			}
			catch(Exception ex)
			{
				var savedEx = this.errorLogger.SaveException(true, "Couldn't record the Repair Order", ex);
				await this.errorDisplay.ShowErrorMessageAsync(savedEx).ContinueOnCapturedContext();
			}
		}

		public string CustomerEmail => this.Model.CustomerEmail;
		public int?   VehicleMileage  => this.Model.VehicleMileage;
		public string VehicleVin      => this.Model.VehicleVin;

		public bool HasCustomerEmail => !string.IsNullOrWhiteSpace(this.Model.CustomerEmail);

		public ICollectionView CustomerPhones { get; }

		/// <summary>
		/// The name and vehicle setters are private and do not notify, so change notifications are
		/// raised explicitly once both values are recomputed from config.
		/// </summary>
		public virtual void Refresh(EffectiveConfig config)
		{
			if(config == null)
			{
				throw new ArgumentNullException(nameof(config));
			}

			this.CustomerName        = GetCustomerDisplayName(
				config.LastNameFirst, config.AllNameComponents, config.TitleCaseCustomers,
				this.Model.CustomerFirstName, this.Model.CustomerLastName, this.Model.CustomerBusiness);
			this.VehicleDescription  = GetVehicleDescription(
				config.TitleCaseVehicles,
				this.Model.VehicleYear, this.Model.VehicleMake, this.Model.VehicleModel);

			RaisePropertyChanged(nameof(this.CustomerName));
			RaisePropertyChanged(nameof(this.VehicleDescription));
		}

		public string CustomerName       { get; private set; }
		public string VehicleDescription { get; private set; }

		private static string GetCustomerDisplayName(
			bool lastNameFirst,
			bool showCompanyNameWithFullName, bool titleCaseNames,
			string? firstName, string? lastName, string? companyName)
		{
			if(titleCaseNames)
			{
				firstName   = firstName?.ToTitleCase2();
				lastName    = lastName?.ToTitleCase2();
				companyName = companyName?.ToTitleCase2(CompanyNameTitleCaseExceptions.Instance, CultureInfo.CurrentCulture);
			}

			// Example: first "Ann" and last "Lee" give "Lee, Ann" with lastNameFirst and "Ann Lee"
			// without it. With showCompanyNameWithFullName and company "Acme", the result becomes
			// "Lee, Ann (Acme)".
			var fullName = lastNameFirst
				? StringJoiner.JoinPresent(", ", lastName, firstName)
				: StringJoiner.JoinPresent(" ", firstName, lastName)
				;

			if(fullName.Length > 0 && companyName.IsSet() && showCompanyNameWithFullName)
				return fullName + " ("+ companyName +")";
			// With no person name the company name is used alone, and with neither the result is
			// an empty string.
			if(fullName.Length > 0)
				return fullName;
			if(companyName.IsSet())
				return companyName;

			return string.Empty;
		}

		private static string GetVehicleDescription(
			bool titleCase,
			int? modelYear, string? make, string? model)
		{
			if(titleCase)
			{
				make  = make?.ToTitleCase2(VehicleMakeModelTitleCaseExceptions.Instance, CultureInfo.CurrentCulture);
				model = model?.ToTitleCase2(VehicleMakeModelTitleCaseExceptions.Instance, CultureInfo.CurrentCulture);
			}
			// Example, with title-casing off: 2019, "Ford", "Focus" give "2019 Ford Focus". The
			// year is formatted with FmtInv, not the current culture.
			return StringJoiner.JoinPresent(" ", modelYear?.FmtInv(), make, model);
		}

		protected static string FormatPlaceholderNodesWrapper(string originalTemplate, string? userTemplate, Func<string, string> getValue)
		{
			// A blank user template falls back to originalTemplate. Placeholders are delimited by
			// braces and resolved through getValue, and any formatting exception is rethrown as a
			// UserReadableException with the original as the inner exception.
			var template = userTemplate;
			if(string.IsNullOrWhiteSpace(template))
			{
				template = originalTemplate;
			}
			try
			{
				return StringPlaceholderNodesFormatter.FormatPlaceholderNodes(template, '{', '}', getValue);
			}
			catch(Exception ex)
			{
				throw new UserReadableException("There is an error in the message template.", ex);
			}
		}
	}
}
