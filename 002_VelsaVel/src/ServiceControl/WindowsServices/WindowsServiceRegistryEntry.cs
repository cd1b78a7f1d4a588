/*
 * Holds the immutable result of a registry lookup for one service. The status-only constructor
 * refuses OK, so an OK entry always comes from the full constructor. SecurityException and
 * NotFound entries keep the flags false and leave ImagePath and ProgramArguments null.
 */
using System;
using System.IO;

namespace VelsaVel.ServiceControl.WindowsServices
{
	public class WindowsServiceRegistryEntry
	{
		public WindowsServiceRegistryEntry(string serviceName, WindowsServiceRegistryEntryStatus status)
		{
			if(status == WindowsServiceRegistryEntryStatus.OK)
				throw new ArgumentException("Value cannot be 'OK'.", nameof(status));

			EntryStatus = status;
			ServiceName = serviceName;
		}

		public WindowsServiceRegistryEntry(string serviceName, bool isMarkedForDeletion, bool delayedAutoStart, bool hasTriggers, FileInfo? imagePath, string? programArguments)
		{
			EntryStatus = WindowsServiceRegistryEntryStatus.OK;

			ServiceName = serviceName;
			IsMarkedForDeletion = isMarkedForDeletion;
			DelayedAutoStart = delayedAutoStart;
			HasTriggers = hasTriggers;
			ImagePath = imagePath;
			ProgramArguments = programArguments;
		}

		public WindowsServiceRegistryEntryStatus EntryStatus { get; }

		public string ServiceName { get; }

		public bool IsMarkedForDeletion { get; }

		public bool DelayedAutoStart { get; }

		public bool HasTriggers { get; }

		/// <summary>
		/// This is set only for a quoted ImagePath; an unquoted path leaves it null even when the
		/// key has a value.
		/// </summary>
		public FileInfo? ImagePath { get; }

		public string? ProgramArguments { get; }
	}
}
