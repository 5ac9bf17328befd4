/*
 * States of a font file download: waiting or complete.
 */
namespace TelmeVo.Core.Models;

public enum FontDownloadFileStatus
{
    Wait,
    Complate,
}
