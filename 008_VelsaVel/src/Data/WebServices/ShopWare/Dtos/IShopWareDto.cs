/*
 * Common integer id plus creation and update times for ShopWare DTOs.
 */
using System;

namespace VelsaVel.Data.WebServices.ShopWare.Dtos;

public interface IShopWareDto
{
  int Id { get; }
  DateTime CreatedAt { get; }
  DateTime UpdatedAt { get; }
}
