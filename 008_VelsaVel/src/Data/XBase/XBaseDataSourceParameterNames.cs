/*
 * Key names for an XBase data source: directory, useAsync and useCdx.
 */
namespace VelsaVel.Data.XBase;

public static class XBaseDataSourceParameterNames
{
  public const string DataDirectory = "directory";
  public const string UseAsync = "useAsync";
  public const string UseCdx = "useCdx";
}
