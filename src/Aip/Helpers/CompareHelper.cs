/*
 * Extension methods that decide whether a stored label, policy or protection row differs from its
 * newly read counterpart, comparing only name and description.
 */
using Aip.Service.Aip.Models;
using Aip.Service.Entities;

namespace Aip.Service.Aip.Helpers
{
    public static class CompareHelper
    {
        /// <summary>
        /// 실제 변화가 감지되었는지 확인.
        /// </summary>
        /// <param name="aipLabel">DB에 저장된 라벨 정보</param>
        /// <param name="label">수정할 라벨 정보</param>
        /// <returns>변경되었는지 여부</returns>
        public static bool IsChanged(this TbAipLabel aipLabel, AipLabel label)
        {
            // Uses ordinal string inequality, so a change in case or spacing counts, as does null
            // versus empty; other fields are ignored.
            return (aipLabel.LabelName != label.Name || aipLabel.LabelDesc != label.Description);
        }

        /// <summary>
        /// Policy rows are compared against an AipLabel.
        /// </summary>
        public static bool IsChanged(this TbAipPolicy aipPolicy, AipLabel label)
        {
            return (aipPolicy.PolicyName != label.Name || aipPolicy.PolicyDesc != label.Description);
        }

        /// <summary>
        /// The parameter named label is an AipTemplate.
        /// </summary>
        public static bool IsChanged(this TbAipProtection aipProtection, AipTemplate label)
        {
            return (aipProtection.ProtectionName != label.Name || aipProtection.ProtectionDesc != label.Description);
        }
    }
}
