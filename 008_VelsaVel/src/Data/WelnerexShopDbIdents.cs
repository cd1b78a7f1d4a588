/*
 * Holds the ROWriter shop-database identifiers DTO; the constructor rejects null, so FromROWriter
 * is never null.
 */
using Dalrevo.Welnerex.Dtos;
using System;

namespace VelsaVel.Data
{
	public sealed class WelnerexShopDbIdents
	{
		public WelnerexShopDbIdents(WelnerexShopDbIdents_ROWriter_UpDto fromROWriter)
		{
			FromROWriter = fromROWriter ?? throw new ArgumentNullException(nameof(fromROWriter));
		}

		public WelnerexShopDbIdents_ROWriter_UpDto FromROWriter { get; }
	}
}
