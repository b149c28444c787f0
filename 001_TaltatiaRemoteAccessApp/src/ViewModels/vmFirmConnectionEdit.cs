/*
 * Builds an editable, validating copy of a vmFirmConnection for an edit form. The constructor
 * seeds every field wrapper from the passed connection. Wrappers built over AccessLevel,
 * AccountValidity or ConnectionType take that editor in their constructor. Each also gets a
 * BindSwitch that maps the editor's current value to a pair of flags, so those fields depend on
 * the chosen enum. The form calls Validate, which asks GetError for the first failing field and
 * puts its message in Error for display.
 */
using System;
using System.Security;

namespace Taltatia.RemoteAccess.App.ViewModels
{
    internal class vmFirmConnectionEdit : vmErrorBase
    {
        /// <summary>
        /// Backing store for the Target wrapper; it is only read and written through the Getter and
        /// Setter lambdas given to Target in the constructor.
        /// </summary>
        private Target target;

        public vmEditable<AccessLevel> AccessLevel { get; init; }

        public vmBindable<string, AccessLevel> AccessFor { get; init; }

        public vmEditable<ConnectionAccessibility> Accessibility { get; init; }

        public vmEditable<AccountValidity> AccountValidity { get; init; }

        public vmBindable<string, AccountValidity> Contact { get; init; }

        public vmEditable<ConnectionType> ConnectionType { get; init; }

        public vmBindable<Target, ConnectionType> Target { get; init; }

        public vmValidatable<string> Name { get; init; }

        public vmValidatable<string> ExternalNotice { get; init; }

        public vmValidatable<string> InternalNotice { get; init; }

        public vmValidatable<DateTime> ValidFrom { get; init; }

        public vmValidatable<DateTime> ValidUntil { get; init; }

        public vmBindable<string, ConnectionType> IpAddress { get; init; }

        public vmBindable<string, ConnectionType> Domain { get; init; }

        public vmBindable<string, ConnectionType> Username { get; init; }

        public vmBindable<SecureString, ConnectionType> Password { get; init; }

        public vmBindable<string, ConnectionType> ExeParams { get; init; }

        public vmBindable<string, ConnectionType> Text { get; init; }

        public vmBindable<ConnectionDefault, ConnectionType> DefaultType { get; init; }

        /// <summary>
        /// Chosen on every read from the current connection type: TALTATIA gets the taltatiaParams
        /// text, any other type gets exeParams. Because the value is computed, the view only
        /// refreshes through the ValueChanged hook at the end of the constructor.
        /// </summary>
        public string ExeParamsLabel => ConnectionType.Value == Taltatia.RemoteAccess.App.ConnectionType.TALTATIA ? Resources.Localization.taltatiaParams : Resources.Localization.exeParams;

        public vmFirmConnection FirmConnection { get; init; }

        /// <summary>
        /// Starts empty and is only set by Validate when a field fails; the setter raises the
        /// change so a bound error display refreshes.
        /// </summary>
        private string error = "";
        public string Error
        {
            get => error;
            set
            {
                error = value;
                OnPropertyChanged(nameof(Error));
            }
        }

