/*
 * Defines a fixed date of 1 January 1901, exposed as EmptyDate.
 */
using System;

namespace Taltatia.RemoteAccess.App.Utils
{
    internal static class DateTimeExtensions
    {
        public static readonly DateTime EmptyDate = new DateTime(1901, 1, 1);
    }
}
