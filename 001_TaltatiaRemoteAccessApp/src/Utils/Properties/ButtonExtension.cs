/*
 * Defines three attached properties that any element, typically a button, can carry: a path
 * geometry, a path size and a selected flag. Styles and templates can read them through the usual
 * Get/Set accessors. Each accessor casts the stored value to the registered type.
 */
using System.Windows;
using System.Windows.Media;

namespace Taltatia.RemoteAccess.App.Utils.Properties
{
    public static class ButtonExtension
    {
        public static Geometry GetPathData(DependencyObject obj) => (Geometry)obj.GetValue(PathDataProperty);
        public static void SetPathData(DependencyObject obj, Geometry value) => obj.SetValue(PathDataProperty, value);

        public static double GetPathSize(DependencyObject obj) => (double)obj.GetValue(PathSizeProperty);
        public static void SetPathSize(DependencyObject obj, double value) => obj.SetValue(PathSizeProperty, value);

        public static bool GetIsSelected(DependencyObject obj) => (bool)obj.GetValue(IsSelectedProperty);
        public static void SetIsSelected(DependencyObject obj, bool value) => obj.SetValue(IsSelectedProperty, value);

        /// <summary>
        /// No metadata is given, so an unset PathData reads as null.
        /// </summary>
        public static readonly DependencyProperty PathDataProperty =
            DependencyProperty.RegisterAttached("PathData", typeof(Geometry), typeof(ButtonExtension));

        /// <summary>
        /// The default is taken from FrameworkElement.Width's default (NaN), so an unset PathSize
        /// behaves like an unset Width rather than 0.
        /// </summary>
        public static readonly DependencyProperty PathSizeProperty =
            DependencyProperty.RegisterAttached("PathSize", typeof(double), typeof(ButtonExtension), new PropertyMetadata(FrameworkElement.WidthProperty.DefaultMetadata.DefaultValue));

        /// <summary>
        /// IsSelected defaults to false until a style or code sets it.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.RegisterAttached("IsSelected", typeof(bool), typeof(ButtonExtension), new PropertyMetadata(false));
    }


}
