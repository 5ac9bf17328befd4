/*
 * MP4 creation states; Processing, Failed and Done alias the first three.
 */
namespace TelmeVo.Core.ViewModels;
public enum CreateMP4Status
{
    Creating = 0,
    Error,
    Success,
    Processing = Creating,
    Failed = Error,
    Done = Success
}
