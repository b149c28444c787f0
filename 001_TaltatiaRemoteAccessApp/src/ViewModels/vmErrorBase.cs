/*
 * Implements INotifyDataErrorInfo with a map from each property name to its list of error
 * messages. ErrorsChanged is raised whenever errors for a property are added or cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Taltatia.RemoteAccess.App.ViewModels;

internal class vmErrorBase : vmBase, INotifyDataErrorInfo
{
    private readonly Dictionary<string, List<string>> propertyToErrors;

    /// <summary>
    /// A property counts as having errors while its key exists. ClearErrors removes the key, so
    /// HasErrors turns false once every property has been cleared.
    /// </summary>
    public bool HasErrors => propertyToErrors.Any();
    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

    public vmErrorBase()
    {
        propertyToErrors = new Dictionary<string, List<string>>();
    }

    public IEnumerable GetErrors(string? propertyName)
    {
        if (propertyName == null)
        {
            return Enumerable.Empty<string>();
        }
        // A property with no entry yields a new empty list, while a known property yields the
        // stored list itself rather than a copy.
        return propertyToErrors.GetValueOrDefault(propertyName, new List<string>());
    }

    public IEnumerable<string> GetErrorStrings(string? propertyName)
    {
        if (propertyName == null)
        {
            return Enumerable.Empty<string>();
        }
        return propertyToErrors.GetValueOrDefault(propertyName, new List<string>());
    }

    public void AddError(string propertyName, string errorMessage)
    {
        if (!propertyToErrors.ContainsKey(propertyName))
        {
            propertyToErrors.Add(propertyName, new List<string>());
        }

        // Messages are appended without a duplicate check, so the same message added twice appears
        // twice.
        propertyToErrors[propertyName].Add(errorMessage);
        OnErrorsChanged(propertyName);
    }

    protected void ClearErrors(string propertyName)
    {
        // Clearing a property that has no errors is harmless, but ErrorsChanged is still raised
        // for it.
        propertyToErrors.Remove(propertyName);
        OnErrorsChanged(propertyName);
    }

    protected void OnErrorsChanged(string propertyName)
    {
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
    }
}
