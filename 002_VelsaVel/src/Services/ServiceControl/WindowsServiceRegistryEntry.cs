/*
 * Carries the result of a service registry lookup: either a failure status with only the service
 * name, or an OK entry holding the parsed registration values.
 */
using System;
using System.IO;

namespace VelsaVel.Services.ServiceControl;

public class WindowsServiceRegistryEntry
{
	/// <summary>
	/// Failure-only constructor. Refusing OK means an OK status can come only from the full
	/// constructor. The flags here stay false and ImagePath and ProgramArguments stay null.
	/// </summary>
	public WindowsServiceRegistryEntry(string serviceName, WindowsServiceRegistryEntryStatus status)
	{
		if (status == WindowsServiceRegistryEntryStatus.OK)
		{
			throw new ArgumentException($"Value cannot be '{nameof(WindowsServiceRegistryEntryStatus.OK)}'.", nameof(status));
		}
		EntryStatus = status;
		ServiceName = serviceName;
	}

	/// <summary>
	/// Always sets OK. WindowsServiceRegistry passes null for imagePath and programArguments when
	/// it could not split a quoted image path.
	/// </summary>
	public WindowsServiceRegistryEntry(string serviceName, bool isMarkedForDeletion, bool delayedAutoStart, bool hasTriggers, FileInfo imagePath, string programArguments)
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
	public FileInfo ImagePath { get; }
	public string ProgramArguments { get; }
}
