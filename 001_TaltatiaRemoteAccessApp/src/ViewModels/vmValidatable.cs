/*
 * An editable value that reports validation errors through INotifyDataErrorInfo. Every Value set
 * stores the value, clears the errors and raises a change. If the value is enabled, it then runs
 * the required check when Required holds and each validation rule when the value is non-null,
 * raising ErrorsChanged for each error. Enabled and Required are coupled: disabling clears
 * Required and can erase the value, and requiring forces Enabled on. The IsEnabled and IsRequired
 * delegates, when set, take precedence over the stored flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Taltatia.RemoteAccess.App.ViewModels
{
	internal class vmValidatable<T> : vmEditable<T>, INotifyDataErrorInfo
	{
		protected bool required;
		public bool HasErrors
		{
			get
			{
				return Errors.Any();
			}
		}

		public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

		protected void AddError(string errorMessage)
		{
			Errors.Add(errorMessage);
			ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(Value)));
		}

		protected void ClearErrors()
        {
			Errors.Clear();
			ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(Value)));
		}

		public IEnumerable GetErrors(string propertyName)
		{
			// A null name asks for object-level errors, which are never produced; any other name
			// gets the full list, since only Value is validated.
			if (propertyName == null) return Enumerable.Empty<string>();
			return Errors;
		}

		public Func<T, string> RequiredValidation { get; init; }
		public Func<T, string>[] ValidationRules { get; init; }
		public Func<bool> IsRequired { get; init; }

		public readonly List<string> Errors = new();

		public vmValidatable(params Func<T, string>[] validationRules)
		{
			ValidationRules = validationRules;
		}

		public override bool Enabled 
		{
			get
			{
				// With an IsEnabled delegate, the setter still stores the flag, but the getter
				// ignores it.
				return IsEnabled != null ? IsEnabled() : enabled;
			}
			set
			{
				enabled = value;
				if (!enabled)
				{
					// Setting Required to false does not touch Enabled, so the two setters cannot
					// recurse into each other.
					Required = false;
					if (EraseOnDisable)
					{
						Value = default;
					}
				}
				OnPropertyChanged(nameof(Enabled));
				OnPropertyChanged(nameof(Required));
			}
		}

		public bool Required
		{
            get
            {
                if (!Enabled) return false;
                return IsRequired != null ? IsRequired() : required;
            }
			set
			{
				required = value;
				if (required)
					Enabled = true;

                OnPropertyChanged(nameof(Required));
                OnPropertyChanged(nameof(Enabled));
            }
		}

		public override T Value
        {
            get
            {
                return Getter != null ? Getter() : value;
            }
            set
            {
                if (Setter != null)
                    Setter(value);
                else
                    this.value = value;

                ClearErrors();

                OnPropertyChanged(nameof(Value));

                // A disabled value ends with its errors cleared, so it never reports any.
                if (!Enabled) return;

                // Required asks IsRequired when it is set, else the stored flag.
                if (Required)
                {
                    var error = RequiredValidation?.Invoke(value);

                    if (!string.IsNullOrEmpty(error))
                    {
                        AddError(error);
                    }
                }

                // Rules are skipped for a null value, so a rule may dereference its argument, as
                // the Username rule does with StartsWith.
                if (ValidationRules != null && value != null)
                {
                    foreach (var rule in ValidationRules)
                    {
                        var error = rule(value);
                        if (!string.IsNullOrEmpty(error))
                        {
                            AddError(error);
                        }
                    }
                }
            }
        }

        public override void InvokeChange()
		{
			OnPropertyChanged(nameof(Required));
			base.InvokeChange();
			// The self-assignment reruns the setter. It writes the same value back through Setter
			// and revalidates it under the current Enabled and Required state.
			Value = Value;
		}
    }
}
