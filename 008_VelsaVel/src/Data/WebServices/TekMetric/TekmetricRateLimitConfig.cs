/*
 * Holds rate-limit and retry settings read from TekmetricRateLimitConfig.json in the given
 * directory, or the application base directory, with the property initializers as defaults.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading.RateLimiting;

namespace VelsaVel.Data.WebServices.TekMetric
{
  public sealed class TekmetricRateLimitConfig
  {
    public int RequestsPerMinute { get; set; } = 200;
    public int MaxWaitSeconds { get; set; } = 60;
    public bool RetryOn429 { get; set; } = true;
    public int MaxRetries { get; set; } = 3;
    public int MaxBackoffSeconds { get; set; } = 60;
    public int SegmentsPerWindow { get; set; } = 6;
    public int QueueLimit { get; set; } = 100;

    public static TekmetricRateLimitConfig Load(string? directoryPath = null)
    {
      string path = Path.Combine(directoryPath ?? AppDomain.CurrentDomain.BaseDirectory,
        "TekmetricRateLimitConfig.json");

      if (File.Exists(path))
      {
        try
        {
          // A file containing JSON null gives the defaults, and keys absent from the file keep
          // their initializer values.
          return JsonConvert.DeserializeObject<TekmetricRateLimitConfig>(File.ReadAllText(path))
            ?? new TekmetricRateLimitConfig();
        }
        catch
        {
          // Any exception while reading or parsing yields the defaults instead of propagating.
          return new TekmetricRateLimitConfig();
        }
      }
      else
        return new TekmetricRateLimitConfig();
    }
  }
}
