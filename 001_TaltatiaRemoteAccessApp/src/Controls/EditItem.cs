/*
 * A content control that adds a bindable text label and a layout orientation, both held as WPF
 * dependency properties so they can be set from styles or bindings.
 */
using System.Windows;
using System.Windows.Controls;

namespace Taltatia.RemoteAccess.App.Controls;

public class EditItem : ContentControl
{
    /// <summary>
    /// Defaults to an empty string, so an unset label reads as empty rather than null.
    /// </summary>
    public static readonly DependencyProperty LabelProperty =
        DependencyProperty.Register(
            nameof(Label),
            typeof(string),
            typeof(EditItem),
            new PropertyMetadata(string.Empty));

    public string Label
    {
        get => (string)GetValue(LabelProperty);
        set => SetValue(LabelProperty, value);
    }


    /// <summary>
    /// Defaults to Horizontal when nothing sets it.
    /// </summary>
    public static readonly DependencyProperty OrientationProperty =
        DependencyProperty.Register(
            nameof(Orientation),
            typeof(Orientation),
            typeof(EditItem),
            new PropertyMetadata(Orientation.Horizontal));

    public Orientation Orientation
    {
        get => (Orientation)GetValue(OrientationProperty);
        set => SetValue(OrientationProperty, value);
    }
}
