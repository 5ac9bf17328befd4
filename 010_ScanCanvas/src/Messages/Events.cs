/*
 * DoEvents does nothing, so callers return at once.
 */
namespace ScanCanvas.Messages
{
    public class Events : IEvents
    {
        public void DoEvents()
        {
        }
    }
}
