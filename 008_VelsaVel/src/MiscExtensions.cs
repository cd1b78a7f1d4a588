/*
 * Wraps ConfigureAwait(true) in named extension methods, so an await written with them resumes on
 * the captured synchronization context; a null task throws ArgumentNullException.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace VelsaVel
{
	public static partial class MiscExtensions
	{
		/// <summary>
		/// Shared shorthand for the aggressive-inlining hint on these wrappers.
		/// </summary>
		internal const MethodImplOptions INLINE = MethodImplOptions.AggressiveInlining;

		[MethodImpl(INLINE)]
		public static ConfiguredTaskAwaitable ContinueOnCapturedContext(this Task task)
		{
			if(task == null) { throw new System.ArgumentNullException(nameof(task)); }

			return task.ConfigureAwait(true);
		}

		[MethodImpl(INLINE)]
		public static ConfiguredTaskAwaitable<TResult> ContinueOnCapturedContext<TResult>(this Task<TResult> task)
		{
			if(task == null) { throw new System.ArgumentNullException(nameof(task)); }

			return task.ConfigureAwait(true);
		}

	}
}
