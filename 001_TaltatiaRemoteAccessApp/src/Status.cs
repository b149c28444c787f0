/*
 * Status codes with explicit values; no member uses 4, and ConnectionChange is 5.
 */
namespace Taltatia.RemoteAccess.App
{
    enum Status
    {
        LoginError = 0,
        LoginOK = 1,
        Logout = 2,
        Test = 3,
        ConnectionChange = 5
    }
}
