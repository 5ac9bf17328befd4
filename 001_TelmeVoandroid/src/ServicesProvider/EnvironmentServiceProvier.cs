/*
 * Android environment service that adds nothing to its base class.
 */
using TelmeVo.Core.Models.Services;

namespace TelmeVo.android.ServicesProvider;

public class EnvironmentServiceProvier : EnvironmentServiceBase
{
    public EnvironmentServiceProvier()
    {

    }
}
