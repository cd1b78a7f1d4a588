// Stands in for Meldanor.Utility's Encoding2: encodings the framework has no static property for.
using System.Text;

namespace Meldanor.Utility
{
    public static class Encoding2
    {
        public static Encoding Utf8NoBom { get; } = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false);
    }
}