        public vmFirmConnectionEdit(vmFirmConnection firmConnection)
        {
            // Every wrapper below copies its starting value from this source connection, which
            // also stays reachable from the editor.
            FirmConnection = firmConnection;

            // AccessLevel must exist before AccessFor, because AccessFor takes it as the editor
            // whose value its BindSwitch reads; the same order holds for AccountValidity before
            // Contact, and for ConnectionType before every field bound to it.
            AccessLevel = new vmEditable<AccessLevel>
            {
                Value = firmConnection.AccessLevel
            };
            // AccessFor gets (true, true) only for OnlyFor and PreferedFor; any other access level
            // gives (false, false).
            AccessFor = new vmBindable<string, AccessLevel>(AccessLevel)
            {
                RequiredValidation = (value) => string.IsNullOrEmpty(value) ? Resources.Localization.accessFor_required : string.Empty,
                BindSwitch = (enumValue) => enumValue is Taltatia.RemoteAccess.App.AccessLevel.OnlyFor or Taltatia.RemoteAccess.App.AccessLevel.PreferedFor ? (true, true) : (false, false),
                Value = firmConnection.AccessFor
            };
            Accessibility = new vmEditable<ConnectionAccessibility>
            {
                Value = firmConnection.Accessibility
            };
            AccountValidity = new vmEditable<AccountValidity>
            {
                Value = firmConnection.AccountValidity
            };
            // Contact is paired the same way with AccountValidity: NeedToInform and NeedToConfirm
            // give (true, true), anything else gives (false, false).
            Contact = new vmBindable<string, AccountValidity>(AccountValidity)
            {
                RequiredValidation = (value) => string.IsNullOrEmpty(value) ? Resources.Localization.contact_required : string.Empty,
                BindSwitch = (enumValue) => enumValue is Taltatia.RemoteAccess.App.AccountValidity.NeedToInform or Taltatia.RemoteAccess.App.AccountValidity.NeedToConfirm ? (true, true) : (false, false),
                Value = firmConnection.Contact
            };
            ConnectionType = new vmEditable<ConnectionType>
            {
                Value = firmConnection.ConnectionType
            };
            // The setter only keeps the chosen target for RDP; any other connection type stores
            // OST instead.
            Target = new vmBindable<Target, ConnectionType>(ConnectionType)
            {
                Getter = () => target,
                Setter = (value) => { target = ConnectionType.Value == Taltatia.RemoteAccess.App.ConnectionType.RDP ? value : Taltatia.RemoteAccess.App.Target.OST; },
                BindSwitch = (enumValue) => enumValue is Taltatia.RemoteAccess.App.ConnectionType.RDP ? (true, true) : (false, false),
                Value = firmConnection.Target
            };
            // Name is the only wrapper given Required = true here, and its check treats both null
            // and empty text as missing.
            Name = new vmValidatable<string>()
            {
                Required = true,
                RequiredValidation = (value) => string.IsNullOrEmpty(value) ? Resources.Localization.name_required : string.Empty,
                Value = firmConnection.Name
            };
            ExternalNotice = new vmValidatable<string>()
            {
                Value = firmConnection.ExternalNotice
            };
            InternalNotice = new vmValidatable<string>()
            {
                Value = firmConnection.InternalNotice
            };
            // The two date checks reference each other. ValidUntil is still null while ValidFrom
            // is being built, so the ?. makes this check return empty instead of throwing. Both
            // checks use strict comparisons, so equal dates pass. A From later than Until fails
            // here, and an Until earlier than From fails in the twin check below.
            ValidFrom = new vmValidatable<DateTime>(new Func<DateTime, string>[]
            {
                (value) => (ValidUntil?.Value is DateTime until && value > until) ? Resources.Localization.validFrom_invalid : string.Empty
            })
            {
                Value = firmConnection.ValidFrom
            };
            ValidUntil = new vmValidatable<DateTime>(new Func<DateTime, string>[]
            {
                (value) => (ValidFrom?.Value is DateTime from && value < from) ? Resources.Localization.validUntil_invalid : string.Empty
            })
            {
                Value = firmConnection.ValidUntil
            };
            // IpAddress is the widest binding, giving (true, true) for RDP, TALTATIA and HTML.
            IpAddress = new vmBindable<string, ConnectionType>(ConnectionType)
            {
                RequiredValidation = (value) => string.IsNullOrEmpty(value) ? Resources.Localization.ip_required : string.Empty,
                BindSwitch = (enumValue) => enumValue is Taltatia.RemoteAccess.App.ConnectionType.RDP or Taltatia.RemoteAccess.App.ConnectionType.TALTATIA or Taltatia.RemoteAccess.App.ConnectionType.HTML ? (true, true) : (false, false),
                Value = firmConnection.IpAddress
            };
            // Domain, Username and Password share the same RDP-only (true, false) pair; every
            // other type gives (false, false).
            Domain = new vmBindable<string, ConnectionType>(ConnectionType)
            {
                RequiredValidation = (value) => string.IsNullOrEmpty(value) ? Resources.Localization.domain_required : string.Empty,
                BindSwitch = (enumValue) => enumValue is Taltatia.RemoteAccess.App.ConnectionType.RDP ? (true, false) : (false, false),
                Value = firmConnection.Domain
            };
            Username = new vmBindable<string, ConnectionType>(ConnectionType)
            {
                RequiredValidation = (value) => string.IsNullOrEmpty(value) ? Resources.Localization.username_required : string.Empty,
                BindSwitch = (enumValue) => enumValue is Taltatia.RemoteAccess.App.ConnectionType.RDP ? (true, false) : (false, false),
                Value = firmConnection.Username
            };
            // SecureString has no IsNullOrEmpty, so this check tests for null and for a Length
            // below 1 instead.
            Password = new vmBindable<SecureString, ConnectionType>(ConnectionType)
            {
                RequiredValidation = (value) => value == null || value.Length < 1 ? Resources.Localization.password_required : string.Empty,
                BindSwitch = (enumValue) => enumValue is Taltatia.RemoteAccess.App.ConnectionType.RDP ? (true, false) : (false, false),
                Value = firmConnection.Password
            };
            // ExeParams differs by type: TALTATIA gives (true, false), EXE gives (true, true), and
            // every other type gives (false, false).
            ExeParams = new vmBindable<string, ConnectionType>(ConnectionType)
            {
                RequiredValidation = (value) => string.IsNullOrEmpty(value) ? Resources.Localization.exeParams_required : string.Empty,
                BindSwitch = (enumValue) => enumValue switch
                {
                    Taltatia.RemoteAccess.App.ConnectionType.TALTATIA => (true, false),
                    Taltatia.RemoteAccess.App.ConnectionType.EXE => (true, true),
                    _ => (false, false)
                },
                Value = firmConnection.ExeParams
            };
            Text = new vmBindable<string, ConnectionType>(ConnectionType)
            {
                RequiredValidation = (value) => string.IsNullOrEmpty(value) ? Resources.Localization.text_required : string.Empty,
                BindSwitch = (enumValue) => enumValue is Taltatia.RemoteAccess.App.ConnectionType.TXT ? (true, true) : (false, false),
                Value = firmConnection.Text
            };
            // DefaultType has no RequiredValidation, and GetError never checks it; TALTATIA and
            // RDP give (true, false).
            DefaultType = new vmBindable<ConnectionDefault, ConnectionType>(ConnectionType)
            {
                BindSwitch = (enumValue) => enumValue is Taltatia.RemoteAccess.App.ConnectionType.TALTATIA or Taltatia.RemoteAccess.App.ConnectionType.RDP ? (true, false) : (false, false),
                Value = firmConnection.DefaultType
            };
            // Registered after all wrappers exist; without it, a change of type would leave the
            // view showing the old ExeParamsLabel.
            this.ConnectionType.ValueChanged += () => OnPropertyChanged(nameof(ExeParamsLabel));
        }

