/*
 * An editable value with an enabled flag that raises change notifications for binding. Getter,
 * Setter and IsEnabled can redirect Value and Enabled to outside delegates instead of the backing
 * fields.
 */
using System;

namespace Taltatia.RemoteAccess.App.ViewModels;

internal class vmEditable<T> : vmBase
{
    protected T? value;
    public Func<T?>? Getter { get; init; }
    public Action<T?>? Setter { get; init; }
    public Func<bool>? IsEnabled { get; init; }

    public event Action? ValueChanged;

    public virtual bool Enabled
    {
        get
        {
            if (IsEnabled != null)
            {
                return IsEnabled();
            }

            return enabled;
        }
        set
        {
            enabled = value;
            // Disabling while EraseOnDisable is set (true by default) resets Value to default
            // through the Value setter, so Setter and ValueChanged run as well. The enabled field
            // is stored even when IsEnabled overrides the getter.
            if (!enabled && EraseOnDisable)
            {
                Value = default;
            }

            OnPropertyChanged(nameof(Enabled));
        }
    }

    public virtual T? Value
    {
        get
        {
            if (Getter != null)
            {
                return Getter();
            }

            return value;
        }
        set
        {
            if (Setter == null)
            {
                this.value = value;
            }
            else
            {
                Setter(value);
            }

            OnPropertyChanged(nameof(Value));
            ValueChanged?.Invoke();
        }
    }
    public virtual void InvokeChange()
    {
        OnPropertyChanged(nameof(Enabled));
        OnPropertyChanged(nameof(Value));
    }
    public bool EraseOnDisable { get; init; } = true;

    protected bool enabled = true;
}
