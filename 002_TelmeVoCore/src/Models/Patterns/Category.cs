using TelmeVo.Access.ResponseParameters;


using TelmeVo.Core.Models.Common;

using Newtonsoft.Json;

using System.ComponentModel;

namespace TelmeVo.Core.Models.Patterns
{
    public class Category
    {
        /// <summary>
        /// カテゴリーIdを返却します。
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// カテゴリー名を返却します。
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// カテゴリーの階層が返却されます。
        /// スーパーカテゴリーに含まれる場合は0
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 上位カテゴリーが返却されます。
        /// スーパーカテゴリーの場合はnull
        /// </summary>
        public Category SuperCategory { get; set; }

        /// <summary>
        /// 下位カテゴリーが返却されます。
        /// </summary>
        public Category[] SubCategories { get; set; }

        /// <summary>
        /// 関連するカテゴリーが返却されます。
        /// </summary>
        public Category[] RelatedCategories { get; set; }

        /// <summary>
        /// 関連するファイルタイプが返却されます。
        /// </summary>
        public FileType[] RelatedFileTypes { get; set; }

        /// <summary>
        /// An int, not a bool. Its values are not interpreted here.
        /// </summary>
        public int HasContents { get; set; }

        /// <summary>
        /// ユーザーがカテゴリーを購入済みかどうかが返却されます。
        /// </summary>
        public bool IsLicensed { get; set; }
    }
}
