/*
 * Reads a thread-color JSON file kept under the environment's cache root, returning its text, or
 * an empty string when the file does not exist.
 */
using System.IO;
using TelmeVo.Core.Models.Common;
using TelmeVo.Core.Models.Services;

namespace TelmeVo.Core.Models.Utils;

/// <summary>
/// 必要なパラメータを要求するためのUtil
/// </summary>
public class RequiredParametersRequestUtil
{
    /// <summary>
    /// Resolved through ICM in the static initializer, so IEnvironmentService must be registered
    /// before the class is first used.
    /// </summary>
    public static readonly string ColorPath = Path.Combine(ICM.Resolve<IEnvironmentService>().CacheRootPath, "brothercolor.json");

    public static string GetThreadColorFromLocal()
    {
        if (File.Exists(ColorPath))
            return ICM.Resolve<IFileService>().ReadAllText(ColorPath, true);
        else
            return string.Empty;
    }
}
