/*
 * Holds a pattern's width, height and optional depth as floats.
 */
using Newtonsoft.Json.Linq;

namespace TelmeVo.Core.Models.Patterns
{
    public struct PatternSize
    {
        public float Width { get; set; }

        public float Height { get; set; }

        public float? Depth { get; set; }
    }
}
