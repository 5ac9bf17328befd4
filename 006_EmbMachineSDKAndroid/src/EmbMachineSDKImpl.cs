/*
 * Init registers AppServiceProvider through ICM as the IAppService implementation.
 */
namespace EmbMachineSDK.Android;

using EmbMachineSDK.Core;

public class EmbMachineSDKImpl
{
    public static void Init()
    {
        ICM.RegisterType<IAppService, AppServiceProvider>();
    }
}
