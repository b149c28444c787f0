/*
 * Dialog kinds with explicit values from zero to three; NEUTRAL, at zero, is the default.
 */
namespace Taltatia.RemoteAccess.App
{
    enum DialogType
    {
        NEUTRAL = 0,
        INFO = 1,
        ERROR = 2,
        WARNING = 3
    }
}
