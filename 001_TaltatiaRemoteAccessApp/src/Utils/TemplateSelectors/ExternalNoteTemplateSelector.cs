/*
 * Chooses how to show a connection's external notice. Short single-line notes use DefaultTemplate,
 * and multi-line or over-long notes use ShowMoreTemplate.
 */
using Taltatia.RemoteAccess.App.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Taltatia.RemoteAccess.App.Utils.TemplateSelectors
{
    internal class ExternalNoteTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate ShowMoreTemplate { get; set; }
        public int MaxCharacterCount { get; set; }

        public override DataTemplate SelectTemplate(object? item, DependencyObject container)
        {
            // A null item gets no template rather than an exception.
            if (item == null)
            {
                return null;
            }

            if (item is not vmFirmConnection firmConnection)
            {
                throw new ArgumentException("ExternalNoteTemplateSelector requires a vmFirmConnection value");
            }

            // Any line break forces ShowMoreTemplate regardless of length.
            if (firmConnection.ExternalNotice.Contains('\n'))
            {
                return ShowMoreTemplate;
            }

            // With MaxCharacterCount 50, a 50-character note gets DefaultTemplate and a
            // 51-character one gets ShowMoreTemplate. Left at 0, only an empty note gets
            // DefaultTemplate.
            return firmConnection.ExternalNotice.Length <= MaxCharacterCount ? DefaultTemplate : ShowMoreTemplate;
        }
    }
}
