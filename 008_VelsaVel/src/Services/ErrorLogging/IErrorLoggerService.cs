/*
 * Saves an exception with a message, a seriousness flag and an optional location, and returns the
 * saved details.
 */
using System;

namespace VelsaVel.Services.ErrorLogging;

public interface IErrorLoggerService
{
  SavedExceptionDetails SaveException(
    bool isSerious, string humanReadableMessage, Exception exception,
    string? location = null);
}
