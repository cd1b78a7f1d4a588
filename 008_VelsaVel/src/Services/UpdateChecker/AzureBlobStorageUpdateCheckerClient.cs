/*
 * Downloads the versions file over HTTP with a named client from IHttpClientFactory and hands its
 * text to an IVersionsFileReader for parsing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Data.WebServices;
using Meldanor.Utility;

namespace VelsaVel.Services.UpdateChecker
{
	public sealed class AzureBlobStorageUpdateCheckerClient
		: IUpdateCheckerClient
	{
		public const string HttpClientName = nameof(AzureBlobStorageUpdateCheckerClient);
		private static readonly Uri _dalrevoInspectionsDalrevoConnectBlob =
			new Uri("https://updates.example/connector", UriKind.Absolute);

		/// <summary>
		/// The base has no trailing slash, so relative resolution replaces its last path segment
		/// and the file sits at connector/versions.txt directly under the host.
		/// </summary>
		private static readonly Uri _versionsFileUri = new Uri(_dalrevoInspectionsDalrevoConnectBlob, "connector/versions.txt");

		private readonly HttpClient client;

		public AzureBlobStorageUpdateCheckerClient(IHttpClientFactory hcf)
		{
			if(hcf == null) { throw new ArgumentNullException(nameof(hcf)); }

			this.client = hcf.CreateClient(HttpClientName);
		}
		public async Task<IReadOnlyList<DalrevoVersion>> GetVersionsAsync(IVersionsFileReader reader, CancellationToken cancellationToken)
		{
			if(reader == null) { throw new ArgumentNullException(nameof(reader)); }
			using var response = await client.GetAsync(_versionsFileUri, cancellationToken).ConfigureAwait(false);
			// A non-success status throws HttpRequestException, which UpdateCheckerService turns
			// into an exception result.
			response.EnsureSuccessStatusCode();

			using var versionsFileStream = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
			// Response, stream and reader stay open only until the reader's awaited parse
			// completes.
			using var rdr = new StreamReader(versionsFileStream);

			return await reader.ReadVersionsAsync(rdr, cancellationToken).ConfigureAwait(false);
		}
	}
}
