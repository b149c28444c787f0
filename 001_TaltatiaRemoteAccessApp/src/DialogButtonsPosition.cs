/*
 * Horizontal placement options for dialog buttons, visible only inside this assembly.
 */
namespace Taltatia.RemoteAccess.App
{
    enum DialogButtonsPosition
    {
        Left,
        Center,
        Right
    }
}
