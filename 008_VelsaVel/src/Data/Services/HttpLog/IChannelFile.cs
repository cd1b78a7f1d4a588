using System.IO;
using System.Threading.Tasks;

namespace VelsaVel.Data.Services.HttpLog;

// ReSharper disable once InconsistentNaming
public interface IChannelFile
{
    /// <summary>Return file stream associated with this channel instance.</summary>
    /// <remarks><para>Note: This field may be disposed by Task <see cref="CloseAsync"/>.</para>
    /// <para>Warning: This implementation will not synchronize reads and writes to streams.</para></remarks>
    FileStream Stream { get; }

    /// <summary>Close all resources associated with this channel instance.</summary>
    /// <remarks>This method will close the stream, dispose the streamn and set the file name to null.</remarks>
    Task CloseAsync();
}
