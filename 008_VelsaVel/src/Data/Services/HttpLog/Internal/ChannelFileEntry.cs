/*
 * Declares a record struct with no fields, so every instance compares equal.
 */
namespace VelsaVel.Data.Services.HttpLog.Internal;

public record struct ChannelFileEntry
{
}
