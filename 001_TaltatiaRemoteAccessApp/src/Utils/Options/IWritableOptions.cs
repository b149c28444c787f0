/*
 * Adds to IOptions<T> an Update that applies a change delegate and an OptionsChanged event; T must
 * be a class with a public parameterless constructor.
 */
using System;
using Microsoft.Extensions.Options;

namespace Taltatia.RemoteAccess.App.Utils.Options
{
    public interface IWritableOptions<out T> : IOptions<T> where T : class, new()
    {
        void Update(Action<T> applyChanges);
        event Action<T> OptionsChanged;
    }
}
