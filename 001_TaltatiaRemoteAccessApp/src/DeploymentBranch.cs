/*
 * Deployment branches Release, Test and Development, numbered implicitly from zero, so Release is
 * the default.
 */
namespace Taltatia.RemoteAccess.App
{
    public enum DeploymentBranch
    {
        Release,
        Test,
        Development
    }
}
