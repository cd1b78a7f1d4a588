/*
 * Contracts for checking whether a newer version exists. A versions file reader parses text into
 * DalrevoVersion lists, and the client fetches versions through a supplied reader. The service
 * checks a current version and target system and returns a DalrevoUpdateResult.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelsaVel.Config;

namespace VelsaVel.Services
{
	public enum DalrevoUpdateImportance
	{
		All,
		OnlyAffected,
		Low
	}


	public enum DalrevoUpdateStatus
	{
		AlreadyLatest,
		CurrentlyHigher,
		UpdateAvailable,
		UpdateAvailableOptional,

		CouldNotParseVersionsFile,
		Exception,
		NoUpdatesParsed
	}


	public interface IVersionsFileReader
	{
		Task<List<DalrevoVersion>> ReadVersionsAsync( System.IO.TextReader reader );
	}
	
	
	public interface IUpdateCheckerClient
	{
		Task<List<DalrevoVersion>> GetVersionsAsync( IVersionsFileReader reader );
	}


	public interface IUpdateCheckerService
	{
		DateTime LastCheckForUpdatesUtc { get; }

		Task<DalrevoUpdateResult> CheckForUpdateAsync( Version currentVersion, TargetSystem currentTargetSystem );
	}
}
