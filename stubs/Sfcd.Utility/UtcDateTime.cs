// Stands in for Sfcd.Utility's UtcDateTime: a DateTime that is always in UTC.
namespace Sfcd.Utility
{
    /// <summary>
    /// Wraps a DateTime held in UTC. The constructor converts a Local value to UTC and relabels an
    /// Unspecified one as UTC without shifting its clock time. Arithmetic, comparison and equality
    /// act on Value, and ToString() gives the round-trip "o" form.
    /// </summary>
    public readonly struct UtcDateTime : IEquatable<UtcDateTime>, IComparable<UtcDateTime>, IFormattable
    {
        public UtcDateTime(DateTime value)
        {
            Value = value.Kind switch
            {
                DateTimeKind.Utc => value,
                DateTimeKind.Local => value.ToUniversalTime(),
                _ => DateTime.SpecifyKind(value, DateTimeKind.Utc),
            };
        }

        public DateTime Value { get; }

        public static UtcDateTime Now => new UtcDateTime(DateTime.UtcNow);

        public UtcDateTime AddMinutes(double minutes) => new UtcDateTime(Value.AddMinutes(minutes));

        public static implicit operator DateTime(UtcDateTime self) => self.Value;

        public static TimeSpan operator -(UtcDateTime left, UtcDateTime right) => left.Value - right.Value;
        public static UtcDateTime operator +(UtcDateTime left, TimeSpan right) => new UtcDateTime(left.Value + right);
        public static UtcDateTime operator -(UtcDateTime left, TimeSpan right) => new UtcDateTime(left.Value - right);
        public static bool operator <(UtcDateTime left, UtcDateTime right) => left.Value < right.Value;
        public static bool operator >(UtcDateTime left, UtcDateTime right) => left.Value > right.Value;
        public static bool operator <=(UtcDateTime left, UtcDateTime right) => left.Value <= right.Value;
        public static bool operator >=(UtcDateTime left, UtcDateTime right) => left.Value >= right.Value;
        public static bool operator ==(UtcDateTime left, UtcDateTime right) => left.Value == right.Value;
        public static bool operator !=(UtcDateTime left, UtcDateTime right) => left.Value != right.Value;

        public bool Equals(UtcDateTime other) => Value == other.Value;
        public override bool Equals(object? obj) => obj is UtcDateTime other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode();
        public int CompareTo(UtcDateTime other) => Value.CompareTo(other.Value);
        public override string ToString() => Value.ToString("o", System.Globalization.CultureInfo.InvariantCulture);

        public static UtcDateTime UtcNow => new UtcDateTime(DateTime.UtcNow);

        public UtcDateTime Subtract(TimeSpan value) => new UtcDateTime(Value - value);

        public string ToString(string? format, IFormatProvider? formatProvider) => Value.ToString(format, formatProvider);

        public static explicit operator DateTimeOffset(UtcDateTime self) => new DateTimeOffset(self.Value);

        public static explicit operator UtcDateTime(DateTimeOffset value) => new UtcDateTime(value.UtcDateTime);
    }
}
