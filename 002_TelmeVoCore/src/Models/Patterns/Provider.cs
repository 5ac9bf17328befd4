/*
 * Pairs a provider's display name with the list of patterns it supplies; Pattern uses it for
 * Author and Distributor.
 */
using System.Collections.Generic;

namespace TelmeVo.Core.Models.Patterns
{
    public struct Provider
    {
        /// <summary>
        /// 提供者の名前を返却します。
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 提供者の提供するパターン一覧を返却します。
        /// </summary>
        public IList<Pattern> Patterns { get; set; }
    }
}
