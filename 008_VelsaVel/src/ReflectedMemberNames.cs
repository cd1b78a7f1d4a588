namespace VelsaVel
{
    // Name the non-public members of ByteArrayContent and HttpContent that ReflectedField and ReflectedProperty read
    // (HttpContentExtensions, DalrevoHttpClientExtensions).
    internal abstract class _Content { }
    internal abstract class _Count { }
    internal abstract class _Offset { }
    internal abstract class _IsBuffered { }
}
