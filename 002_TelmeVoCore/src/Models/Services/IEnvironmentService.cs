/*
 * Root paths for app data, cache, the OS cache and saved creations; ImageCreator writes its PNGs
 * under CacheRootPath.
 */
namespace TelmeVo.Core.Models.Services;

/// <summary>
/// 環境パスの定義
/// </summary>
public interface IEnvironmentService
{
    string AppDataRootPath { get; }
    string CacheRootPath { get; }
    string OSCacheRootPath { get; }
    string MyCreationSavePath { get; }
}
