/*
 * Exposes the creation and last-update times carried by a ShopMonkey DTO.
 */
using System;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos;

public interface IShopMonkeyTimestampDto
{
  DateTime CreatedDate { get; }
  DateTime UpdatedDate { get; }
}