        /// <summary>
        /// Returns false and sets Error when GetError finds a message; on success it returns true
        /// and leaves Error as it was.
        /// </summary>
        public bool Validate()
        {
            if (GetError() is string error)
            {
                Error = error;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks fields in a fixed order, Name first and Text last, and returns only the first
        /// message of the first field with errors, so one problem is reported at a time.
        /// AccessLevel, Accessibility, AccountValidity, ConnectionType, Target, both notices and
        /// DefaultType are not checked. Returns null when no checked field has errors.
        /// </summary>
        public string GetError()
        {
            if (Name.HasErrors)
            {
                return Name.Errors[0];
            }
            if (AccessFor.HasErrors)
            {
                return AccessFor.Errors[0];
            }
            if (Contact.HasErrors)
            {
                return Contact.Errors[0];
            }
            if (ValidFrom.HasErrors)
            {
                return ValidFrom.Errors[0];
            }
            if (ValidUntil.HasErrors)
            {
                return ValidUntil.Errors[0];
            }
            if (IpAddress.HasErrors)
            {
                return IpAddress.Errors[0];
            }
            if (Domain.HasErrors)
            {
                return Domain.Errors[0];
            }
            if (Username.HasErrors)
            {
                return Username.Errors[0];
            }
            if (Password.HasErrors)
            {
                return Password.Errors[0];
            }
            if (ExeParams.HasErrors)
            {
                return ExeParams.Errors[0];
            }
            if (Text.HasErrors)
            {
                return Text.Errors[0];
            }

            return null;
        }
    }
}
