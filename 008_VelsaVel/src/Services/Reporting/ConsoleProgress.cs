/*
 * Writes log entries to the console, each made of a UTC timestamp, a coloured level or subject,
 * and the message. ConsoleReportingService holds the process-wide ConsoleLock for a whole entry,
 * so colour changes and partial writes from different threads do not interleave. An optional hook
 * runs just before the message text. LabelledConsoleReportingService uses that hook: it owns a
 * private ConsoleReportingService whose hook prints its bracketed labels, and it forwards every
 * call to that object. ConsoleProgress turns scope progress into LogEvent calls with timing
 * columns, or into LogFatal calls on failure, on the ConsoleReportingService that created it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sfcd.Utility;

namespace VelsaVel.Services.Reporting
{
    /// <summary>
    /// Every console writer here locks this one static object, so a write from any instance,
    /// labelled or not, excludes writes from all the others.
    /// </summary>
    public static class ConsoleLock { public static readonly Object LockObj = new Object(); }
    /// <summary>Simple-as-possible <see cref="IReportingService"/> implementation that writes to the system <see cref="Console"/>.</summary>
    public sealed class ConsoleReportingService : IConsoleReportingService
    {
        /// <summary>
        /// The shared instance is built with the private constructor, so it has no hook and prints
        /// no labels.
        /// </summary>
        public static ConsoleReportingService Instance { get; } = new ConsoleReportingService();

        private readonly Action<String>? onBeforeWriteMessage;

        private ConsoleReportingService() { }

        /// <summary>
        /// A hook is required here; the only hook-free instance is the one behind Instance.
        /// </summary>
        public ConsoleReportingService(Action<String>? onBeforeWriteMessage)
        {
            this.onBeforeWriteMessage = onBeforeWriteMessage ?? throw new ArgumentNullException(nameof(onBeforeWriteMessage));
        }

        /// <summary>
        /// Labels are printed inside square brackets on one line, which is why brackets and
        /// newlines are rejected; a null label fails the IsNullOrWhiteSpace test first.
        /// </summary>
        internal static void ValidateLabel([ValidatedNotNull] String label)
        {
            // These restrictions are to keep the console output legible
            if(String.IsNullOrWhiteSpace(label) || label.ContainsOrd('[') || label.ContainsOrd(']') || label.ContainsOrd('\n'))
            {
                throw new ArgumentException(@"Value cannot be null/empty/whitespace, or contain line-breaks or square-brackets.", nameof(label));
            }
        }

        public IReportingService WithLabel(String label)
        {
            ValidateLabel(label);

            return new LabelledConsoleReportingService(new[] { label });
        }

        public void LogEvent(string message)
        {
            lock( ConsoleLock.LockObj )
            {
                Console.ResetColor();
                Console.Write("[{0:o}] [Info] ", DateTime.UtcNow);

                // The hook runs after the level tag and before the text, so labels print as
                // "[time] [Info] [a][b]message", with no space before the message.
                onBeforeWriteMessage?.Invoke(message);
                Console.WriteLine(message);
            }
        }

        public void LogEvent(string subject, string message) => this.LogEvent(subject, null, message);

        /// <summary>
        /// The time column has a fixed width: 7 characters for the total, then "ms ", then 7 for
        /// the plus-prefixed lap, then "ms". That makes 19 characters inside the brackets, and the
        /// placeholder in the else branch uses 19 spaces to keep messages aligned. For example, a
        /// total of 1234 ms and a lap of 12 ms print "[  1,234ms     +12ms] " under comma grouping.
        /// </summary>
        public void LogEvent(string subject, (TimeSpan executionTime, TimeSpan totalTime)? time, string message)
        {
            lock( ConsoleLock.LockObj )
            {
                Console.ResetColor();
                Console.Write("[{0:o}] ", DateTime.UtcNow);
                // The subject is drawn in green inside angle brackets only when IsSet accepts it;
                // otherwise the line goes straight to the time column.
                if(subject.IsSet())
                {
                    Console.Write('<');
                    Console.ForegroundColor = ConsoleColor.Green;
                    Console.Write(subject);
                    Console.ResetColor();
                    Console.Write('>');
                    Console.Write(' ');
                }
                if(time.HasValue)
                {
                    Console.ForegroundColor = ConsoleColor.DarkGray;
                    Console.Write("[{0,7:N0}ms {1,7}ms] ", time.Value.totalTime.TotalMilliseconds, "+" + time.Value.executionTime.TotalMilliseconds.Fmt("N0"));
                    Console.ResetColor();
                }
                else
                {
                    Console.Write(" [                   ] ");
                }

                Console.ForegroundColor = ConsoleColor.Gray;
                onBeforeWriteMessage?.Invoke(message);
                Console.WriteLine(message);
                Console.ResetColor();
            }
        }

        public void LogNonfatal(string message) => this.LogNonfatal(message, (Exception?)null);

        public void LogNonfatal(string message, Exception? exception)
        {
            lock( ConsoleLock.LockObj )
            {
                Console.ResetColor();
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.Write("[{0:o}] [Warning] ", DateTime.UtcNow);
                Console.ResetColor();
                onBeforeWriteMessage?.Invoke(message);
                Console.WriteLine(message);

                // The exception text follows the message in dark grey, with a blank line before
                // and after, and is written inside the lock so it stays attached to its entry.
                if (exception != null)
                {
                    Console.WriteLine();
                    Console.ForegroundColor = ConsoleColor.DarkGray;
                    exception.WriteTo(Console.Out);
                    Console.ResetColor();
                    Console.WriteLine();
                }
            }
        }

        public void LogFatal(string message) => this.LogFatal(message, (Exception?)null);

        public void LogFatal(string message, Exception? exception)
        {
            lock( ConsoleLock.LockObj )
            {
                Console.ResetColor();
                Console.ForegroundColor = ConsoleColor.Red;
                Console.Write("[{0:o}] [Error] ", DateTime.UtcNow);
                Console.ResetColor();
                onBeforeWriteMessage?.Invoke(message);
                Console.WriteLine(message);

                if(exception != null)
                {
                    Console.WriteLine();
                    Console.ForegroundColor = ConsoleColor.DarkGray;
                    exception.WriteTo(Console.Out);
                    Console.ResetColor();
                    Console.WriteLine();
                }
            }
        }

        /// <summary>
        /// Progress entries come back through this instance, so they also pass through its hook.
        /// </summary>
        public IScopedProgress<String> CreateProgressLogger(String name) => new ConsoleProgress(this, name);
    }

    /// <summary>Simple-as-possible <see cref="IReportingService"/> implementation that writes to the system <see cref="Console"/> and allows for a leading string to be prepended to all messages.</summary>
    public sealed class LabelledConsoleReportingService : IConsoleReportingService
    {
        /// <summary>
        /// This writer's hook is bound to the labelled instance, and all output goes through it.
        /// </summary>
        private readonly ConsoleReportingService root;
        private readonly IReadOnlyList<String> labels;

        internal LabelledConsoleReportingService(IReadOnlyList<String> labels)
        {
            // root is built before labels is assigned, which is harmless: the hook only runs when
            // something is logged, and that happens after the constructor finishes.
            this.root   = new ConsoleReportingService(onBeforeWriteMessage: this.WriteLabelsBeforeMessage);
            this.labels = labels ?? throw new ArgumentNullException(nameof(labels));
        }

        /// <summary>
        /// The brackets are drawn in red and the label text in the default colour.
        /// </summary>
        private void WriteLabel(String label)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.Write('[');
            Console.ResetColor();
            Console.Write(label);
            Console.ForegroundColor = ConsoleColor.Red;
            Console.Write(']');
            Console.ResetColor();
        }

        /// <summary>
        /// The message argument is ignored; it is there only so the method fits the hook's
        /// Action&lt;String&gt; shape.
        /// </summary>
        internal void WriteLabelsBeforeMessage(String _)
        {
            foreach(String label in this.labels)
            {
                this.WriteLabel(label);
            }
        }

        public void LogEvent(String message)                                => this.root.LogEvent(message);
        public void LogNonfatal(String message)                             => this.root.LogNonfatal(message);
        public void LogNonfatal(String message, Exception? exception)       => this.root.LogNonfatal(message, exception);
        public void LogFatal(String message)                                => this.root.LogFatal(message);
        public void LogFatal(String message, Exception? exception)          => this.root.LogFatal(message, exception);

        public void LogEvent(String subject, (TimeSpan executionTime, TimeSpan totalTime)? time, String message) => this.root.LogEvent(subject, time, message);

        /// <summary>
        /// The label is appended to a copy of the list, so this instance keeps its own labels and
        /// the new one prints them outer first. For example, WithLabel("a") followed by
        /// WithLabel("b") prints "[a][b]".
        /// </summary>
        public IReportingService WithLabel(String label)
        {
            ConsoleReportingService.ValidateLabel(label);
            return new LabelledConsoleReportingService(this.labels.Append(label).ToList());
        }

        /// <summary>
        /// This delegates to root, so scope entries pass through root's hook and carry this
        /// instance's labels too.
        /// </summary>
        public IScopedProgress<String> CreateProgressLogger(String name) => this.root.CreateProgressLogger(name);
    }

    /// <summary>Writes a scope's messages to the console, each with the time since the last message and since the scope began.</summary>
    internal sealed class ConsoleProgress : ScopedProgressBase
    {
        private readonly ConsoleReportingService parent;

        public ConsoleProgress(ConsoleReportingService parent, String name)
            : base(name)
        {
            this.parent = parent ?? throw new ArgumentNullException(nameof(parent));
        }

        /// <summary>
        /// Failures go to LogFatal with the scope name folded into the message text and no timing
        /// column. Every other status is logged as an event, with the scope name as subject and
        /// Lap() as the time pair.
        /// </summary>
        protected override void Write(ProgressStatus status, String message, Exception? exception)
        {
            if(status == ProgressStatus.Failed)
                this.parent.LogFatal("<" + this.ScopeName + "> " + message, exception);
            else
                this.parent.LogEvent(this.ScopeName, this.Lap(), message);
        }
    }
}
