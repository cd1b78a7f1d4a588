// Stand-in for the Dalrevo web service's own data: the shops (one per company key given on the command line),
// their shop databases, what each has pushed, the pending work queued for it, and the key that signs the
// SnepTokens it issues. Tokens are minted and read with 006's own SnepToken. Everything is kept in memory.
using System.Net.Http.Headers;
using System.Security.Cryptography;

using Dalrevo.Welnerex.AuthX;
using Dalrevo.Welnerex.Dtos;

namespace DalrevoWebService;

public sealed class Store
{
    public static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);

    private readonly DalrevoHmacSha256Key signingKey = new DalrevoHmacSha256Key(RandomNumberGenerator.GetBytes(DalrevoHmacSha256Key.OctetLength));
    private readonly IReadOnlyList<Shop> shops;
    private int lastShopDbId;

    /// <summary>Shop ids are 1, 2, ... in the order the company keys are given.</summary>
    public Store(IEnumerable<string> companyKeys)
    {
        this.shops = companyKeys.Select((key, i) => new Shop(key, i + 1)).ToList();
    }

    public Shop? FindShop(string? companyKey) => this.shops.FirstOrDefault(s => s.CompanyKey == companyKey);

    /// <summary>The shop database with these RO Writer idents (service broker GUID and licence number), added when new.</summary>
    public ShopDb BindShopDb(Shop shop, WelnerexShopDbIdents_ROWriter_UpDto idents, WelnerexTargetSystem targetSystem)
    {
        lock (shop)
        {
            var db = shop.ShopDbs.FirstOrDefault(d => d.ServiceBrokerGuid == idents.ServiceBrokerGuid && d.LicNo == idents.LicNo);
            if (db == null)
            {
                db = new ShopDb(System.Threading.Interlocked.Increment(ref this.lastShopDbId), idents.ServiceBrokerGuid, idents.LicNo);
                shop.ShopDbs.Add(db);
            }
            db.Idents = JObject.FromObject(idents);
            db.TargetSystem = targetSystem.ToString();
            return db;
        }
    }

    public (string Token, DateTimeOffset Expires) IssueToken(Shop shop, ShopDb db)
    {
        var now = DateTimeOffset.UtcNow;
        var expires = now + TokenLifetime;
        return (SnepToken.Create(this.signingKey, shop.ShopId, new ShopDbId(db.ShopDbId), now, expires), expires);
    }

    /// <summary>
    /// Checks an Authorization header: "SomewhatBetter &lt;token&gt;" (a SnepToken this service issued, not expired,
    /// for a shop database it knows) or, where allowed, "HorriblyInsecure &lt;companyKey&gt;" (shopDb is then null).
    /// Returns null when accepted, else the reason.
    /// </summary>
    public string? Authorize(string? authorization, bool allowCompanyKey, out Shop shop, out ShopDb? shopDb)
    {
        shop = null!;
        shopDb = null;
        if (!AuthenticationHeaderValue.TryParse(authorization, out var header) || string.IsNullOrEmpty(header.Parameter))
            return "Missing or unreadable Authorization header.";

        if (allowCompanyKey && string.Equals(header.Scheme, "HorriblyInsecure", StringComparison.OrdinalIgnoreCase))
        {
            shop = FindShop(header.Parameter)!;
            return shop == null ? "Unknown company key." : null;
        }

        if (!string.Equals(header.Scheme, "SomewhatBetter", StringComparison.OrdinalIgnoreCase))
            return "Unsupported Authorization scheme \"" + header.Scheme + "\".";

        var result = SnepToken.ReadToken(this.signingKey, header.Parameter);
        if (!result.IsOK(out int shopId, out ShopDbId shopDbId, out _, out DateTimeOffset expires))
            return "Token refused: " + result.Error + ".";
        if (expires <= DateTimeOffset.UtcNow)
            return "Token expired.";

        shop = this.shops.FirstOrDefault(s => s.ShopId == shopId)!;
        if (shop == null)
            return "Unknown shop.";
        lock (shop)
            shopDb = shop.ShopDbs.FirstOrDefault(d => d.ShopDbId == shopDbId.Value);
        return shopDb == null ? "Unknown shop database." : null;
    }
}

/// <summary>A shop: what it has pushed and the work waiting for it. Lock the shop to read or change it.</summary>
public sealed class Shop
{
    public Shop(string companyKey, int shopId)
    {
        CompanyKey = companyKey;
        ShopId = shopId;
    }

    public string CompanyKey { get; }
    public int ShopId { get; }

    /// <summary>The last QuickCreateList body for each status filter (and list group key).</summary>
    public Dictionary<string, JToken> QuickLists { get; } = new();

    /// <summary>Every repair order received, by primary key prefix and primary key.</summary>
    public Dictionary<string, RepairOrderRecord> RepairOrders { get; } = new();

    public List<ShopDb> ShopDbs { get; } = new();

    /// <summary>Pending work by route (LaborItems, Notes, WorkOrderStatus, PendingInserts), as that GET answers it.</summary>
    public Dictionary<string, JObject> Pending { get; } = new();

    /// <summary>Every receipts body received, with its route and what it cleared.</summary>
    public List<JObject> Receipts { get; } = new();

    /// <summary>Ping tokens sent on the hub and not yet answered.</summary>
    public List<long> PingsSent { get; } = new();

    public List<JObject> Pongs { get; } = new();
}

/// <summary>A shop database, as bound by Authenticate, with what its service pushed.</summary>
public sealed class ShopDb
{
    public ShopDb(int shopDbId, Guid serviceBrokerGuid, int licNo)
    {
        ShopDbId = shopDbId;
        ServiceBrokerGuid = serviceBrokerGuid;
        LicNo = licNo;
    }

    public int ShopDbId { get; }
    public Guid ServiceBrokerGuid { get; }
    public int LicNo { get; }
    public JObject? Idents { get; set; }
    public string? TargetSystem { get; set; }
    public JToken? ShopDbContext { get; set; }
    public JToken? LaborOps { get; set; }

    /// <summary>The last full work orders graph and the token it, or a later identical post, carried.</summary>
    public JToken? WorkOrders { get; set; }
    public long? WorkOrdersToken { get; set; }
    public int IdenticalWorkOrdersPosts { get; set; }
}

/// <summary>A repair order as last pushed, and the inspection link the service made for it on first receipt.</summary>
public sealed class RepairOrderRecord
{
    public RepairOrderRecord(string encInsId, DateTimeOffset createdAt)
    {
        EncInsId = encInsId;
        CreatedAt = createdAt;
    }

    public string EncInsId { get; }
    public DateTimeOffset CreatedAt { get; }
    public DateTimeOffset UpdatedAt { get; set; }
    public string? StatusFilter { get; set; }
    public string? ListGroupKey { get; set; }
    public string? MachineName { get; set; }
    public string? Mode { get; set; }
    public JToken? RepairOrder { get; set; }
}
