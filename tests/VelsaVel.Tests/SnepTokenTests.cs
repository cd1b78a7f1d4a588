/*
 * Creates a signed token and reads it back, then checks that changing one payload character, or
 * reading with another key, gives an HMAC failure.
 */
using Dalrevo.Welnerex.AuthX;
using Dalrevo.Welnerex.Dtos;
using Xunit;

namespace VelsaVel.Tests;

public class SnepTokenTests
{
    /// <summary>
    /// Builds a key of the required length whose byte i is i*7+seed wrapped to a byte, so seeds 1
    /// and 2 give keys that differ in every byte.
    /// </summary>
    private static DalrevoHmacSha256Key Key(byte seed) =>
        new DalrevoHmacSha256Key(Enumerable.Range(0, DalrevoHmacSha256Key.OctetLength).Select(i => (byte)(i * 7 + seed)).ToArray());

    [Fact]
    public void Token_validates_with_its_key_and_is_refused_when_changed_or_checked_with_another_key()
    {
        var issued  = new DateTimeOffset(2026, 12, 14, 8, 0, 0, TimeSpan.Zero);
        string token = SnepToken.Create(Key(1), 42, new ShopDbId(7), issued, issued.AddHours(1));

        SnepTokenResult ok = SnepToken.ReadToken(Key(1), token);
        Assert.True(ok.IsOK(out int shopId, out ShopDbId shopDbId, out DateTimeOffset issuedAt, out DateTimeOffset expires));
        Assert.Equal(SnepTokenError.OK, ok.Error);
        Assert.Equal((42, 7, issued, issued.AddHours(1)), (shopId, shopDbId.Value, issuedAt, expires));

        // One changed character in the payload part ("HTV1." + payload + "." + signature).
        int i = "HTV1.".Length + 8;
        // Puts A in place of the character, or B if it already is A, so the token text always
        // changes.
        string tampered = token.Substring(0, i) + (token[i] == 'A' ? 'B' : 'A') + token.Substring(i + 1);
        Assert.Equal(SnepTokenError.HmacFailure, SnepToken.ReadToken(Key(1), tampered).Error);
        Assert.Equal(SnepTokenError.HmacFailure, SnepToken.ReadToken(Key(2), token).Error);
        Assert.False(SnepToken.ReadToken(Key(2), token).IsOK(out _, out _, out _, out _));
    }
}
