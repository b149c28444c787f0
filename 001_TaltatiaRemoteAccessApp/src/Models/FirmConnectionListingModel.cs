/*
 * An immutable listing row for one connection: its type, target, access settings, validity,
 * contact and notice text. All properties are required in the object initializer, and Empty
 * returns a filled-in placeholder.
 */
namespace Taltatia.RemoteAccess.App.Models;

public class FirmConnectionListingModel
{
    public required long                   Id { get; init; }
    public required ConnectionType         ConnectionType { get; init; }
    public required Target                 Target { get; init; }
    public required string                 Name { get; init; }
    public required ConnectionAccessibility Accessibility { get; init; }
    public required AccountValidity        AccountValidity { get; init; }
    public required string                 Contact { get; init; }
    public required AccessLevel            AccessLevel { get; init; }
    public required string                 AccessFor { get; init; }
    public required string                 ExternalNotice { get; init; }
    /// <summary>
    /// A flag, not text, despite its name.
    /// </summary>
    public required bool                   Reason { get; init; }
    public required ConnectionDefault      DefaultType { get; init; }

    /// <summary>
    /// Builds a new object on every read, with Id -1, empty strings, OST for both Target and
    /// Accessibility, All, Always, TALTATIA and NO as the enum values.
    /// </summary>
    public static FirmConnectionListingModel Empty
    {
        get => new()
        {
            AccessFor       = "",
            Accessibility   = ConnectionAccessibility.OST,
            AccessLevel     = AccessLevel.All,
            AccountValidity = AccountValidity.Always,
            ConnectionType         = ConnectionType.TALTATIA,
            Contact         = "",
            ExternalNotice  = "",
            Id              = -1,
            Name            = "",
            Reason          = false,
            Target          = Target.OST,
            DefaultType     = ConnectionDefault.NO,
        };
    }
}
