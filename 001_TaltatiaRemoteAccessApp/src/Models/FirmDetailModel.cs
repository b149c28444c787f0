/*
 * Immutable firm details: notice text, NDA text and an edit-permission flag.
 */
namespace Taltatia.RemoteAccess.App.Models;

public class FirmDetailModel
{
    public required string Notice { get; init; }
    public required string NDA { get; init; }
    public required bool   CanEdit { get; init; }
}
