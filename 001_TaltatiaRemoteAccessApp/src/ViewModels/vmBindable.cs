/*
 * A validatable value whose Enabled and Required flags follow another editable value. Whenever the
 * bound vmEditable raises ValueChanged, BindSwitch maps that value's current content to an
 * (enabled, required) pair.
 */
using System;

namespace Taltatia.RemoteAccess.App.ViewModels;

internal class vmBindable<T, TEditable> : vmValidatable<T>
{
    private readonly vmEditable<TEditable> bind;
    private Func<TEditable, (bool enabled, bool required)>? bindSwitch;

    public required Func<TEditable, (bool enabled, bool required)>? BindSwitch
    {
        get => bindSwitch;
        init
        {
            bindSwitch = value;
            InvokeChange();
        }
    }

    public vmBindable(vmEditable<TEditable> bindEnum, params Func<T, string>[] validationRules) : base(validationRules)
    {
        bind = bindEnum;
        bind.ValueChanged += InvokeChange;
        // When this runs from the constructor, BindSwitch is still null because init setters run
        // afterwards, so only the base notifications fire. The BindSwitch init then applies the
        // pair.
        InvokeChange();
    }

    public override void InvokeChange()
    {
        if (BindSwitch != null)
        {
            (bool enabled, bool required) = BindSwitch(bind.Value);
            Enabled = enabled;
            Required = required;
        }

        base.InvokeChange();
    }

    public override void Dispose()
    {
        // Unsubscribing stops later changes to the bound value from calling into this disposed
        // instance.
        bind.ValueChanged -= InvokeChange;
        base.Dispose();
    }
}
