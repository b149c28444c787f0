/*
 * Immutable firm listing entry: string id, name and in-net flag.
 */
namespace Taltatia.RemoteAccess.App.Models;

public class FirmListingModel
{
    public required string Id { get; init; }
    public required string Name { get; init; }
    public required bool   InNet { get; init; }
}
