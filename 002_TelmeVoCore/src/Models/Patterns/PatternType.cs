/*
 * Describes a product form with its id, name, thumbnail, home-screen flag, categories and related
 * file type ids. PatternDataType maps the string Id back to an enum value through the static
 * PatternTypeId table. Because that table is an expression-bodied property, a new dictionary is
 * built on every access.
 */
using TelmeVo.Access.ResponseParameters;

using Newtonsoft.Json.Linq;

using System.Collections.Generic;

namespace TelmeVo.Core.Models.Patterns
{
    /// <summary>
    /// 商品の形態を表すクラス
    /// </summary>
    public class PatternType
    {
        /// <summary>
        /// 商品の形態IDです。
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 商品の形態名が返却されます。
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 商品の形態を表すサムネイルURLが返却されます。
        /// </summary>
        public string ThumbnailUrl { get; set; }

        /// <summary>
        /// ホーム画面に表示するかどうか
        /// </summary>
        public bool IsViewHome { get; set; }

        /// <summary>
        /// 商品の形態に紐づくカテゴリーが返却されます。
        /// </summary>
        public IList<Category> Categories { get; set; }

        /// <summary>
        /// 紐づいているファイルタイプのIdを表示する。
        /// </summary>
        public IList<string> RelatedContentTypeIds { get; set; }

        /// <summary>
        /// 商品の形態を判別します
        /// </summary>
        public PatternDataType PatternDataType
        {
            get
            {
                string resource_nameWithOutMultiLanguage = Id;
                // The lookup finds the entry whose value equals Id and returns that entry's key.
                // When no entry matches, including when Id is null, FirstOrDefault yields a
                // default pair, so the result is the enum's zero value rather than an exception.
                return PatternTypeId.FirstOrDefault(p => p.Value.Equals(resource_nameWithOutMultiLanguage)).Key;
            }
        }

        /// <summary>
        /// pattern毎のIdが記載された辞書
        /// </summary>
        public static Dictionary<PatternDataType, string> PatternTypeId => 
            new Dictionary<PatternDataType, string>
        {
            { PatternDataType.DrawingPatterns, "f0e2b87d-8924-4f4a-bf18-32b7382198f6" },
        };
    }
}
