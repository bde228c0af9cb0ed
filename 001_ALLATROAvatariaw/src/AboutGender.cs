/*
 * Maps gender index values to the labels the server uses for gender.
 */
using System.Collections.Generic;

namespace ALLATRO.Nuwa
{
    /// <summary>
    /// 性别标签：下标为 GenderType 的值，服务器以这些标签表示性别
    /// </summary>
    public static class AboutGender
    {
        /// <summary>
        /// Index 0 is 女 (female) and index 1 is 男 (male).
        /// </summary>
        public static readonly List<string> GenderTag = new List<string> { "女", "男" };
    }
}
