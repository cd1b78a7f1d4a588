/*
 * Holds one shop's identifier, display name and optional kind, and shows its name as its text.
 */
using System;

namespace VelsaVel.Model
{
    /// <summary>A shop (location) that a multi-shop data source holds.</summary>
    public sealed class Shop
    {
        public Shop(DalrevoIdentifier shopId, string name, string? kind = null)
        {
            ShopId = shopId;
            // A null name throws, while kind may stay null.
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Kind = kind;
        }

        public DalrevoIdentifier ShopId { get; }

        public string Name { get; }

        public string? Kind { get; }

        public override string ToString() => Name;
    }
}
